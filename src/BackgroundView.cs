/*
 * Shows the background texture for the selected character. The first Set assigns the texture
 * directly. Later Sets with a different background id cut the view to transparent, swap the
 * texture and fade it back in over 0.25 s. Hide and FadeIn let callers control visibility, and
 * callers can yield on the coroutine FadeIn returns.
 */
using System.Collections;
using UnityEngine;

public class BackgroundView : MonoBehaviour, IFadeIn
{
    public UITweener.Method Method;
    public UITexture Background;

    BackgroundData _data;

    public float AnimateTime = 0.3f;

    public void Hide()
    {
        TweenAlpha.Begin(gameObject, 0, 0);
    }

    private IEnumerator IEFadeIn()
    {
        var tweenAlpha = TweenAlpha.Begin(gameObject, AnimateTime, 1);
        tweenAlpha.method = Method;

        yield return new WaitForSeconds(AnimateTime);
    }

    public Coroutine FadeIn()
    {
        return StartCoroutine(IEFadeIn());
    }

    public void Set(CharaData data)
    {
        int backgroundId = data.BackGroundId;

        if (_data == null)
        {
            _data = BackgroundDataManager.Instance.Find(backgroundId);
            Background.mainTexture = _data.Texture;
        }
        if (backgroundId != _data.Id)
        {
            _data = BackgroundDataManager.Instance.Find(backgroundId);
            // Stops an earlier change that is still running, so only the latest background fades
            // in.
            StopCoroutine("IEChange");
            StartCoroutine("IEChange");
        }
    }

    private IEnumerator IEChange()
    {
        var tweenAlpha = TweenAlpha.Begin(gameObject, 0, 0);
        tweenAlpha.method = Method;

        Background.mainTexture = _data.Texture;

        tweenAlpha = TweenAlpha.Begin(gameObject, 0.25f, 1f);

        yield return new WaitForEndOfFrame();
    }
}
