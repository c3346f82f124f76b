/*
 * Debug GUI with two buttons. One loads the scene named by the static g_loadName, and the other
 * runs a coroutine that forces garbage collection at the end of seven consecutive frames.
 */
using UnityEngine;
using System.Collections;

public class TestLoad : MonoBehaviour 
{
	/// <summary>
	/// Nothing here assigns it; while it is null or empty, the load button does nothing.
	/// </summary>
	public static string g_loadName;

	// Update is called once per frame
	void Update () 
	{
	}

	void OnGUI()
	{
		if( GUILayout.Button("Load Next Level") )
		{
				if( g_loadName != null && g_loadName != string.Empty )
				{
					Application.LoadLevel( g_loadName );
				}
		}

		GUILayout.Space(20);

		if( GUILayout.Button("Clean") )
		{
			StartCoroutine( Clean() );
		}
	}

	/// <summary>
	/// Each collection waits for the end of a frame, spreading the seven passes over seven frames.
	/// </summary>
	IEnumerator Clean()
	{
		yield return new WaitForEndOfFrame();
		System.GC.Collect();
		yield return new WaitForEndOfFrame();
		System.GC.Collect();
		yield return new WaitForEndOfFrame();
		System.GC.Collect();
		yield return new WaitForEndOfFrame();
		System.GC.Collect();

		yield return new WaitForEndOfFrame();
		System.GC.Collect();
		yield return new WaitForEndOfFrame();
		System.GC.Collect();
		yield return new WaitForEndOfFrame();
		System.GC.Collect();
	}
}
