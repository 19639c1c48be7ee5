/*
 * Keeps the last-awakened instance in a static field so static Show and Hide can toggle its
 * GameObject. Hide also resets the on-screen buttons through InputSourceManager.
 */
using UnityEngine;
using DebugUtil;

public class GamePadManager : MonoBehaviour 
{
	public	static	GamePadManager Instance;

	void Awake()
	{
		Instance = this;
	}

    public static void Show()
    {
        Instance.gameObject.SetActive(true);
    }

    public static void Hide()
    {
        Instance.gameObject.SetActive(false);
        InputSourceManager.Instance.ResetOSDButton();
    }
}
