/*
 * The base class for pickup packs. Subclasses implement UsePack(IActor), and InteractBy calls
 * DoInteract and returns true only when that succeeds. Each physics step applies color to every
 * sprite in renderersToColor and to the light. Touching does nothing.
 */
using UnityEngine;
using EntitiesNS;
using UnityEngine.Rendering.Universal;

public abstract class PackInteractableObject : InteractableObject
{
    public Collider2D interactBox;
    public Collider2D touchBox;

    public override Collider2D InteractBox => interactBox;

    public override Collider2D[] InteractBoxes => new Collider2D[] { InteractBox };
    public override Collider2D[] TouchBoxes => new Collider2D[] { TouchBox };
    public override Collider2D TouchBox => touchBox;

    public Light2D light;

    public SpriteRenderer[] renderersToColor = new SpriteRenderer[1] { null };

    public Color color = Color.white;
    
    /// <summary>
    /// Each subclass reads this differently: the heal amount for HP packs and SP added for SP
    /// packs.
    /// </summary>
    public float amount = 1f;


    protected virtual void Start()
    {
        
    }

    protected virtual void FixedUpdate()
    {
        CheckColor();
    }

    protected virtual void CheckColor()
    {
        var color = this.color;

        foreach (SpriteRenderer rn in renderersToColor)
        {
            rn.color = color;
        }
        this.light.color = color;
    }

    public abstract bool UsePack(IActor actor);

    public void UsePack()
    {
       
    }

    public override void DoInteract()
    {
    }

    public override void DoTouch()
    {
    }

    public override bool InteractBy(IActor actor)
    {
        // Whether the pack takes effect depends only on the subclass's answer.
        if (UsePack(actor)) {
            DoInteract();
            return true;
        }
        return false;
    }

    public override bool TouchBy(IActor toucher, Vector2 position)
    {
        return false;
    }
}
