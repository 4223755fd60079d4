using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;
using Random = System.Random;
using static GameManager;
/// <summary>
/// A Collection to store the library books and the letters associated with them.
/// Only some library books have a letter associated with them.  We use the index number to match them up
/// </summary>



[Serializable]
public class BooksInScene : MonoBehaviour
{
    /// <summary>
    /// books[i] pairs with letters[i]; both lists shrink together as books are collected.
    /// </summary>
    public List<GameObject> books;
    public List<GameObject> letters;
}
