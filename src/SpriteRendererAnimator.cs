using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite frames indexed by emotion slot: 0 neutral, then 1 JOY, 2 ANGER, 3 SAD, 4 FEAR.
/// </summary>
public class SpriteRendererAnimator : MonoBehaviour
{
    public List<Sprite> frames = new List<Sprite>();
}
