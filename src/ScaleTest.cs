using UnityEngine;

/// <summary>
/// Both Unity hooks are empty, so attaching this changes nothing per frame.
/// </summary>
public class ScaleTest : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}

	
	// Update is called once per frame
	void Update () {
		
	}
}
