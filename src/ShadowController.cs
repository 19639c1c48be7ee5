/*
 * Each LateUpdate snaps to the parent's origin and pins world Y to yValue. The sprite is hidden
 * beyond |x| 5.9, or when the parent is below zero height.
 */
using UnityEngine;

public class ShadowController : MonoBehaviour {
	SpriteRenderer _sprite;
	public float yValue = 0.01f;

	void Start()
	{
		_sprite = GetComponent<SpriteRenderer> ();
	}

	void Update()
	{
	}

	void LateUpdate()
	{
		transform.localPosition = new Vector3 (0, 0, 0);
		transform.position = transform.position.SetY (yValue);
		if (Mathf.Abs(transform.position.x) > 5.9f
				|| (transform.parent.position.y < 0)
			) {
			_sprite.enabled = false;
		} else {
			_sprite.enabled = true;
		}
	}
}
