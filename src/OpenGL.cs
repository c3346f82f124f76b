/*
 * Unity component holding a Material reference; its post-render hook does nothing.
 */
using UnityEngine;

public class OpenGL : MonoBehaviour {
	
	public Material mat;
	
	void OnPostRender(){
	}
}
