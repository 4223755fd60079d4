/*
 * A fading copy of a target sprite. Each enable copies the target's sprite, flips and transform
 * and resets the alpha and the timer. Each frame, alpha is multiplied by alphaMultiplier until
 * activeTime has elapsed, and then the object returns itself to its AfterImagePool.
 */
using UnityEngine;

public class SpriteAfterImage : MonoBehaviour
{
    public float activeTime = 0.1f;
    public float initAlpha = 0.8f;
    protected float alphaMultiplier = 0.75f;
    public Color color = Color.white;

    protected float _activeTime;
    protected float alpha;

    public Transform target;
    SpriteRenderer sprRenderer;
    SpriteRenderer targetSprRenderer;

    public AfterImagePool pool;

    // Start is called once before the first execution of Update after the MonoBehaviour is created
    void Start()
    {
            
    }

    private void OnEnable()
    {
        sprRenderer = GetComponent<SpriteRenderer>();
        targetSprRenderer = target.GetComponent<SpriteRenderer>();

        if (!pool)
        {
            pool = GetComponentInParent<AfterImagePool>();
        }

        alpha = initAlpha;
        sprRenderer.sprite = targetSprRenderer.sprite;
        sprRenderer.flipX = targetSprRenderer.flipX;
        sprRenderer.flipY = targetSprRenderer.flipY;
        transform.position = target.position;
        transform.rotation = target.rotation;
        transform.localScale = target.localScale;
        _activeTime = activeTime;
    }

    // Update is called once per frame
    void Update()
    {
        float deltaTime = Time.deltaTime;

        if (_activeTime > 0)
        {
            // The fade is per frame, not per second. Starting from 0.8 with multiplier 0.75, alpha
            // reads 0.6, 0.45 and 0.34 over three frames, so a higher frame rate fades further
            // within activeTime.
            alpha *= alphaMultiplier;
            color.a = alpha;
            sprRenderer.color = color;
            _activeTime -= deltaTime;
        }
        else
        {
            return;
        }

        if (_activeTime <= 0)
        {
            // Pushing deactivates this object, so Update stops until the next pop runs OnEnable
            // again.
            pool.PushToPool(this.gameObject);
        }

    }

    
    

    
}
