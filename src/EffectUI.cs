/*
 * Plays win and unlock effects over the UI at the on-screen spot of the previewed character, then
 * runs an optional callback. Each effect maps the preview camera target's world position to screen
 * space, then into the effect camera's world space. It spawns the prefab there as a child of this
 * object.
 */
using UnityEngine;
using System;
using System.Collections;

public class EffectUI : MonoBehaviour
{
    public GameObject WinEffectPrefab;
    public GameObject UnlockEffectPrefab;

    public float WinEffectTime = 2.5f;
    public float UnlockEffectTime = 2.5f;

    public void PlayCharaUnlock(Action callback = null)
    {
        // Starts only when active, because an inactive object cannot run coroutines; in that case
        // the callback is never called.
        if (gameObject.activeSelf) 
        {
            StartCoroutine(IEPlayCharaUnlock(callback));
        }
    }

    private IEnumerator IEPlayCharaUnlock(Action callback = null)
    {
        CharaCamera charaCamera = SingleInstance<CharaCamera>.Instance;
        Camera cam3D = charaCamera.GetComponent<Camera>();
        
        Vector3 worldPos = charaCamera.Target.position;
        // Going world to screen on the 3D preview camera, then screen back to world on the effect
        // camera, places the effect over the character. Setting z to 0 keeps the effect on the UI
        // plane.
        Vector3 screenPos = cam3D.WorldToScreenPoint(worldPos);

        Camera cam2D = CameraManager.Instance.EffectCamera.GetComponent<Camera>();
        Vector3 toPos = cam2D.ScreenToWorldPoint(screenPos);
        toPos.z = 0f;

        GameObject effectObject = Instantiate(UnlockEffectPrefab) as GameObject;
        effectObject.transform.parent = this.transform;
        effectObject.transform.position = toPos;
        effectObject.transform.localScale = Vector3.one;

        // The instance is destroyed after a fixed 2.5 s, while the callback waits
        // UnlockEffectTime; both are 2.5 s by default.
        Destroy(effectObject, 2.5f);

        yield return new WaitForSeconds(UnlockEffectTime);

        if (callback != null)
        {
            callback();
        }
    }

    public void PlayWin(Action callback = null)
    {
        if (gameObject.activeSelf) 
        {
            StartCoroutine(IEPlayWin(callback));
        }
    }

    private IEnumerator IEPlayWin(Action callback = null)
    {
        CharaCamera charaCamera = SingleInstance<CharaCamera>.Instance;
        Camera cam3D = charaCamera.GetComponent<Camera>();
        
        Vector3 worldPos = charaCamera.Target.position;
        Vector3 screenPos = cam3D.WorldToScreenPoint(worldPos);

        Camera cam2D = CameraManager.Instance.EffectCamera.GetComponent<Camera>();
        Vector3 toPos = cam2D.ScreenToWorldPoint(screenPos);
        toPos.z = 0f;

        GameObject effectObject = Instantiate(WinEffectPrefab) as GameObject;
        effectObject.transform.parent = this.transform;
        effectObject.transform.position = toPos;
        effectObject.transform.localScale = Vector3.one;

        Destroy(effectObject, 2.5f);

        // The callback follows after WinEffectTime, independent of the fixed 2.5 s lifetime set
        // above.
        yield return new WaitForSeconds(WinEffectTime);

        if (callback != null)
        {
            callback();
        }
    }

    public void PlayReceivedCoin(Action callback = null)
    {
        
    }
}
