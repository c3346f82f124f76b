using UnityEngine;

public class TestCamScript : MonoBehaviour {

	Mesh mesh;
	public Material material;
	
	// Use this for initialization
	void Start () {
	}

	/// <summary>
	/// Unity calls this only when the script is on a camera, after it renders.
	/// </summary>
	void OnPostRender(){
	}
}
