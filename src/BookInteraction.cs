/*
 * Pairs this book with a letter by position in the shared BooksInScene lists. Once the book's
 * dialogue trigger reports isTriggered, the book shows its letter, removes both from the lists and
 * hides itself. When the book list is empty it finds "Door" and spawns it. Awake hides every
 * letter. The player entering or leaving the trigger sets the animator's "playAnim" bool.
 */
using System.Collections.Generic;
using UnityEngine;

public class BookInteraction : MonoBehaviour
{   
    [SerializeField] private Animator book;
    private DialogueTrigger dialogueTrigger;
    private SpriteRenderer spriteRenderer;
    private ActivateDoor activateDoor;
    public BooksInScene books;
    
    private void Awake()
    {
        activateDoor = GetComponent<ActivateDoor>();
        dialogueTrigger = GetComponent<DialogueTrigger>();
        spriteRenderer = GetComponent<SpriteRenderer>();
        book = GetComponent<Animator>();
        foreach (GameObject letter in books.letters)
        {
            letter.SetActive(false);
        }
        book.SetBool("playAnim", false);
    }



    private void Update()
    {
        
        activateDoor = dialogueTrigger.GetComponent<ActivateDoor>();
        
        if(dialogueTrigger.isTriggered){
            // turn off the sprite renderer for this object
            int index = books.books.IndexOf(this.gameObject);
            if (index < books.letters.Count && books.letters.Count != 0 && index < books.books.Count && books.books.Count != 0)
            {
                books.letters[index].SetActive(true);
                // Removing both entries at the same index keeps the remaining pairs aligned. With
                // books [A,B,C] and letters [a,b,c], triggering B leaves [A,C] and [a,c], so C
                // still matches c.
                books.letters.Remove(books.letters[index]);
                books.books.Remove(this.gameObject);
                this.gameObject.SetActive(false);
                spriteRenderer.enabled = false;
            }    
        }
        // Checked each frame while this component is active, so the door spawn repeats every frame
        // once the list is empty.
        if(books.books.Count == 0)
        {
            activateDoor.door = GameObject.Find("Door");
            activateDoor.SpawnDoor();
        }
        
    }

    
    private void OnTriggerEnter2D(Collider2D other) {
        if (other.CompareTag("Player"))
        {
            book.SetBool("playAnim", true);
        }
    }
    
    
    
    public void OnTriggerExit2D(Collider2D other) {
        if (other.CompareTag("Player"))
        {
            book.SetBool("playAnim", false);    
        }
    }
}
