/*
 * Shows one of two prompt texts at a time with a short pop-in scale animation; playing either
 * prompt hides the other.
 */
using UnityEngine;


public class CharaTextAnim : MonoBehaviour
{
    public GameObject BuyMeText;
    public GameObject TapToNextText;

    private void Awake()
    {
        TapToNextText.SetActive(false);
        BuyMeText.SetActive(false);

        // Both start at half scale, so the first Play call grows them from there.
        TweenScale.Begin(TapToNextText, 0f, Vector3.one * 0.5f);
        TweenScale.Begin(BuyMeText, 0f, Vector3.one * 0.5f);
    }

    public void PlayBuyMe()
    {
        if (TapToNextText.activeSelf)
        {
            TweenScale.Begin(TapToNextText, 0f, Vector3.one * 0.5f);
            TapToNextText.SetActive(false);
        }

        BuyMeText.SetActive(true);

        // A zero-duration tween snaps the text to half scale, and it then grows to full size over
        // 0.25 s. Without the snap, a repeated call would start from full size and show no pop.
        TweenScale.Begin(BuyMeText, 0f, Vector3.one * 0.5f);
        TweenScale.Begin(BuyMeText, 0.25f, Vector3.one);
    }

    public void PlayTapToNext()
    {
        if (BuyMeText.activeSelf)
        {
            TweenScale.Begin(BuyMeText, 0f, Vector3.one * 0.5f);
            BuyMeText.SetActive(false);
        }

        TapToNextText.SetActive(true);

        TweenScale.Begin(TapToNextText, 0f, Vector3.one * 0.5f);
        TweenScale.Begin(TapToNextText, 0.25f, Vector3.one);
    }

    public void HideTapToNext()
    {
        // Hides without resetting scale, since each Play method resets it before growing.
        TapToNextText.SetActive(false);
    }

    public void HideBuyMe()
    {
        BuyMeText.SetActive(false);
    }
}
