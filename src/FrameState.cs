/*
 * Holds one frame's rollback snapshot in two ByteStreams, one for input and one for game state,
 * tagged with the frame number. CreateState records the current input and then the state.
 * RestoreState reads both back and restores action state, positions and rotations. SimulateState
 * loads the recorded input, optionally replaces it with network input, and steps every action
 * once. ResetState lets one instance be reused for another frame.
 */
using UnityEngine;

[System.Serializable]
public class FrameState
{
    /// <summary>
    /// Shared by all instances and set from FrameStamp by both RestoreState and SimulateState, so
    /// it holds the frame most recently restored or simulated.
    /// </summary>
    public static int FrameCount 
    {
        get; private set;
    }

    public int FrameStamp{
        get;
        private set;
    }

    /// <summary>
    /// Becomes true only after SimulateState has folded in a network input message; ResetState
    /// clears it again.
    /// </summary>
    public bool IsSynced{
        get;
        private set;
    }

    private ByteStream _savedState;
    private ByteStream _inputState;

    public FrameState(int frameStamp)
    {
        _savedState = new ByteStream();
        _inputState = new ByteStream();

        ResetState(frameStamp);
    }

    public int GetSize()
    {
        return 0;
    }

    /// <summary>
    /// Empties both streams and clears the sync flag, so a reused instance carries no bytes from
    /// its previous frame.
    /// </summary>
    public void ResetState(int frameStamp)
    {
        FrameStamp = frameStamp;

        _inputState.Reset();
        _savedState.Reset();

        IsSynced = false;
    }

    public void CreateState()
    {
        _inputState.ChangeMode(ByteStream.Mode.WRITE);
        SingleInstance<InputSourceManager>.Instance.SaveState(_inputState);

        SaveState();
    }

    /// <summary>
    /// The write order is: for each player, every action's state, then the position, then the body
    /// rotation; after all players, each rollback action. RestoreState reads in exactly this order,
    /// so the two methods must change together.
    /// </summary>
    public void SaveState()
    {
        BasePlayer[] players = RollbackManager.Instance.rollbackPlayers;
        BaseAction[] rollbackActions = RollbackManager.Instance.rollbackActions;

        _savedState.ChangeMode(ByteStream.Mode.WRITE);

        foreach (var player in players)
        {
            foreach (var action in player.Actions)
            {
                action.SaveState(_savedState);
            }

            Vector3 p = player.transform.position;
            Quaternion r = player.bodyTransform.rotation;

            _savedState.Write(ref p);
            _savedState.Write(ref r);
        }

        foreach (var action in rollbackActions)
        {
            action.SaveState(_savedState);
        }
    }

    public void SimulateState()
    {
        BasePlayer[] players = RollbackManager.Instance.rollbackPlayers;
        BaseAction[] rollbackActions = RollbackManager.Instance.rollbackActions;

        FrameCount = FrameStamp;

        _inputState.ChangeMode(ByteStream.Mode.READ);
        SingleInstance<InputSourceManager>.Instance.LoadState(_inputState);

        // When a network message is present, its input replaces the recorded input and is written
        // back into _inputState. A later RestoreState of this frame then replays the networked
        // input instead of what was first recorded.
        if (RollbackManager.NetworkMessageAction != null)
        {
            SingleInstance<InputSourceManager>.Instance.LoadNetworkInputState(RollbackManager.NetworkMessageAction);

            _inputState.ChangeMode(ByteStream.Mode.WRITE);
            SingleInstance<InputSourceManager>.Instance.SaveState(_inputState);

            IsSynced = true;

            UpdatePlayers(players, rollbackActions);
        }
        else
        {
            UpdatePlayers(players, rollbackActions);
        }
    }

    /// <summary>
    /// Runs one full step: first every action's __RB__FixedUpdate, then every action's
    /// __RB__FixedLateUpdate. Each pass uses the same master-dependent order as
    /// FixedOrderFixedUpdate and FixedOrderFixedLateUpdate, with the rollback actions last.
    /// </summary>
    private void UpdatePlayers(BasePlayer[] players, BaseAction[] actions)
    {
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

        foreach (var action in actions)
        {
            action.__RB__FixedUpdate();
        }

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

        foreach (var action in actions)
        {
            action.__RB__FixedLateUpdate();
        }
    }

    public void RestoreState()
    {
        BasePlayer[] players = RollbackManager.Instance.rollbackPlayers;
        BaseAction[] rollbackActions = RollbackManager.Instance.rollbackActions;

        FrameCount = FrameStamp;

        _inputState.ChangeMode(ByteStream.Mode.READ);

        SingleInstance<InputSourceManager>.Instance.LoadState(_inputState);

        _savedState.ChangeMode(ByteStream.Mode.READ);

        // Reads must match SaveState item for item, so rollbackPlayers, their action lists and
        // rollbackActions must have the same lengths and order as when the state was saved.
        foreach (var player in players)
        {
            foreach (var action in player.Actions)
            {
                action.LoadState(_savedState);
            }

            Vector3 p = Vector3.zero;
            Quaternion r = Quaternion.identity;
            _savedState.Read(ref p);
            _savedState.Read(ref r);

            player.transform.position = p;
            player.bodyTransform.rotation = r;
        }

        foreach (var action in rollbackActions)
        {
            action.LoadState(_savedState);
        }
    }
}
