/*
 * Defines an enemy with an explicit state graph, a delayed orb drop on defeat, and no guarding,
 * interacting or touching. Start only defers to the base, so the cutscene and defeat signals are
 * wired there, and EnemyDied reaches the OnEnemyDefeat override below.
 */
using System.Linq;
using Cinemachine;
using EmotionNS;
using EntitiesNS;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.Rendering;
using TMPro;


public class BillEnemyEntity : BaseEnemyEntity
{
    public struct Signals
    {
        public const string Bill = "bill";
    }

    protected override void Start()
    {
        base.Start();
    }


    /// <summary>
    /// Transitions are listed one by one. IDLE branches to the actions, most active states can drop
    /// into HURT, and HURT leads to IDLE or DEAD. Attacks go ATTACK → POSTATTACK → IDLE, and BLOCK,
    /// RANGE and ACT return to IDLE. The last call lets every state, DEAD included, switch to ACT
    /// so a cutscene can take over.
    /// </summary>
    protected override void InitializeStates()
    {
        actionState.CreateStates(System.Enum.GetNames(typeof(State)));
        actionState.ConnectStates(State.IDLE.ToString(),
            new State[] { State.ATTACK, State.BLOCK, State.RANGE, State.MOVE, State.HURT, State.DEAD }.Select((st) => st.ToString()).ToArray()
        );
        actionState.ConnectStates(new State[] { State.IDLE, State.MOVE, State.ATTACK, State.ATTACK2, State.POSTATTACK, State.BLOCK, State.RANGE }.Select((st) => st.ToString()).ToArray(),
            State.HURT.ToString());
        actionState.ConnectStates(State.HURT.ToString(),
            new State[] { State.IDLE, State.DEAD }.Select((st) => st.ToString()).ToArray());
        actionState.ConnectStates(State.MOVE.ToString(),
            new State[] { State.IDLE, State.ATTACK, State.BLOCK, State.RANGE }.Select((st) => st.ToString()).ToArray());

        actionState.ConnectStates(State.ATTACK.ToString(),
            new State[] { State.POSTATTACK }.Select((st) => st.ToString()).ToArray());
        actionState.ConnectStates(State.POSTATTACK.ToString(),
        new State[] { State.IDLE }.Select((st) => st.ToString()).ToArray());

        actionState.ConnectStates(State.BLOCK.ToString(),
        new State[] { State.IDLE }.Select((st) => st.ToString()).ToArray());
        actionState.ConnectStates(State.RANGE.ToString(),
        new State[] { State.IDLE }.Select((st) => st.ToString()).ToArray());
        actionState.ConnectStates(State.ACT.ToString(),
        new State[] { State.IDLE }.Select((st) => st.ToString()).ToArray());

        actionState.ConnectStates(new State[] { State.IDLE, State.MOVE, State.ATTACK, State.ATTACK2, State.POSTATTACK, State.BLOCK, State.RANGE, State.ACT, State.HURT, State.DEAD }.Select((st) => st.ToString()).ToArray(),
            State.ACT.ToString());
    }
    protected override void Update()
    {

    }

    /// <summary>
    /// Waits 1 s, then hides this enemy and drops the orb.
    /// </summary>
    protected override void OnEnemyDefeat()
    {
        Timer.SetTimeout(() =>
        {
            gameObject.SetActive(false);
            SpawnOrbOnDeath();
        }, 1f, TimeProcessMode.IDLE);
    }
    /// <summary>
    /// enemyTransform is this enemy's own transform, so the enemy itself moves 3 units down and the
    /// orb spawns there: an enemy at (2, 5, 0) ends at (2, 2, 0) with the orb beside it.
    /// </summary>
    protected override void SpawnOrbOnDeath()
    {
        if (!orbSpawnPrefab)
        {
            return;
        }
        var enemyTransform = gameObject.transform;
        enemyTransform.position = transform.position + new Vector3(0, -3, 0);
        var obj = GameObject.Instantiate(orbSpawnPrefab, enemyTransform.position, Quaternion.identity);
        obj.GetComponentInChildren<EmotionOrbInteractableObject>().emotion = CurrentEmotion;
    }

    /// <summary>
    /// Never guards, so a hit in BLOCK is never counted as guarded and the blocked cache stays
    /// empty.
    /// </summary>
    public override bool TryGuard(IAttacker attacker, float amt, Vector2 dir)
    {
        return false;
    }

    public override bool TryInteract(IInteractable interactable, Vector2 position)
    {
        return false;
    }

    public override bool TryTouch(ITouchable touchable, Vector2 position)
    {
        return false;
    }
}
