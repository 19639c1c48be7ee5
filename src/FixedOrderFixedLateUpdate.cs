/*
 * Runs a late pass after each physics step. The pass calls __RB__FixedLateUpdate on the player's
 * and the enemy's actions, in an order that depends on GameScene.isMaster, and then on every
 * rollback action held by RollbackManager. It runs at the next FixedUpdate or the next Update,
 * whichever comes first.
 */
using UnityEngine;

public class FixedOrderFixedLateUpdate : MonoBehaviour
{
    private bool _isFixedUpdated;
    private RollbackManager _rollbackManager;

    public static FixedOrderFixedLateUpdate Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _rollbackManager = RollbackManager.Instance;
    }

    /// <summary>
    /// The flag marks a fixed step whose late pass is still owed. With two fixed steps in one
    /// frame, the second FixedUpdate runs the first step's late pass and leaves the flag set, and
    /// Update then runs the second step's pass. Each step therefore gets exactly one late pass.
    /// </summary>
    private void FixedUpdate()
    {
        if (!_isFixedUpdated)
        {
            _isFixedUpdated = true;
        }
        else
        {
            FixedLateUpdate();
        }
    }

    private void Update()
    {
        if (_isFixedUpdated)
        {
            FixedLateUpdate();
            _isFixedUpdated = false;
        }
    }

    private void FixedLateUpdate()
    {
        if (RollbackManager.SkipUpdate)
        {
            return;
        }

        // The non-master walks the enemy list before the player list, the reverse of the master's
        // order.
        if (GameScene.isMaster)
        {
            foreach (BaseAction action in Global.player.Actions)
            {
                action.__RB__FixedLateUpdate();
            }

            foreach (BaseAction action in Global.enemy.Actions)
            {
                action.__RB__FixedLateUpdate();
            }
        }
        else
        {
            foreach (BaseAction action in Global.enemy.Actions)
            {
                action.__RB__FixedLateUpdate();
            }

            foreach (BaseAction action in Global.player.Actions)
            {
                action.__RB__FixedLateUpdate();
            }
        }

        foreach (BaseAction rollbackAction in _rollbackManager.rollbackActions)
        {
            rollbackAction.__RB__FixedLateUpdate();
        }
    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
