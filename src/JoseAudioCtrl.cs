/*
 * Adds no members to EnemyAudioCtrl, so it behaves exactly as that class does.
 */
using UnityEngine;

public class JoseAudioCtrl : EnemyAudioCtrl
{
}
