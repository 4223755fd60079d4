/*
 * Recolours a prop's renderers from a palette entry chosen by the world emotion. Start subscribes
 * OnEmotionChange to the signal bus, and that handler turns the emotion into emoIndex. Each Update
 * compares the tunable fields with copies taken at the last apply. On any difference, ApplyChanges
 * blends the palette colour with blendColor and starts a timed fade on each renderer. Touch boxes
 * come from the CollisionCtrl's "touchbox" layer, and touching itself does nothing.
 */
using EmotionNS;
using EntitiesNS;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
using Serializables;


public class EmotionPropObject : PropObject
{
    public Renderer renderer;
    /// <summary>
    /// Extra renderers tinted along with renderer. Null entries are skipped in ApplyChanges.
    /// </summary>
    public Renderer[] rendererToColor = new Renderer[1];
    public bool changeColorOnEmotionChange = true;
    public int paletteIndex = 0;

    [Range(0, 1)] public float intensity = 1;
    [Range(0, 1)] public float alpha = 1;
    /// <summary>
    /// Snapshots of the values last applied, which HasChanges compares against. They start equal to
    /// the public defaults, so a recolour runs in the first Update only if a value was set to
    /// something else.
    /// </summary>
    float oldPaletteIndex = 0;
    float oldIntensity = 1;
    float oldAlpha = 1;

    public float lerpTime = 1;
    /// <summary>
    /// Last colour written by a fade step or a fade's completion. The next fade lerps from this
    /// value rather than reading the renderer, and every renderer this object tints shares it.
    /// </summary>
    Color currColor = Color.white;

    public Color blendColor = Color.white;
    Color oldBlendColor = Color.white;

    public SpriteRendererGroup.BlendMode blendMode = SpriteRendererGroup.BlendMode.Multiply;
    SpriteRendererGroup.BlendMode oldBlendMode = SpriteRendererGroup.BlendMode.Multiply;

    public CollisionCtrl CollisionCtrl;

    TimerInstance timerInstance;
    private TimerManager _timer;
    /// <summary>
    /// Lazily finds a TimerManager on this object or its children, and adds one to this GameObject
    /// if none is found.
    /// </summary>
    public TimerManager Timer
    {
        get
        {
            if (!_timer)
            {
                _timer = GetComponentInChildren<TimerManager>();
                if (_timer == null)
                { 
                    _timer = gameObject.AddComponent<TimerManager>();
                }
            }

            return _timer;
        }
    }

    public int emoIndex = 0;   
    int oldEmoIndex = 0;     

    /// <summary>
    /// Colliders on the CollisionCtrl's "touchbox" layer, or an empty array when no CollisionCtrl
    /// is set.
    /// </summary>
    public override Collider2D[] TouchBoxes{ 
        get
        {
            if (CollisionCtrl)
            {
                return CollisionCtrl.GetCollidersWithLayer("touchbox").ToArray();
            }

            return new Collider2D[] { };
        }
    }
    /// <summary>
    /// First touch box, or null when there are none.
    /// </summary>
    public override Collider2D TouchBox
    {
        get
        {
            Collider2D[] boxes = TouchBoxes;
            return boxes.Length != 0 ? boxes[0] : null;
        }
    }

    /// <summary>
    /// Only records the index. The recolour happens on the next Update, when HasChanges sees
    /// emoIndex differ from its snapshot.
    /// </summary>
    public override void OnEmotionChange(Emotion newEmotion)
    {
        emoIndex = GameManager.GetEmotionIndex(newEmotion);
    }

    void Start()
    {
        if(!renderer) {
            renderer = GetComponentInChildren<Renderer>();
        }

        if (!CollisionCtrl)
        {
            CollisionCtrl = GetComponentInChildren<CollisionCtrl>();
        }

        GameManager.SignalBus.On<Emotion>(GameManager.Signals.WorldEmotionChange, OnEmotionChange);

    }

    void Update()
    {
        if (HasChanges())
        {
            ApplyChanges();
        }
    }

    void ApplyChanges()
    {
        // The palette row is picked by paletteIndex and its entry by emoIndex, so both must be in
        // range for the chosen palette.
        SerialList<Color> colors = GameManager.ColorPalettes.palettes[paletteIndex];

        List<Renderer> tempRenderer = new List<Renderer>(rendererToColor);

        // renderer is appended even when it is null or already listed in rendererToColor. Nulls
        // are skipped below.
        tempRenderer.Add(renderer);

        if(tempRenderer.Count <= 0)
        {
            foreach (var rd in GetComponentsInChildren<Renderer>())
            {
                tempRenderer.Add(rd);
            }
        }

        foreach (var rd in tempRenderer)
        {
            if (rd)
            {
                var sprRenderer = rd as SpriteRenderer;
                var tileMapRenderer = rd as TilemapRenderer;

                // The target colour mixes the palette entry with blendColor by blendMode and
                // intensity, and alpha then replaces its alpha channel.
                Color color = SpriteRendererGroup.ColorBlend(colors[emoIndex], blendColor, blendMode, intensity);
                color.a = alpha;

                // Only one fade is tracked. An unfinished fade is force-completed before a new one
                // is scheduled.
                if (timerInstance != null)
                {
                    Timer.ForceCompleteInstance(timerInstance);
                    timerInstance = null;
                }

                if (sprRenderer)
                {
                    // SetTimeout runs the first callback after lerpTime. OnProcess receives t on
                    // each step and lerps from currColor toward the target colour, which is
                    // written to SpriteRenderer.color.
                    timerInstance = Timer?.SetTimeout(() =>
                    {
                        sprRenderer.color = color;
                        timerInstance = null;
                        this.currColor = color;
                    }, this.lerpTime, TimeProcessMode.IDLE);

                    timerInstance.OnProcess += (t) =>
                    {
                        Color lerpColor = Color.Lerp(currColor, color, t);
                        sprRenderer.color = lerpColor;
                        this.currColor = lerpColor;
                    };
                }
                else if (tileMapRenderer)
                {
                    // Tilemap renderers are tinted through the Tilemap component's colour. A
                    // TilemapRenderer without a Tilemap is left untouched.
                    Tilemap tileMap = tileMapRenderer.GetComponent<Tilemap>();

                    if (tileMap)
                    {

                        timerInstance = Timer?.SetTimeout(() =>
                        {
                            tileMap.color = color;
                            timerInstance = null;
                            this.currColor = color;
                        }, this.lerpTime, TimeProcessMode.IDLE);

                        timerInstance.OnProcess += (t) =>
                        {
                            Color lerpColor = Color.Lerp(currColor, color, t);
                            tileMap.color = lerpColor;
                            this.currColor = lerpColor;
                        };
                    }
                }
                else
                {
                    // Any other renderer gets its material colour set. Renderer.material gives
                    // that renderer its own material instance.
                    timerInstance = Timer?.SetTimeout(() =>
                    {
                        rd.material.color = color;
                        timerInstance = null;
                        this.currColor = color;
                    }, this.lerpTime, TimeProcessMode.IDLE);

                    timerInstance.OnProcess += (t) =>
                    {
                        Color lerpColor = Color.Lerp(currColor, color, t);
                        rd.material.color = lerpColor;
                        this.currColor = lerpColor;
                    };
                }
            }
        }

        // Snapshots are taken after the fades are scheduled, so HasChanges reports false until a
        // tracked field changes again.
        oldEmoIndex = emoIndex;
        oldIntensity = this.intensity;
        oldAlpha = this.alpha;
        oldPaletteIndex = this.paletteIndex;
        oldBlendColor = this.blendColor;
        oldBlendMode = this.blendMode;
    }

    /// <summary>
    /// True when any tracked field differs from its snapshot. lerpTime, rendererToColor and
    /// renderer are not tracked, so editing only those triggers no recolour.
    /// </summary>
    bool HasChanges()
    {
        if (oldIntensity != this.intensity) return true;
        if (oldEmoIndex != this.emoIndex) return true;
        if (oldAlpha != this.alpha) return true;
        if (oldPaletteIndex != this.paletteIndex) return true;
        if (oldBlendColor != this.blendColor) return true;
        if (oldBlendMode != this.blendMode) return true;

        return false;
    }

    /// <summary>
    /// Touches are ignored: DoTouch does nothing and TouchBy always reports false.
    /// </summary>
    public override void DoTouch()
    {
        
    }

    public override bool TouchBy(IActor toucher, Vector2 position)
    {
        return false;
    }
}
