/*
 * Defines an enemy that bursts into a BlastExplosion when defeated. Explode can run only once: it
 * spawns the blast, which takes this enemy's emotion and ATK-scaled power, and then calls Die.
 * OnEnemyDefeat explodes first if that has not happened yet. After a short delay it hides the
 * enemy and drops an emotion orb.
 */
using System;
using System.Linq;
using UnityEngine;

public class BrainyEnemyEntity : BaseEnemyEntity
{
    public GameObject explosionPrefab;
    public bool isExploded = false;

    AudioSource hurtAudio;
    AudioSource atkAudio;

    protected override void Start()
    {
        base.Start();
    }

    protected override void InitializeStates()
    {
        // Every State name becomes a state, and the calls below list the allowed transitions.
        // ATTACK must pass through POSTATTACK to reach IDLE, every state can switch to ACT, and
        // ACT returns to IDLE.
        actionState.CreateStates(Enum.GetNames(typeof(State)));
        actionState.ConnectStates(State.IDLE.ToString(), new State[] { State.ATTACK, State.BLOCK, State.RANGE, State.MOVE, State.HURT, State.DEAD }.Select(st => st.ToString()).ToArray());
        actionState.ConnectStates(new State[] { State.IDLE, State.MOVE, State.ATTACK, State.ATTACK2, State.POSTATTACK, State.BLOCK, State.RANGE }.Select(st => st.ToString()).ToArray(), State.HURT.ToString());
        actionState.ConnectStates(State.HURT.ToString(), new State[] { State.IDLE, State.DEAD }.Select(st => st.ToString()).ToArray());
        actionState.ConnectStates(State.MOVE.ToString(), new State[] { State.IDLE, State.ATTACK, State.BLOCK, State.RANGE }.Select(st => st.ToString()).ToArray());
        actionState.ConnectStates(State.ATTACK.ToString(), new State[] { State.POSTATTACK }.Select(st => st.ToString()).ToArray());
        actionState.ConnectStates(State.POSTATTACK.ToString(), new State[] { State.IDLE }.Select(st => st.ToString()).ToArray());
        actionState.ConnectStates(State.BLOCK.ToString(), new State[] { State.IDLE }.Select(st => st.ToString()).ToArray());
        actionState.ConnectStates(State.RANGE.ToString(), new State[] { State.IDLE }.Select(st => st.ToString()).ToArray());
        actionState.ConnectStates(State.ACT.ToString(), new State[] { State.IDLE }.Select(st => st.ToString()).ToArray());
        actionState.ConnectStates(new State[] { State.IDLE, State.MOVE, State.ATTACK, State.ATTACK2, State.POSTATTACK, State.BLOCK, State.RANGE, State.ACT, State.HURT, State.DEAD }.Select(st => st.ToString()).ToArray(), State.ACT.ToString());
    }

    /// <summary>
    /// Empty override, so no per-frame base behavior runs for this enemy.
    /// </summary>
    protected override void Update()
    {

    }

    protected override void OnEnemyDefeat()
    {
        float hideDelay = 0.2f;
        // The isExploded check stops a second explosion when the enemy has already blown up
        // through Explode.
        if (!isExploded)
            Explode();
        Timer.SetTimeout(() =>
        {
            gameObject.SetActive(false);
            SpawnOrbOnDeath();
        }, hideDelay);
    }

    public virtual void Explode()
    {
        if (isExploded)
            return;
        isExploded = true;
        SpawnExplosion();
        Die();
    }

    /// <summary>
    /// Always returns true; it switches to DEAD, announces the death, then runs DoDie.
    /// </summary>
    public override bool Die()
    {
        actionState.SwitchToState(State.DEAD.ToString());
        signalBus.Emit("enemyDied", true);
        DoDie();
        return true;
    }

    protected virtual void SpawnExplosion()
    {
        GameObject exp = GameObject.Instantiate(explosionPrefab);
        // The blast is centered on the movement collider rather than on the root transform.
        exp.transform.position = MoveCollider.transform.position;
        var exScript = exp.GetComponent<BlastExplosion>();
        if (!exScript)
            return;
        exScript.emotion = CurrentEmotion;
        // Scales the prefab's power by the enemy's ATK: 30 with ATK 1.5 gives 45. This runs right
        // after Instantiate, before the blast's own Start.
        exScript.atkPower *= this.stats.ATK;
    }

    protected override void SpawnOrbOnDeath()
    {
        // No orb is spawned when no prefab is assigned.
        if (!orbSpawnPrefab)
            return;
        GameObject orbObj = Instantiate(orbSpawnPrefab, gameObject.transform.position, Quaternion.identity);
        var orb = orbObj.GetComponentInChildren<EmotionOrbInteractableObject>();
        orb.emotion = CurrentEmotion;
    }

    public override void DoHurt()
    {
        base.DoHurt();
        if (hurtAudio)
        {
            // The previous hurt sound is stopped first, so repeated hits do not stack copies of
            // it.
            AudioCtrl.StopAudio(hurtAudio);
        }
        hurtAudio = AudioCtrl.PlayAudio("hurt", -1, false);
    }

    public struct Signals
    {
        public const string Brainy = "brainy";
    }

}
