/*
 * Forces test replays: every frameSkip frames it asks RollbackManager to replay from frameDelay
 * frames back, with no message.
 */
using UnityEngine;

public class RollbackTester : MonoBehaviour
{
	public static RollbackTester Instance { get; private set; }

	public float simulatedDelay = 0.1f;
	public int frameDelay = 10;
	public int frameSkip = 5;

	void Awake()
	{
		Instance = this;
	}

	void Start ()
	{
	
	}

	void OnEnable()
	{	
		
	}

	void Update ()
	{
	}

	void FixedUpdate()
	{ 
		// With frameSkip 5 and frameDelay 10, frame 20 requests frame 10.
		if (Global.frameCount % frameSkip == 0 && Global.frameCount-frameDelay >0 )
		{
			RollbackManager.Instance.Rollback(Global.frameCount-frameDelay);	
		}
	}
}
