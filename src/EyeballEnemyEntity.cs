/*
 * Defines a stationary enemy that shoots pooled projectiles. Start builds the pool and subscribes
 * OnEnemyDefeat to this entity's own "enemyDied" signal. On defeat, a delayed callback hides the
 * enemy, destroys every pooled projectile and spawns an orb. Guard, interact and touch are refused
 * outright. While the object named "Gracie" stays inside its trigger, the attack action is
 * requested again on each physics step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EntitiesNS;
using UnityEngine;

public class EyeballEnemyEntity : BaseEnemyEntity
{
    public GameObject projectilePrefab;
    public bool canShoot = false;
    public int poolSize = 3; // Number of bullets to pre-instantiate
    public List<GameObject> projectilePool = new List<GameObject>(); // Pool to store the bullets

    AudioSource atkAudio;

    protected override void Start()
    {
        base.Start();
        PopulatePool();
        signalBus.On("enemyDied", OnEnemyDefeat);
    }

    // Pre-instantiate the bullets and add them to the pool
    public void PopulatePool()
    {
        for (int i = 0; i < poolSize; i++)
        {
            GameObject bulletObj = Instantiate(projectilePrefab);
            // Pooled projectiles start inactive at the enemy's position; activating one is what
            // marks it as in use.
            bulletObj.transform.position = transform.position;
            bulletObj.SetActive(false);
            projectilePool.Add(bulletObj);
        }
    }

    public GameObject GetProjectile()
    {
        foreach (GameObject proj in projectilePool)
        {
            // Returns the first inactive projectile after activating it, so the same instance is
            // reused once it is deactivated.
            if (!proj.activeInHierarchy)
            {
                proj.SetActive(true);
                return proj;
            }
        }

        //If, for some reason, no inactive prefab is found, return a random one in the pool
        int randomIdx = UnityEngine.Random.Range(0, projectilePool.Count);
        // When every projectile is active, a random one is returned while still active. The caller
        // then repurposes a projectile that is already in flight.
        return projectilePool[randomIdx];
    }

    public virtual void DoShoot()
    {
        // Only sets the flag; the code reading canShoot does the actual shooting.
        canShoot = true;
    }

    protected override void InitializeStates()
    {
        // Same transition graph as the other state-driven enemies: IDLE fans out to actions, most
        // states can be interrupted by HURT, and any state can switch to ACT.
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

    protected override void Update()
    {

    }

    protected override void OnEnemyDefeat()
    {
        float dieDuration = 1.5f;
        // After 1.5 s every pooled projectile is destroyed, including any still in flight, so none
        // outlive the enemy.
        Timer.SetTimeout(() =>
        {
            gameObject.SetActive(false);
            foreach (var proj in projectilePool)
                Destroy(proj);
            SpawnOrbOnDeath();
        }, dieDuration);
    }

    public override bool TryGuard(IAttacker attacker, float amt, Vector2 dir)
    {
        // This enemy never blocks, so every attack on it is left unguarded.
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

    public void OnTriggerStay2D(Collider2D other)
    {
        // The check is by exact object name, so renamed or differently named objects are ignored.
        if (other.gameObject.name != "Gracie")
            return;
        (ActionCtrl as EnemyActionCtrl).Attack();
    }

    public struct Signals
    {
        public const string Bill = "bill";
    }

}
