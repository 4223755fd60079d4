/*
 * Audio controller whose only addition is an EllieEntity-typed view of its entity.
 */
using EntitiesNS;
using GameObjectExt;
using UnityEngine;

public class EllieAudioCtrl : BaseAudioCtrl
{
    public EllieEntity Ellie => entity as EllieEntity;
}
