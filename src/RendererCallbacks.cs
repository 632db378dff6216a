using UnityEngine;

/// <summary>
/// Empty behaviour with no callbacks wired yet.
/// </summary>
public class RendererCallbacks : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
