/*
 * Drives the per-step update of rollback-aware actions from Unity's FixedUpdate. Player and enemy
 * actions run first, in an order that flips with GameScene.isMaster, and RollbackManager's
 * rollback actions run after them. The whole step is skipped while RollbackManager.SkipUpdate is
 * set.
 */
using UnityEngine;

public class FixedOrderFixedUpdate : MonoBehaviour
{
    private bool _isFixedUpdated;
    private RollbackManager _rollbackManager;

    public static FixedOrderFixedUpdate Instance;

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        _rollbackManager = RollbackManager.Instance;
    }

    private void FixedUpdate()
    {
        if (RollbackManager.SkipUpdate)
        {
            return;
        }

        // This is the same order used by FixedOrderFixedLateUpdate and FrameState.UpdatePlayers.
        // Changing it here alone would make live steps and resimulated steps run actions in
        // different orders.
        if (GameScene.isMaster)
        {
            foreach (BaseAction action in Global.player.Actions)
            {
                action.__RB__FixedUpdate();
            }

            foreach (BaseAction action in Global.enemy.Actions)
            {
                action.__RB__FixedUpdate();
            }
        }
        else
        {
            foreach (BaseAction action in Global.enemy.Actions)
            {
                action.__RB__FixedUpdate();

            }

            foreach (BaseAction action in Global.player.Actions)
            {
                action.__RB__FixedUpdate();
            }
        }

        foreach (BaseAction rollbackAction in _rollbackManager.rollbackActions)
        {
            rollbackAction.__RB__FixedUpdate();
        }
    }

    private void Update()
    {

    }

    private void OnDestroy()
    {
        Instance = null;
    }
}
