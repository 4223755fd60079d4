/*
 * Picks and plays the Jose enemy's animation state, adding direction and index suffixes to the
 * state name and mirroring flippable objects along x. The eight directions fold into two drawn
 * variants, "-TR" and "-BR", and the right-hand side is drawn as the left-hand art mirrored.
 */
using UnityEngine;

using Serializables;
using GameObjectExt;
using EntitiesNS;

public class JoseSpriteCtrl : EnemySpriteCtrl
{
	
	public override bool PlayCurrAnimation()
    {
        if(currentAnimObj == null) return false;
        // Past the last animation the animator is frozen at speed 0 and false is returned.
        if(animIndex >= currentAnimObj.animations.Length)
        {
            animator.speed = 0f;
            return false;
        }
        
        animator.speed = currentAnimObj.speed * speedMultiplier;
        
        animStateName = currentAnimObj.animations[animIndex];
        // The base name is stored before suffixes are added, so currentAnimation holds for example
        // "WALK" while the animator plays "WALK-BR".
        prevAnimation = currentAnimation; 
        currentAnimation = animStateName;

        bool flip = false;
        if(currentAnimObj.isDirectional)
        {
            // Worked case: currDir DIR_IND_RIGHT with a directional "WALK" gives "WALK-BR" and
            // flip true; DIR_IND_BOTTOM gives "WALK-BR" unflipped.
            switch(currDir)
            {
                case GameManager.DIR_IND_TOP:
                case GameManager.DIR_IND_TOP_RIGHT:
                    animStateName += "-TR";
                    flip = true;                    
                    break;
                case GameManager.DIR_IND_RIGHT:
                case GameManager.DIR_IND_BOTTOM_RIGHT:
                    animStateName += "-BR";
                    flip = true;
                    break;
                case GameManager.DIR_IND_BOTTOM:
                case GameManager.DIR_IND_BOTTOM_LEFT:
                    animStateName += "-BR";
                    break;
                case GameManager.DIR_IND_LEFT:
                case GameManager.DIR_IND_TOP_LEFT:
                    animStateName += "-TR";
                    break;
                default:
                    break;
            }
        }
        if(currentAnimObj.isCollective)
        {
            // A collective animation with animSelfIndex 2 turns "WALK-BR" into "WALK-BR-2".
            animStateName += "-" + animSelfIndex;
        }
        foreach(GameObject flipObj in objectsFlippable)
        {
            if(!flipObj) continue;
            Vector3 localScale = flipObj.transform.localScale;
            if(flip)
            {
                // Abs then sign keeps the object's scale size and sets only the facing, so a
                // scale.x of 1.5 becomes -1.5 when flipped and stays 1.5 otherwise.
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
