/*
 * Shared battle state. Awake publishes the inspector-assigned player and enemy as statics. The
 * static time and frameCount read the rollback frame counter while rolling back and the live
 * fixed-step clock otherwise.
 */
using UnityEngine;


/// <summary>
/// だだかうゲームにおける基本的な処理を行うクラスです。
/// </summary>
public class Global : MonoBehaviour
{
	public static BasePlayer player; 		// プレイヤー
	public static BasePlayer enemy;		// 敵プレイヤー
	public BasePlayer playerReference; 	// プレイヤーの参照　直接プレイヤー側をみます
	public BasePlayer enemyReference;	// 敵か参加者の参照　直接プレイヤー側をみます

	public static Global Instance {
		get { return SingleInstance<Global>.Instance; }
	}
	
	/// <summary>
	/// Returns the fixed step, the same value as fixedDeltaTime.
	/// </summary>
	public static float deltaTime {
		get { return Time.fixedDeltaTime; }
	}

    public static float fixedDeltaTime {
        get { return Time.fixedDeltaTime; }
    }

	public static float time {
		get {
            // During rollback, time is rebuilt from the replayed frame; frame 90 at a 1/30 step
            // gives 3 seconds.
            return RollbackManager.IsRollback ? 
                FrameState.FrameCount * Time.fixedDeltaTime :
                RollbackHelper.sFixedTime;
		}
	}

    public static int frameCount {
        get
        {
            return RollbackManager.IsRollback ? 
                FrameState.FrameCount :
                RollbackManager.CurrentFrameCount;
        }
    }
    
	void Awake()
	{
		player = playerReference;
		enemy = enemyReference;
	}

	// Use this for initialization
	void Start()
	{
	}
}
