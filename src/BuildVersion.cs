/*
 * Sets the attached NGUI UILabel to "#" followed by the version constant on Awake.
 */
using UnityEngine;

public class BuildVersion : MonoBehaviour {
	
	const int version = 170;
	
	void Awake() {
		this.GetComponent<UILabel>().text = "#" + version;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
