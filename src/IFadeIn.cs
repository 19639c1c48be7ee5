// A lobby view that fades in; callers yield on the coroutine it returns.
using UnityEngine;

public interface IFadeIn
{
	Coroutine FadeIn();
}
