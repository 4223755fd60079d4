/*
 * Animates the wisp and tints it by its current emotion. Start plays the IDLE animation,
 * subscribes to the move controller's facing change signal, and falls back to the
 * ColorPaletteAnimator on the same object when none is assigned. Each unpaused fixed step checks
 * the animation and then recolors the sprite renderer and the listed renderers with the emotion's
 * color from the first palette, storing it in emotionColor.
 */
using System;
using TMPro;
using UnityEngine;

using GameObjectExt;
using EntitiesNS;
using Serializables;
using UnityEngine.Rendering;

public class WispSpriteCtrl : BaseSpriteCtrl
{
    public PatientWispEntity WispEntity => entity as PatientWispEntity;
    public ColorPaletteAnimator colorPalettes;
    public Color emotionColor = Color.white;

    protected override void Start()
    {
        base.Start();
        SetAnimationObject("IDLE");
        PlayNextAnimation();
        // The subscription needs WispEntity and its MoveCtrl already set when Start runs.
        WispEntity.MoveCtrl.signalBus.Subscribe("facingDirectionChange", OnFacingDirectionChange);

        if(!colorPalettes)
        {
            colorPalettes = GetComponent<ColorPaletteAnimator>();
        }
    }

    protected override void FixedUpdate()
    {
        if(GameManager.PlayState.isPaused)
            return;

        CheckAnimation();
        CheckEmotion();
    }

    protected override void CheckEmotion()
    {
        SerialList<Color> palette = colorPalettes.palettes[0];
        int idx = GameManager.GetEmotionIndex(WispEntity.CurrentEmotion);
        Color end = palette[idx];
        // Start color is entry 0 of the first palette.
        Color start = colorPalettes.palettes[0][0];

        float delta = 1f;
        // With delta at 1 the outer Lerp returns end, so the color is just palette[idx] whatever
        // start is.
        Color color = Color.Lerp(Color.Lerp(start, end, 0.5f), end, delta);

        if(spriteRendererToColor)
        {
            spriteRendererToColor.color = color;
        }
        foreach(Renderer renderer in renderersToColor)
        {
            if(!renderer) continue;
            
            // Sprite renderers take the tint directly; other renderers get it through their
            // material color.
            if(renderer is SpriteRenderer spriteR)
            {
                spriteR.color = color;
            }
            else
            {
                renderer.material.color = color;
            }
        }
        emotionColor = color;
    }

    public override bool PlayCurrAnimation()
    {
        if(currentAnimObj == null) return false;
        if(animIndex >= currentAnimObj.animations.Length)
        {
            animator.speed = 0f;
            return false;
        }
        
        animator.speed = currentAnimObj.speed * speedMultiplier;
        
        animStateName = currentAnimObj.animations[animIndex];
        prevAnimation = currentAnimation; 
        currentAnimation = animStateName;

        bool flip = false;
        // Every directional animation uses the "-BR" variant, whatever the facing.
        if(currentAnimObj.isDirectional)
        {
            animStateName += "-BR";
        }
        if(currentAnimObj.isCollective)
        {
            animStateName += "-" + animSelfIndex;
        }
        foreach(GameObject flipObj in objectsFlippable)
        {
            Vector3 localScale = flipObj.transform.localScale;
            // flip stays false, so every flippable object gets a positive x scale, turning -1.5
            // into 1.5.
            if(flip)
            {
                localScale.x = Mathf.Abs(localScale.x) * -1f;
            }
            else
            {
                localScale.x = Mathf.Abs(localScale.x) * 1f;
            }
            flipObj.transform.localScale = localScale;
        }
        animator.Play(animStateName);
        return true;
    }
}
