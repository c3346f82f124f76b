/*
 * Sets up an orthographic GUI camera centred on the stage with one world unit per stage pixel, and
 * after each render hands control to the OnGUIRender method of the Game object.
 */
using UnityEngine;

public class GUICam : MonoBehaviour
 {
	// ------------------------------------------------------------------------------------------------------------------------- Editor
	public Material alphaShiftMaterial = null;
	
	// ------------------------------------------------------------------------------------------------------------------------- Public
	public void Start()
	{
		// Disable rendering GUI
		camera.cullingMask &= ~(1 << 9);
		
		// put camera in right position
		if ((Application.platform == RuntimePlatform.WindowsEditor) || (Application.platform == RuntimePlatform.WindowsPlayer) || (Application.platform == RuntimePlatform.WindowsWebPlayer))
		{
			this.transform.position = new Vector3(Stage.ScreenWidth / 2 + .5f, Stage.ScreenHeight / 2 - .5f, -1);
		}
		else
		{
			this.transform.position = new Vector3(Stage.ScreenWidth / 2, Stage.ScreenHeight / 2, -1);
		}
		// Orthographic size is half the visible height, so a 768-high stage shows world y from 0
		// to 768 with the camera at 384.
		camera.orthographicSize = Stage.ScreenHeight / 2;
	}
	
	public void OnPostRender()
	{
		GameObject goGame = GameObject.Find("Game");
		Game game = goGame.GetComponent<Game>();
		game.OnGUIRender();
	}
}
