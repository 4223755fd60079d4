/*
 * Each frame finds an interactable around the configured points, shows its prompt canvas and calls
 * Interact when E is pressed. It hides the prompts and clears Interacted on items the player has
 * left.
 */
using UnityEngine;

public class Interactor : MonoBehaviour
{

    [SerializeField] private Transform[] _interactionPoints;
    [SerializeField] private float _interactionRadius = 0.5f;
    [SerializeField] private LayerMask _interactionLayer;

    /// <summary>
    /// A fixed buffer, so at most ten colliders are reported per point.
    /// </summary>
    private readonly Collider2D[] _colliders = new Collider2D[10];

    private IInteractables _lastInteractable;

    private void Update()
    {
        var interactable = default(IInteractables);

        // Points are tried in order and the first point with any hit wins. Only the first collider
        // found is used, and if it has no IInteractables, nothing is selected this frame.
        foreach (var item in _interactionPoints)
        {
            if (interactable != null)
            {
                break;
            }
            var numFound = Physics2D.OverlapCircleNonAlloc(item.position, _interactionRadius, _colliders, _interactionLayer);
            if (numFound > 0)
            {
                interactable = _colliders[0].GetComponent<IInteractables>();
                break;

            }
        }
        if (interactable != null)
        {
            // Stepping straight from one item into the reach of another resets the one left, as
            // walking away does; one already destroyed has no prompt left to hide.
            if (_lastInteractable != interactable && _lastInteractable?.canvas)
            {
                _lastInteractable.Interacted = false;
                _lastInteractable.canvas.SetActive(false);
            }
            _lastInteractable = interactable;
            // An item that is cooling down, with Interacted true, shows no prompt and ignores E.
            if (interactable.Interacted) { return; }
            interactable.canvas.SetActive(true);

            if (Input.GetKeyDown(KeyCode.E))
            {
                interactable.Interact(this);
            }
        }
        else
        {
            // OverlapCircleNonAlloc only overwrites the slots it fills, so the buffer still holds
            // colliders from earlier hits; those are the items just left, and each one gets its
            // prompt hidden.
            foreach (var item in _colliders)
            {
                if(item == null) { continue; }
                var interactableFound = item.GetComponent<IInteractables>();
                if (interactableFound != null)
                {
                    interactableFound.Interacted = false;
                    interactableFound.canvas.SetActive(false);
                }
            }
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;

        for (int i = 0; i < _interactionPoints.Length; i++)
        {
            Gizmos.DrawWireSphere(_interactionPoints[i].position, _interactionRadius);
        }
    }
}
