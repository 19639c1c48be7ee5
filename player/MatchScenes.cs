// The scene table's match part: the waiting room (WaitingScene), the VS screen (MatchingScene) and
// the counters of the lobby's result screen (ResultView).
using UnityEngine;

public static partial class SceneTable
{
	static void RegisterMatch()
	{
		Engine.Scenes["WaitingScene"] = Waiting;
		Engine.Scenes["MatchingScene"] = Matching;
	}

	// The waiting room: the progress bar and the tutorial pages shown while matching.
	static void Waiting()
	{
		Add<TutorialAnim>(Root<WaitingScene>().transform, "TutorialAnim");
	}

	// The VS screen: both players' info (name, wins, high score) at the bottom corners, their
	// avatars, and the two models in front of a 3D camera, placed by character type.
	static void Matching()
	{
		var root = Root<MatchingScene>().gameObject;
		var anim = root.AddComponent<MatchingAnim>();
		anim.UIPanels = new[] { root.AddComponent<UIPanel>() };
		Transform r = root.transform;
		GameObject digit = Digit(r);
		anim.leftAnchor = Point(r, "LeftAnchor", Vector3.zero).gameObject;
		anim.rightAnchor = Point(r, "RightAnchor", Vector3.zero).gameObject;
		anim.selfInfo = Point(anim.leftAnchor.transform, "SelfInfo", Vector3.zero);
		anim.rivalInfo = Point(anim.rightAnchor.transform, "RivalInfo", Vector3.zero);
		anim.SelfName = Add<UILabel>(anim.selfInfo, "SelfName");
		anim.RivalName = Add<UILabel>(anim.rivalInfo, "RivalName");
		(anim.SelfWin = Add<NumberImage>(anim.selfInfo, "SelfWin")).numberSpritePrefab = digit;
		(anim.SelfHighScore = Add<NumberImage>(anim.selfInfo, "SelfHighScore")).numberSpritePrefab = digit;
		(anim.RivalWin = Add<NumberImage>(anim.rivalInfo, "RivalWin")).numberSpritePrefab = digit;
		(anim.RivalHighScore = Add<NumberImage>(anim.rivalInfo, "RivalHighScore")).numberSpritePrefab = digit;
		anim.PlayerAvatar = Add<UITexture>(r, "PlayerAvatar");
		anim.PlayerAvatar.transform.localPosition = new Vector3(-300, 0, 0);
		anim.RivalAvatar = Add<UITexture>(r, "RivalAvatar");
		anim.RivalAvatar.transform.localPosition = new Vector3(300, 0, 0);
		anim.Camera3D = Add<Camera>(r, "Camera3D");
		anim.Pivot = Point(r, "Pivot", new Vector3(0, 0, 5));
		anim.SelfFixTargets = new MatchingAnim.LookData[4];
		anim.RivalFixTargets = new MatchingAnim.LookData[4];
		Transform fix = Point(r, "FixTargets", Vector3.zero);
		for(int i = 0; i < 4; i++)
		{
			anim.SelfFixTargets[i] = new MatchingAnim.LookData { CharaType = (CharaType)i, FixTarget = Point(fix, "Self" + (CharaType)i, new Vector3(-1.5f, 0, 0)) };
			anim.RivalFixTargets[i] = new MatchingAnim.LookData { CharaType = (CharaType)i, FixTarget = Point(fix, "Rival" + (CharaType)i, new Vector3(1.5f, 0, 0)) };
			anim.RivalFixTargets[i].FixTarget.localEulerAngles = new Vector3(0, 180, 0);
		}
		UICameras();
	}

	// The result screen's counters (a NumberImage each, cloning the lobby's digit) under the lobby's ResultView.
	static void Result(ResultView result, GameObject digit)
	{
		Transform r = result.transform;
		result.BashPoint = Counter(r, "BashPoint", digit);
		result.TimeBonus = Counter(r, "TimeBonus", digit);
		result.WinBonus = Counter(r, "WinBonus", digit);
		result.SeriesWinBonus = Counter(r, "SeriesWinBonus", digit);
		result.TotalPoint = Counter(r, "TotalPoint", digit);
		result.TotalCoin = Counter(r, "TotalCoin", digit);
		UICameras();
	}

	static AnimatedNumber Counter(Transform parent, string name, GameObject digit)
	{
		var number = Add<NumberImage>(parent, name);
		number.numberSpritePrefab = digit;
		return number.gameObject.AddComponent<AnimatedNumber>();
	}

	// The UI cameras that CameraManager names are cameras (the effects map screen points through them).
	static void UICameras()
	{
		var cameras = Object.FindObjectOfType<CameraManager>();
		foreach(GameObject go in new[] { cameras.UI2DCamera, cameras.UI3DCamera, cameras.EffectCamera })
			if(go != null && go.GetComponent<Camera>() == null) go.AddComponent<Camera>();
	}
}
