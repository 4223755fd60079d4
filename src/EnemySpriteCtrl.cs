/*
 * Tints an enemy's sprites by its current emotion and plays its animations from two directional
 * sets, mirrored horizontally for the other side. Start subscribes to the action state and
 * facing-direction signals. Each unpaused fixed step runs the animation check and then the emotion
 * tint, which also copies the SPD stat into the animation speed multiplier.
 */
using System;
using System.Collections.Generic;
using EntitiesNS;
using GameObjectExt;
using SignalBusNS;
using UnityEngine;

public class EnemySpriteCtrl : BaseSpriteCtrl
{
    public Color emotionColor = Color.white;
    public ColorPaletteAnimator colorPalettes;

    public new BaseEnemyEntity Enemy => entity as BaseEnemyEntity;

    protected override void Start()
    {
        base.Start();

        // Enemy must already be set when Start runs, because it is read here without a check.
        Enemy.actionState.signalBus.Subscribe<Dictionary<string, object>>("stateChange", OnActionStateChange);
        Enemy.MoveCtrl.signalBus.Subscribe("facingDirectionChange", OnFacingDirectionChange);

        if (!colorPalettes) colorPalettes = GetComponent<ColorPaletteAnimator>();
    }

    protected override void FixedUpdate()
    {
        if (GameManager.PlayState.isPaused) return;

        CheckAnimation();
        CheckEmotion();
    }


    protected override void CheckEmotion()
    {
        // Row 0 of the palettes is used: entry 0 of that row is the base colour, and the emotion
        // index picks the target entry.
        var palette = colorPalettes.palettes[0];
        var i = GameManager.GetEmotionIndex(Enemy.CurrentEmotion);
        var targetColor = palette[i];

        float spread = 1.0f;
        var baseColor = palette[0];
        // With spread 1 the outer Lerp returns targetColor exactly; a spread of 0 would give the
        // halfway mix of base and target.
        var tColor = Color.Lerp(Color.Lerp(baseColor, targetColor, 0.5f), targetColor, spread);

        if (spriteRendererToColor) spriteRendererToColor.color = tColor;
        foreach (var renderer in renderersToColor)
        {
            if (!renderer) continue;


            var spriteRenderer = renderer as SpriteRenderer;
            if (spriteRenderer != null) spriteRenderer.color = tColor;
            else renderer.material.color = tColor;
        }

        emotionColor = tColor;
        // Multiplies animator.speed in PlayCurrAnimation: an animation speed of 1 with SPD 1.5
        // plays at 1.5.
        speedMultiplier = Enemy.Stats.SPD;
    }


    public override bool PlayCurrAnimation()
    {
        if (currentAnimObj == null) return false;
        if (animIndex >= currentAnimObj.animations.Length)
        {
            // Past the last animation the animator freezes at speed 0 instead of wrapping around.
            animator.speed = 0;
            return false;
        }

        animator.speed = currentAnimObj.speed * speedMultiplier;

        animStateName = currentAnimObj.animations[animIndex];

        prevAnimation = currentAnimation;
        currentAnimation = animStateName;

        bool doFlip = false;
        if (currentAnimObj.isDirectional)
        {
            // Add direction if has direction 
            EnemyDir enemyDir = (EnemyDir)currDir;

            // Eight directions share two sprite sets. Top and top-right use -TR, right and
            // bottom-right use -BR, and the other four reuse these mirrored; for example,
            // BOTTOM_LEFT gives -BR with a flip.
            switch (enemyDir)
            {
                case EnemyDir.TOP:
                case EnemyDir.TOP_RIGHT:
                    animStateName += "-TR";
                    break;
                case EnemyDir.RIGHT:
                case EnemyDir.BOTTOM_RIGHT:
                    animStateName += "-BR";
                    break;
                case EnemyDir.BOTTOM:
                case EnemyDir.BOTTOM_LEFT:
                    animStateName += "-BR";
                    doFlip = true;
                    break;
                case EnemyDir.LEFT:
                case EnemyDir.TOP_LEFT:
                    animStateName += "-TR";
                    doFlip = true;
                    break;
            }
        }

        if (currentAnimObj.isCollective)
        {
            // For example, "walk" with -TR and animSelfIndex 2 becomes "walk-TR-2".
            animStateName += $"-{animSelfIndex}";
        }

        foreach (var objFlippable in objectsFlippable)
        {
            if (!objFlippable) continue;

            var s = objFlippable.transform.localScale;
            if (doFlip)
                s.x = Mathf.Abs(s.x) * -1;
            else
                s.x = Mathf.Abs(s.x) * 1;

            objFlippable.transform.localScale = s;
        }

        animator.Play(animStateName);
        return true;
    }
}
