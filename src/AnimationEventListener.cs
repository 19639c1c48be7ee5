/*
 * Forwards an animation event's string to the method named by function on target, through
 * SendMessage. The call is silently dropped when no receiver exists.
 */
using UnityEngine;

public class AnimationEventListener : MonoBehaviour
{

	[SerializeField]
	private GameObject target;

	[SerializeField]
	private string function;

	public void OnEvent(string param)
	{
		target.SendMessage(function, param, SendMessageOptions.DontRequireReceiver); 
	}
}
