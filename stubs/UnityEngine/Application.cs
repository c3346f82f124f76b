// Stand-in for the Unity engine: Application, scene loading (through the scenes that the host registers), quitting, the platform and the network state.
using System.Net.NetworkInformation;

namespace UnityEngine
{
	public class Application
	{
		// Loads the scene of that name at the end of the current frame.
		public static void LoadLevel(string name)
		{
			Engine.Scene scene = Engine.FindScene(name);
			if (scene == null)
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Engine.RequestLoad(scene, null);
		}

		public static void LoadLevel(int index)
		{
			Engine.Scene scene = Engine.FindScene(index);
			if (scene == null)
			{
				Debug.LogError("Level '' (" + index + ") couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Engine.RequestLoad(scene, null);
		}

		// Loads the scene at the end of the current frame; the operation is done from then on.
		public static AsyncOperation LoadLevelAsync(string levelName)
		{
			AsyncOperation operation = new AsyncOperation();
			Engine.Scene scene = Engine.FindScene(levelName);
			if (scene == null)
			{
				Debug.LogError("Level '" + levelName + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				operation.m_bDone = true;
				return operation;
			}
			Engine.RequestLoad(scene, operation);
			return operation;
		}

		// The name of the last scene loaded.
		public static string loadedLevelName
		{
			get { return Engine.s_strLoadedLevelName; }
		}

		// There is no browser: the address is only logged.
		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}

		// Quits at the end of the current frame: OnApplicationQuit is sent and PlayerPrefs are saved.
		public static void Quit()
		{
			Engine.s_bQuitRequested = true;
		}

		public static string dataPath
		{
			get { return EngineHost.DataFolder; }
		}

		// This is a player, never the editor.
		public static bool isEditor
		{
			get { return false; }
		}

		public static RuntimePlatform platform
		{
			get { return EngineHost.Platform; }
		}

		public static NetworkReachability internetReachability
		{
			get { return NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable; }
		}
	}
}
