/*
 * Plays the angel-eye boss's current animation clip. It takes the clip name at animIndex and
 * appends the self index for collective clips. Every flippable object is reset to positive x scale
 * before the clip plays. Directional clips get no direction suffix here. Once animIndex passes the
 * last clip, the animator is stopped with speed 0.
 */
using UnityEngine;
using Serializables;

public class AngeleyeSpriteCtrl : EnemySpriteCtrl {
	public AngelBossEntity Angel {
		get { return entity as AngelBossEntity; }
	}

	public override bool PlayCurrAnimation() {
		if (currentAnimObj == null) { return false; }
		if (animIndex >= currentAnimObj.animations.Length) {
			animator.speed = 0;
			return false;
		}

		animator.speed = currentAnimObj.speed * speedMultiplier;
		animStateName = currentAnimObj.animations[animIndex];
		prevAnimation = currentAnimation;
		currentAnimation = animStateName;

		bool doFlip = false;
		if (currentAnimObj.isDirectional == true) {
			switch (currDir) {

			}
		}
		if (currentAnimObj.isCollective == true) {
			animStateName = animStateName + "-" + animSelfIndex;
		}

		foreach (GameObject go in objectsFlippable) {
			if (!go) { continue; }
			Vector3 scale = go.transform.localScale;
			if (doFlip) {
				scale.x = Mathf.Abs(scale.x) * -1;
			} else {
				scale.x = Mathf.Abs(scale.x) * 1;
			}
			go.transform.localScale = scale;
		}

		animator.Play(animStateName);
		return true;
	}
}
