/*
 * Colors and animates Ellie's sprites by emotion. Start subscribes to the action-state and
 * facing-direction signals and fetches a ColorPaletteAnimator if none is assigned. On every
 * emotion change or reset, Start's handler selects the matching palette and recolors the sprites.
 * FixedUpdate recolors and checks the animation on each unpaused physics step. PlayCurrAnimation
 * scales playback by SPD, or by MOV while running, and builds the clip name from direction and
 * self-index suffixes.
 */
using System.Collections.Generic;
using Serializables;
using UnityEngine;

public class EllieSpriteCtrl : BaseSpriteCtrl {
	public ColorPaletteAnimator colorPalettes;
	public EllieEntity Ellie {
		get { return entity as EllieEntity; }
	}

	protected override void Start() {
		base.Start();
		Ellie.actionState.signalBus.Subscribe<Dictionary<string, object>>("stateChange", OnActionStateChange);
		Ellie.MoveCtrl.signalBus.Subscribe(BaseMoveCtrl.Signals.FacingDirChange, OnFacingDirectionChange);
		if (!colorPalettes) {
			colorPalettes = GetComponent<ColorPaletteAnimator>();
		}

		System.Action onEmotionChange = () => {
			int index = GameManager.GetEmotionIndex(Ellie.CurrentEmotion);
			colorPalettes.SetCurrentPalette(index);
			CheckEmotion();
		};
		Ellie.EmotionModel.signalBus.Subscribe(
			new string[] { EmotionNS.EmotionModel.Signals.EmotionChange, EmotionNS.EmotionModel.Signals.EmotionReset },
			onEmotionChange
		);
		// Invoked once so the palette and color match the starting emotion before any signal
		// arrives.
		onEmotionChange.Invoke();
	}

	protected override void FixedUpdate() {
		if (GameManager.PlayState.isPaused) { return; }
		CheckEmotion();
		CheckAnimation();
	}

	protected override void CheckEmotion() {
		SerialList<Color> basePalette = colorPalettes.palettes[0];
		int index = GameManager.GetEmotionIndex(Ellie.CurrentEmotion);
		Color emotColor = basePalette[index];
		Color avatarColor = colorPalettes.palettes[0][0];
		float emotAmt = Ellie.EmotionModel.amount;

		// The color starts halfway between the avatar and emotion colors and reaches the pure
		// emotion color at amount 1. At amount 0.5 it sits three quarters of the way to the
		// emotion color.
		Color newColor = Color.Lerp(Color.Lerp(avatarColor, emotColor, 0.5f), emotColor, emotAmt);
		
		if (spriteRendererToColor) { spriteRendererToColor.color = newColor; }
		foreach (Renderer renderer in renderersToColor) {
			if (!renderer) { continue; }
			if (renderer is SpriteRenderer spriteRenderer) {
				spriteRenderer.color = newColor;
			} else {
				// Renderers that are not sprite renderers are tinted through their material.
				renderer.material.color = newColor;
			}
		}
		emotionColor = newColor;
	}

	public Color emotionColor = Color.white;

	public override bool PlayCurrAnimation() {
		if (currentAnimObj == null) { return false; }
		if (animIndex >= currentAnimObj.animations.Length) {
			animator.speed = 0;
			return false;
		}

		float finalSpeedMultiplier = speedMultiplier * Ellie.Stats.SPD;
		// While running, MOV replaces SPD as the multiplier. With speedMultiplier 1, SPD 2 and MOV
		// 3, the multiplier is 3.
		if (Ellie.actionState.isCurrentState("RUN")) {
			finalSpeedMultiplier = speedMultiplier * Ellie.Stats.MOV;
		}

		animator.speed = currentAnimObj.speed * finalSpeedMultiplier;
		animStateName = currentAnimObj.animations[animIndex];
		prevAnimation = currentAnimation;
		currentAnimation = animStateName;

		bool doFlip = false;
		if (currentAnimObj.isDirectional == true) {
			switch (currDir) {
				case GameManager.DIR_IND_TOP: animStateName = animStateName + "-T"; break;
				case GameManager.DIR_IND_TOP_RIGHT: animStateName = animStateName + "-TR"; break;
				case GameManager.DIR_IND_RIGHT: animStateName = animStateName + "-R"; break;
				case GameManager.DIR_IND_BOTTOM_RIGHT: animStateName = animStateName + "-BR"; break;
				case GameManager.DIR_IND_BOTTOM: animStateName = animStateName + "-B"; break;
				// The left-side directions reuse the right-side clips and set doFlip, which gives
				// every flippable object a negative x scale below.
				case GameManager.DIR_IND_BOTTOM_LEFT: animStateName = animStateName + "-BR"; doFlip = true; break;
				case GameManager.DIR_IND_LEFT: animStateName = animStateName + "-R"; doFlip = true; break;
				case GameManager.DIR_IND_TOP_LEFT: animStateName = animStateName + "-TR"; doFlip = true; break;
			}
		}
		if (currentAnimObj.isCollective == true) {
			// The self-index suffix follows any direction suffix, so a directional collective clip
			// facing right ends in "-R-" plus the index.
			animStateName = animStateName + "-" + animSelfIndex;
		}

		foreach (GameObject go in objectsFlippable) {
			if (!go) { continue; }
			Vector3 scale = go.transform.localScale;
			if (doFlip) {
				scale.x = Mathf.Abs(scale.x) * -1;
			} else{
				scale.x = Mathf.Abs(scale.x) * 1;
			}
			go.transform.localScale = scale;
		}

		animator.Play(animStateName);
		return true;
	}
}
