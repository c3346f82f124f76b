using UnityEngine;

/// <summary>
/// Both Unity callbacks are empty, so attaching this component does nothing.
/// </summary>
public class ScriptExample : MonoBehaviour {

	void Start ()
	{

	}
	
	// Update is called once per frame
	void Update () {
	}
}
