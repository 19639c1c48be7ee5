using UnityEngine;

/// <summary>
/// The fight's top bar: names, avatars, HP bars (0-100) and bash points of the left ("player") and
/// right ("enemy") sides, and the menu button shown in training.
/// </summary>
public class TopbarUIController : MonoBehaviour
{
	public static TopbarUIController instance;

	public UILabel playerName;
	public UILabel enemyName;
	public UILabel playerPoint;
	public UILabel enemyPoint;
	public UISprite playerAvator;
	public UISprite enemyAvator;
	public UISprite playerAvatorName;
	public UISprite enemyAvatorName;
	public UISlider playerBar;
	public UISlider enemyBar;
	public GameObject menuButton;

	void Awake()
	{
		instance = this;
	}

	public static void Show()
	{
		instance.gameObject.SetActive(true);
	}

	public static void Hide()
	{
		instance.gameObject.SetActive(false);
	}

	public void SetMenuButton(bool isShow)
	{
		menuButton.SetActive(isShow);
	}

	public void SetPlayerBar(float hp)
	{
		if (hp < playerBar.value * 100f) Debug.Log("[Topbar] player HP " + (int)System.Math.Ceiling(hp));
		playerBar.value = hp / 100f;
	}

	public void SetEnemyBar(float hp)
	{
		if (hp < enemyBar.value * 100f) Debug.Log("[Topbar] enemy HP " + (int)System.Math.Ceiling(hp));
		enemyBar.value = hp / 100f;
	}

	public void SetPlayerBashPoint(int point)
	{
		playerPoint.text = point.ToString();
	}

	public void SetEnemyBashPoint(int point)
	{
		enemyPoint.text = point.ToString();
	}

	// The menu button (training only) leaves the fight.
	void OnMenuButton()
	{
		SingleInstance<GameScene>.Instance.QuitGame();
	}
}
