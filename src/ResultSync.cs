/*
 * Settles a match outcome once, then reports it after one second. Win and Lose, also reached
 * through DieAnimationComplete, reset the game in training mode. Otherwise they call GameOver to
 * stop play and input, then schedule NextStep. _gameOver makes every later call return early.
 */
using UnityEngine;

public class ResultSync : MonoBehaviour {
	public static ResultSync Instance;

	bool _gameOver;
	bool _isWin;

	public static void GameOver()
	{
		Instance._gameOver = true;
		GamePadManager.Hide();
		TimerController.StopTimer();
		GameScene.StopEnemyAI();

		RollbackManager.Instance.StopFrameStateBuffer();
		InputSourceManager.Instance.gameObject.SetActive(false);
	}

	public static void DieAnimationComplete(bool isSelf)
	{
		// The dying side decides the result: if the other side dies, this side wins.
		if(!isSelf)
		{
			Win();
		}
		else
		{
			Lose();
		}
	}

	// Use this for initialization
	void Awake () {
		Instance = this;
	}
	
	void Start () {
		_gameOver = false;
		_isWin = false;
	}

	public static void Win()
	{
		if(GameScene.IsTrainingMode)
		{
			GameScene.ResetGame();
			return;
		}
		
		if(Instance._gameOver)
		{
			return;
		}
		GameOver();
		Instance.Invoke("NextStep", 1f);
		// Setting _isWin after Invoke is still in time, because NextStep runs a second later and
		// reads it then.
		Instance._isWin = true;
	}

	public static void Lose()
	{
		if(GameScene.IsTrainingMode)
		{
			GameScene.ResetGame();
			return;
		}

		if(Instance._gameOver)
		{
			return;
		}
		GameOver();
		Instance.Invoke("NextStep", 1f);
		Instance._isWin = false;
	}

	void NextStep()
	{
		SingleInstance<GameScene>.Instance.GameOver(Instance._isWin);
		if(Instance._isWin)
		{
			Global.player.SE.win();
		}
		else
		{
			Global.player.SE.lose();
		}
	}
}
