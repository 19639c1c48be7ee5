using UnityEngine;

// The camera for special moves; SkillController picks it up through instance.
public class SpecialCamera : MonoBehaviour
{
	public static SpecialCamera instance;

	void Awake()
	{
		instance = this;
	}
}
