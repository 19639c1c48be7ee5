/*
 * The shields of the Launch scene, over every scene. The clear shield (nothing to see) blocks
 * touches while scenes load and start-up steps run; the loading shield does so while a window
 * loads; the alpha shield darkens the screen to a given alpha over a given time; the window
 * shield's mask dims the screen behind the shop windows. Each Display/Hide calls its callback
 * when the shield is shown or gone.
 */
using System;
using Beltelio;

public class ShieldManager : Singleton<ShieldManager>
{
	public Shield clearShield;
	public Shield loadingShield;
	public Shield alphaShield;
	public Shield windowShield;

	public void DisplayClearShield(Action onComplete = null)
	{
		clearShield.Display(onComplete, 0f);
	}

	public void HideClearShield(Action onComplete = null)
	{
		clearShield.Hide(onComplete);
	}

	public void DisplayLoadingShield(Action onComplete)
	{
		loadingShield.Display(onComplete, 0f);
	}

	public void HideLoadingShield(Action onComplete)
	{
		loadingShield.Hide(onComplete);
	}

	public void DisplayAlphaShield(float alpha, float duration, Action onComplete)
	{
		alphaShield.Display(onComplete, duration, alpha);
	}

	public void HideAlphaShield(float duration = 0f, Action onComplete = null)
	{
		alphaShield.Hide(onComplete, duration);
	}
}
