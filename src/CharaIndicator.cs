/*
 * Forwards press-down, drag and scroll events on this UI object to the scene's CharaSelector as
 * OnMove, finding the selector on first use.
 */
using UnityEngine;
using Beltelio;

public class CharaIndicator : MonoBehaviour
{
    public CharaSelector CharaSelector;

    void FindCharaSelector(){
    	CharaSelector = SingleInstance<CharaSelector>.Instance;
    }

	void OnPress (bool pressed)
	{
        if(CharaSelector == null)
        {
            FindCharaSelector();
        }
        // Releases are not forwarded; only the start of a press counts as movement.
        if (pressed == true)
        {
            CharaSelector.OnMove();
        }
	}

	void OnDrag (Vector2 delta)
	{
        if (CharaSelector == null)
        {
            FindCharaSelector();
        }
        CharaSelector.OnMove();
	}

    void OnScroll(float delta)
    {
        if (CharaSelector == null)
        {
            FindCharaSelector();
        }
        CharaSelector.OnMove();
    }
}
