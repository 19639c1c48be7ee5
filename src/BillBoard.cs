using UnityEngine;

public class BillBoard : MonoBehaviour
{
	public Camera	Camera;

	// Use this for initialization

	void Start ()
	{
		Camera	= Camera != null ? Camera : FindObjectOfType<Camera>();
	}
	
	// Update is called once per frame
	void Update()
	{
		transform.LookAt(transform.position + Camera.transform.rotation * Vector3.forward,
		                 Camera.transform.rotation * Vector3.up);
	}
}
