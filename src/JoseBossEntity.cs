/*
 * Boss whose hurt reaction stops any earlier hurt sound and then plays a new, non-looping one.
 */
using UnityEngine;

public class JoseBossEntity : BaseBossEntity
{
    AudioSource hurtAudio;
    AudioSource atkAudio;

    public override void DoHurt()
    {
        base.DoHurt();
        if (hurtAudio)
        {
            AudioCtrl.StopAudio(hurtAudio);
        }
        hurtAudio = AudioCtrl.PlayAudio("hurt", -1, false);
        hurtAudio.loop = false;
    }

}
