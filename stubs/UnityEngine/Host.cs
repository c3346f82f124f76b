// Stand-in for the Unity engine: EngineHost, the part that a start program (and a test) drives. Not Unity's API.
//
// How to use it:
//   EngineHost.DataFolder = folder;             // the install's folder: PlayerPrefs.txt is kept there and SystemInfo's device id comes from it (default: AppContext.BaseDirectory)
//   EngineHost.RegisterScene("Logo", 0, () => { /* create the scene's GameObjects and components, set their fields */ });
//   EngineHost.Start();                         // loads scene 0 (or Start("Name")); its objects get Awake/OnEnable
//   while (!EngineHost.HasQuit) { /* feed input */ EngineHost.RunFrame(); }
//
// A frame (RunFrame) advances Time by FrameSeconds (times Time.timeScale for scaled time) and runs, in Unity's order:
// queued input is applied; coroutines waiting for WaitForFixedUpdate resume; Start for behaviours not started yet;
// Update; coroutines (yield null, WaitForSeconds, WWW, AsyncOperation); LateUpdate; OnPreRender/OnPostRender on the
// objects of enabled cameras; OnGUI (Event.current is a repaint event); coroutines waiting for WaitForEndOfFrame;
// objects destroyed during the frame go; a scene asked for by Application.LoadLevel(Async) is loaded (all objects not
// kept by DontDestroyOnLoad are destroyed, the scene's builder runs, the new objects get Awake/OnEnable, then everyone
// OnLevelWasLoaded); Application.Quit takes effect.
//
// Input: Press/Move/Release drive one pointer, both the left mouse button and touch 0, at x, y in screen pixels with the
// origin at the bottom left, as Unity's. Events wait for the next frame; each frame applies at most one pointer event and
// one change per key, so a press and its release fall on two frames and GetKeyDown is true for exactly one frame.
using System;

namespace UnityEngine
{
	public static class EngineHost
	{
		private static string s_strDataFolder = AppContext.BaseDirectory;
		private static float s_fFrameSeconds = 1f / 30f;
		private static RuntimePlatform s_ePlatform = RuntimePlatform.Android;

		// The install's folder: it holds the PlayerPrefs file, and two folders are two devices (SystemInfo.deviceUniqueIdentifier). Resources/ is read beside the program whatever the folder.
		public static string DataFolder
		{
			get { return s_strDataFolder; }
			set
			{
				s_strDataFolder = value;
				PlayerPrefs.Reset();
			}
		}

		// Unscaled seconds that one frame takes.
		public static float FrameSeconds
		{
			get { return s_fFrameSeconds; }
			set { s_fFrameSeconds = value; }
		}

		// What Application.platform reports; a phone by default.
		public static RuntimePlatform Platform
		{
			get { return s_ePlatform; }
			set { s_ePlatform = value; }
		}

		// Registers the builder of a scene that Application.LoadLevel can load by name or index.
		public static void RegisterScene(string name, int index, Action build)
		{
			Engine.RegisterScene(name, index, build);
		}

		// Loads the first scene now: the one named, or the scene of index 0.
		public static void Start(string firstScene = null)
		{
			// A failed System.Diagnostics assertion of the scripts is logged and play goes on, as in the engine.
			System.Diagnostics.Trace.Listeners.Clear();
			System.Diagnostics.Trace.Listeners.Add(new AssertLogListener());

			Engine.Scene scene = firstScene == null ? Engine.FindScene(0) : Engine.FindScene(firstScene);
			if (scene == null)
			{
				throw new ArgumentException("No scene registered as " + (firstScene ?? "index 0"));
			}
			Engine.LoadScene(scene, null, false);
		}

		public static void RunFrame()
		{
			Engine.RunFrame(s_fFrameSeconds);
		}

		public static void Press(float x, float y)
		{
			Input.EnqueuePointer(Input.EInputEvent.Press, x, y);
		}

		public static void Move(float x, float y)
		{
			Input.EnqueuePointer(Input.EInputEvent.Move, x, y);
		}

		public static void Release(float x, float y)
		{
			Input.EnqueuePointer(Input.EInputEvent.Release, x, y);
		}

		public static void KeyDown(KeyCode key)
		{
			Input.EnqueueKey(key, true);
		}

		public static void KeyUp(KeyCode key)
		{
			Input.EnqueueKey(key, false);
		}

		// Types text: Input.inputString holds it on the next frame.
		public static void Type(string text)
		{
			Input.EnqueueText(text);
		}

		// Turns the mouse wheel: Input.GetAxis("Mouse ScrollWheel") reads the delta on the next frame.
		public static void ScrollWheel(float delta)
		{
			Input.EnqueueScroll(delta);
		}

		public static void SetScreenSize(int width, int height)
		{
			Screen.s_nWidth = width;
			Screen.s_nHeight = height;
		}

		// Sends OnApplicationPause(paused) now.
		public static void Pause(bool paused)
		{
			Engine.SendToAwake("OnApplicationPause", paused);
		}

		// Sends OnApplicationFocus(focused) now.
		public static void Focus(bool focused)
		{
			Engine.SendToAwake("OnApplicationFocus", focused);
		}

		// Quits now: OnApplicationQuit is sent and PlayerPrefs are saved. Frames no longer run.
		public static void Quit()
		{
			Engine.Quit();
		}

		// Whether the application has quit (through Quit or Application.Quit).
		public static bool HasQuit
		{
			get { return Engine.s_bHasQuit; }
		}

		private class AssertLogListener : System.Diagnostics.TraceListener
		{
			public override void Write(string message)
			{
			}

			public override void WriteLine(string message)
			{
			}

			public override void Fail(string message, string detailMessage)
			{
				Debug.LogError("Assertion failed: " + message);
			}
		}

		// For tests: destroys every object (OnDisable/OnDestroy are sent), forgets the scenes, coroutines, queued input and the PlayerPrefs read (not the file), and sets the clock, time scale and screen back. DataFolder, FrameSeconds and Platform stay as set.
		public static void Reset()
		{
			Engine.Reset();
			SetScreenSize(800, 480);
		}
	}
}
