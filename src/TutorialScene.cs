/*
 * Plays the tutorial background transition for the player's character, then opens the game scene
 * with the same parameter. It also sends analytics events for training mode and for the character
 * used.
 */
using UnityEngine;
using Beltelio;

public class TutorialScene : SceneRoot 
{
	object _sceneParam;
	public bool DebugEnable = true;
	
	public override void InitWithParam (object sceneParam)
	{
		_sceneParam = sceneParam;
		
		base.InitWithParam (sceneParam);		
	}
	
	public override void StartScene ()
	{
		base.StartScene ();

		// The scene parameter must be a SessionParams; anything else throws on the cast.
		var session = (SessionParams) _sceneParam;
		var chara = session.SelfChara;
		
		var animator = SingleInstance<TutorialAnim>.Instance;
		animator.SetBackground(chara.BackGroundId);
		
		animator.FadeIn(()=>{
			animator.FadeOut(()=>{
				Singleton<SceneManager>.Instance.ChangeScene<GameScene>(_sceneParam, true);
			});
		});
		
		GoogleAnalytics.SendEvent("Battle", "BattleMode", VsTypes.TrainingMode.ToString(), 0);
		GoogleAnalytics.SendEvent("Battle", "UseCharacter", string.Format("{0}_{1}", chara.Mode, chara.TexId), 0);
	}
	void DebugLog(string format, params object[] args){ 
		if(DebugEnable) Debug.Log(string.Format("[TutorialScene]" + format, args));
	}
}
