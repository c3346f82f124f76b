using UnityEngine;

public class UpdateFPS : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	}
	
	/// <summary>
	/// Unity finds and calls a private Update every frame.
	/// </summary>
	private void Update(){
	}

}
