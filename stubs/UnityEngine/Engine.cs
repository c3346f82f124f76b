// Stand-in for the Unity engine: the player loop. Keeps every GameObject, sends the MonoBehaviour messages in Unity's order, drives coroutines, destroys objects at the end of the frame and loads scenes. Driven by EngineHost (Host.cs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	internal static class Engine
	{
		internal sealed class Scene
		{
			internal string m_strName;
			internal int m_nIndex;
			internal Action m_build;
		}

		private sealed class PendingDestroy
		{
			internal Object m_obj;
			internal float m_fTime;
		}

		private static List<GameObject> s_listGameObjects = new List<GameObject>();
		private static List<Coroutine> s_listCoroutines = new List<Coroutine>();
		private static List<PendingDestroy> s_listPendingDestroys = new List<PendingDestroy>();

		// While a scene is built or an object is copied, Awake/OnEnable wait until the whole of it exists.
		private static int s_nDeferDepth;
		private static List<MonoBehaviour> s_listDeferred = new List<MonoBehaviour>();
		private static HashSet<MonoBehaviour> s_setDeferred = new HashSet<MonoBehaviour>(ReferenceEqualityComparer.Instance);

		private static List<Scene> s_listScenes = new List<Scene>();
		private static Scene s_pendingScene;
		private static AsyncOperation s_pendingSceneOperation;
		internal static string s_strLoadedLevelName = "";
		internal static int s_nLoadedLevel = -1;

		internal static bool s_bQuitRequested;
		internal static bool s_bHasQuit;

		internal static float s_fTime;
		internal static float s_fDeltaTime;
		internal static float s_fTimeScale = 1f;
		internal static float s_fRealtime;
		internal static float s_fLevelLoadTime;
		internal static int s_nFrameCount;

		internal static Event s_currentEvent;

		// ---------------------------------------------------------------- objects

		// Object.Equals counts every destroyed object equal to null (and to each other); engine lists go by identity.
		internal static void RemoveReference<T>(List<T> list, T item) where T : class
		{
			int nIndex = list.FindIndex(element => ReferenceEquals(element, item));
			if (nIndex >= 0)
			{
				list.RemoveAt(nIndex);
			}
		}

		internal static void RegisterGameObject(GameObject gameObject)
		{
			s_listGameObjects.Add(gameObject);
		}

		// The live objects in creation order; callers only read it.
		internal static List<GameObject> AllGameObjects()
		{
			return s_listGameObjects;
		}

		internal static void OnComponentAdded(Component component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour == null)
			{
				return;
			}
			if (s_nDeferDepth > 0)
			{
				s_listDeferred.Add(behaviour);
				s_setDeferred.Add(behaviour);
				return;
			}
			Refresh(behaviour);
		}

		internal static void OnEnabledChanged(Behaviour component)
		{
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null && !s_setDeferred.Contains(behaviour))
			{
				Refresh(behaviour);
			}
		}

		// After the active state of a hierarchy changed: Awake, OnEnable or OnDisable as needed; coroutines of objects that became inactive stop.
		internal static void OnActiveChanged(GameObject root)
		{
			if (root == null || root.m_bDestroyed)
			{
				return;
			}
			foreach (GameObject gameObject in Subtree(root))
			{
				bool bActive = gameObject.activeInHierarchy;
				foreach (Component component in gameObject.m_listComponents.ToArray())
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour == null || s_setDeferred.Contains(behaviour))
					{
						continue;
					}
					if (!bActive)
					{
						StopCoroutines(behaviour, null);
					}
					Refresh(behaviour);
				}
			}
		}

		// Brings a behaviour's messages in line with its state: Awake once when its object is active, OnEnable/OnDisable as it becomes enabled and active or not.
		private static void Refresh(MonoBehaviour behaviour)
		{
			if (behaviour.m_bDestroyed || behaviour.m_gameObject == null)
			{
				return;
			}
			bool bActive = behaviour.m_gameObject.activeInHierarchy;
			if (bActive && !behaviour.m_bAwoken)
			{
				behaviour.m_bAwoken = true;
				Messages.Send(behaviour, "Awake");
				if (behaviour.m_bDestroyed)
				{
					return;
				}
				bActive = behaviour.m_gameObject.activeInHierarchy;
			}
			bool bShouldBeEnabled = bActive && behaviour.m_bEnabled && behaviour.m_bAwoken;
			if (bShouldBeEnabled && !behaviour.m_bOnEnableSent)
			{
				behaviour.m_bOnEnableSent = true;
				Messages.Send(behaviour, "OnEnable");
			}
			else if (!bShouldBeEnabled && behaviour.m_bOnEnableSent)
			{
				behaviour.m_bOnEnableSent = false;
				Messages.Send(behaviour, "OnDisable");
			}
		}

		internal static void BeginDefer()
		{
			s_nDeferDepth++;
		}

		internal static void EndDefer()
		{
			s_nDeferDepth--;
			if (s_nDeferDepth > 0)
			{
				return;
			}
			while (s_listDeferred.Count > 0)
			{
				MonoBehaviour[] deferred = s_listDeferred.ToArray();
				s_listDeferred.Clear();
				s_setDeferred.Clear();
				foreach (MonoBehaviour behaviour in deferred)
				{
					Refresh(behaviour);
				}
			}
		}

		private static List<GameObject> Subtree(GameObject root)
		{
			List<GameObject> list = new List<GameObject>();
			AddSubtree(root, list);
			return list;
		}

		private static void AddSubtree(GameObject gameObject, List<GameObject> list)
		{
			list.Add(gameObject);
			foreach (Transform child in gameObject.m_transform.m_listChildren)
			{
				AddSubtree(child.m_gameObject, list);
			}
		}

		// ---------------------------------------------------------------- destroying

		internal static void ScheduleDestroy(Object obj, float fDelay)
		{
			PendingDestroy pending = new PendingDestroy();
			pending.m_obj = obj;
			pending.m_fTime = s_fTime + Math.Max(0f, fDelay);
			s_listPendingDestroys.Add(pending);
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.m_bDestroyed)
			{
				return;
			}
			GameObject gameObject = obj as GameObject;
			if (gameObject != null)
			{
				DestroyGameObject(gameObject);
				return;
			}
			Component component = obj as Component;
			if (component != null)
			{
				if (component is Transform)
				{
					Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
					return;
				}
				DestroyComponent(component);
				RemoveReference(component.m_gameObject.m_listComponents, component);
				return;
			}
			obj.m_bDestroyed = true;
		}

		private static void DestroyGameObject(GameObject root)
		{
			List<GameObject> subtree = Subtree(root);
			foreach (GameObject gameObject in subtree)
			{
				foreach (Component component in gameObject.m_listComponents.ToArray())
				{
					DestroyComponent(component);
				}
			}
			foreach (GameObject gameObject in subtree)
			{
				gameObject.m_bDestroyed = true;
				RemoveReference(s_listGameObjects, gameObject);
			}
			Transform parent = root.m_transform.m_parent;
			if (parent != null)
			{
				RemoveReference(parent.m_listChildren, root.m_transform);
				root.m_transform.m_parent = null;
			}
		}

		private static void DestroyComponent(Component component)
		{
			if (component.m_bDestroyed)
			{
				return;
			}
			MonoBehaviour behaviour = component as MonoBehaviour;
			if (behaviour != null)
			{
				StopCoroutines(behaviour, null);
				if (behaviour.m_bOnEnableSent)
				{
					behaviour.m_bOnEnableSent = false;
					Messages.Send(behaviour, "OnDisable");
				}
				if (behaviour.m_bAwoken)
				{
					Messages.Send(behaviour, "OnDestroy");
				}
			}
			component.m_bDestroyed = true;
		}

		private static void ProcessDestroys()
		{
			if (s_listPendingDestroys.Count == 0)
			{
				return;
			}
			List<PendingDestroy> due = new List<PendingDestroy>();
			for (int i = 0; i < s_listPendingDestroys.Count; i++)
			{
				if (s_listPendingDestroys[i].m_fTime <= s_fTime)
				{
					due.Add(s_listPendingDestroys[i]);
					s_listPendingDestroys.RemoveAt(i);
					i--;
				}
			}
			foreach (PendingDestroy pending in due)
			{
				DestroyNow(pending.m_obj);
			}
		}

		// ---------------------------------------------------------------- coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			if (owner.m_bDestroyed || !owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine coroutine = new Coroutine();
			coroutine.m_owner = owner;
			coroutine.m_routine = routine;
			coroutine.m_strMethodName = methodName;
			s_listCoroutines.Add(coroutine);
			Step(coroutine);
			return coroutine;
		}

		internal static void StopCoroutine(Coroutine coroutine)
		{
			if (coroutine != null && !coroutine.m_bDone)
			{
				coroutine.m_bDone = true;
				s_listCoroutines.Remove(coroutine);
			}
		}

		// Stops the owner's coroutines started under that method name, or all of them for null.
		internal static void StopCoroutines(MonoBehaviour owner, string methodName)
		{
			for (int i = s_listCoroutines.Count - 1; i >= 0; i--)
			{
				Coroutine coroutine = s_listCoroutines[i];
				if (coroutine.m_owner == (object)owner && (methodName == null || coroutine.m_strMethodName == methodName))
				{
					coroutine.m_bDone = true;
					s_listCoroutines.RemoveAt(i);
				}
			}
		}

		// Runs the routine up to its next yield and records what it waits for.
		private static void Step(Coroutine coroutine)
		{
			bool bMoved;
			try
			{
				bMoved = coroutine.m_routine.MoveNext();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				bMoved = false;
			}
			if (coroutine.m_bDone)
			{
				return;
			}
			if (!bMoved)
			{
				Finish(coroutine);
				return;
			}
			object current = coroutine.m_routine.Current;
			coroutine.m_waitFor = null;
			coroutine.m_nYieldFrame = s_nFrameCount;
			coroutine.m_bWaitEndOfFrame = current is WaitForEndOfFrame;
			coroutine.m_bWaitFixedUpdate = current is WaitForFixedUpdate;
			WaitForSeconds waitForSeconds = current as WaitForSeconds;
			if (waitForSeconds != null)
			{
				coroutine.m_fResumeTime = s_fTime + waitForSeconds.m_fSeconds;
			}
			else if (current is IEnumerator)
			{
				// A yielded routine runs as a coroutine of the same owner, and this one waits for its end.
				coroutine.m_waitFor = StartCoroutine(coroutine.m_owner, (IEnumerator)current, null);
			}
			else if (current is Coroutine || current is AsyncOperation || current is WWW)
			{
				coroutine.m_waitFor = current;
			}
		}

		// A routine that ended wakes the coroutines that waited for it, at once.
		private static void Finish(Coroutine coroutine)
		{
			coroutine.m_bDone = true;
			s_listCoroutines.Remove(coroutine);
			foreach (Coroutine waiting in s_listCoroutines.ToArray())
			{
				if (!waiting.m_bDone && waiting.m_waitFor == (object)coroutine)
				{
					waiting.m_waitFor = null;
					Step(waiting);
				}
			}
		}

		private static bool IsReady(Coroutine coroutine)
		{
			if (coroutine.m_bWaitEndOfFrame || coroutine.m_bWaitFixedUpdate)
			{
				return false;
			}
			object waitFor = coroutine.m_waitFor;
			if (waitFor is Coroutine)
			{
				return ((Coroutine)waitFor).m_bDone;
			}
			if (waitFor is AsyncOperation)
			{
				return ((AsyncOperation)waitFor).isDone;
			}
			if (waitFor is WWW)
			{
				return ((WWW)waitFor).isDone;
			}
			if (coroutine.m_routine.Current is WaitForSeconds)
			{
				return s_nFrameCount > coroutine.m_nYieldFrame && s_fTime >= coroutine.m_fResumeTime;
			}
			return s_nFrameCount > coroutine.m_nYieldFrame;
		}

		private enum ECoroutinePhase
		{
			FixedUpdate,
			Update,
			EndOfFrame,
		}

		private static void ResumeCoroutines(ECoroutinePhase ePhase)
		{
			foreach (Coroutine coroutine in s_listCoroutines.ToArray())
			{
				if (coroutine.m_bDone || coroutine.m_owner.m_bDestroyed)
				{
					continue;
				}
				bool bReady;
				switch (ePhase)
				{
					case ECoroutinePhase.FixedUpdate:
						bReady = coroutine.m_bWaitFixedUpdate && s_nFrameCount > coroutine.m_nYieldFrame;
						break;
					case ECoroutinePhase.EndOfFrame:
						bReady = coroutine.m_bWaitEndOfFrame;
						break;
					default:
						bReady = IsReady(coroutine);
						break;
				}
				if (bReady)
				{
					Step(coroutine);
				}
			}
		}

		// ---------------------------------------------------------------- the frame

		// The behaviours that take frame messages now: awake, enabled, on active objects, started.
		private static List<MonoBehaviour> LiveBehaviours(bool bStartedOnly)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject gameObject in s_listGameObjects)
			{
				foreach (Component component in gameObject.m_listComponents)
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour != null && behaviour.m_bOnEnableSent && (!bStartedOnly || behaviour.m_bStarted))
					{
						list.Add(behaviour);
					}
				}
			}
			return list;
		}

		private static void SendToAll(string methodName, params object[] args)
		{
			foreach (MonoBehaviour behaviour in LiveBehaviours(true))
			{
				if (behaviour.m_bOnEnableSent && !behaviour.m_bDestroyed)
				{
					Messages.Send(behaviour, methodName, args);
				}
			}
		}

		// Sends a message to every awake behaviour of an active object, enabled or not (application and level events).
		internal static void SendToAwake(string methodName, params object[] args)
		{
			List<MonoBehaviour> list = new List<MonoBehaviour>();
			foreach (GameObject gameObject in s_listGameObjects)
			{
				if (!gameObject.activeInHierarchy)
				{
					continue;
				}
				foreach (Component component in gameObject.m_listComponents)
				{
					MonoBehaviour behaviour = component as MonoBehaviour;
					if (behaviour != null && behaviour.m_bAwoken)
					{
						list.Add(behaviour);
					}
				}
			}
			foreach (MonoBehaviour behaviour in list)
			{
				if (!behaviour.m_bDestroyed)
				{
					Messages.Send(behaviour, methodName, args);
				}
			}
		}

		// Start, once, before a behaviour's first Update; behaviours that appear during Start get theirs in the same frame.
		private static void CallStarts()
		{
			for (int nPass = 0; nPass < 100; nPass++)
			{
				bool bAny = false;
				foreach (MonoBehaviour behaviour in LiveBehaviours(false))
				{
					if (behaviour.m_bStarted || !behaviour.m_bOnEnableSent || behaviour.m_bDestroyed)
					{
						continue;
					}
					behaviour.m_bStarted = true;
					bAny = true;
					Messages.Send(behaviour, "Start");
				}
				if (!bAny)
				{
					return;
				}
			}
		}

		// The camera's render: OnPreRender and OnPostRender to the behaviours on its object.
		internal static void RenderCamera(Camera camera)
		{
			// Unity also sends OnPreCull before these, along with other render messages such as
			// OnRenderObject and OnRenderImage, whereas this stub sends only these two.
			SendToCameraObject(camera, "OnPreRender");
			SendToCameraObject(camera, "OnPostRender");
		}

		private static void SendToCameraObject(Camera camera, string methodName)
		{
			GameObject gameObject = camera.m_gameObject;
			if (gameObject == null || gameObject.m_bDestroyed)
			{
				return;
			}
			foreach (Component component in gameObject.m_listComponents.ToArray())
			{
				MonoBehaviour behaviour = component as MonoBehaviour;
				if (behaviour != null && behaviour.m_bOnEnableSent && behaviour.m_bStarted && !behaviour.m_bDestroyed)
				{
					Messages.Send(behaviour, methodName);
				}
			}
		}

		private static void RenderCameras()
		{
			List<Camera> cameras = new List<Camera>();
			foreach (GameObject gameObject in s_listGameObjects)
			{
				if (!gameObject.activeInHierarchy)
				{
					continue;
				}
				foreach (Component component in gameObject.m_listComponents)
				{
					Camera camera = component as Camera;
					if (camera != null && camera.m_bEnabled)
					{
						cameras.Add(camera);
					}
				}
			}
			// Unity renders cameras in order of their depth, whereas this stub renders them in the
			// order their objects and components were registered, and draws nothing.
			foreach (Camera camera in cameras)
			{
				if (!camera.m_bDestroyed)
				{
					RenderCamera(camera);
				}
			}
		}

		internal static void RunFrame(float fSeconds)
		{
			if (s_bHasQuit)
			{
				return;
			}
			s_nFrameCount++;
			// Unity caps Time.deltaTime at Time.maximumDeltaTime, whereas this stub does not: a
			// 2-second frame gives a delta of 2 times the time scale.
			s_fDeltaTime = fSeconds * s_fTimeScale;
			s_fTime += s_fDeltaTime;
			s_fRealtime += fSeconds;
			Input.NextFrame();

			// Unity runs FixedUpdate zero or more times per frame at a fixed step, whereas this
			// stub never sends FixedUpdate, and a WaitForFixedUpdate coroutine simply resumes here
			// once, on any frame after the one it yielded in.
			ResumeCoroutines(ECoroutinePhase.FixedUpdate);
			CallStarts();
			SendToAll("Update");
			ResumeCoroutines(ECoroutinePhase.Update);
			SendToAll("LateUpdate");
			RenderCameras();
			// Unity may call OnGUI several times per frame, once per GUI event such as Layout and
			// Repaint, whereas this stub makes a single call with a repaint event.
			s_currentEvent = new Event(EventType.repaint);
			SendToAll("OnGUI");
			s_currentEvent = null;
			ResumeCoroutines(ECoroutinePhase.EndOfFrame);

			// Unity destroys objects after the Update loop but before rendering, whereas this stub
			// does it only after OnGUI and the end-of-frame coroutines, so objects destroyed this
			// frame still get their render and OnGUI messages.
			ProcessDestroys();
			if (s_pendingScene != null)
			{
				Scene scene = s_pendingScene;
				AsyncOperation operation = s_pendingSceneOperation;
				s_pendingScene = null;
				s_pendingSceneOperation = null;
				LoadScene(scene, operation, true);
			}
			if (s_bQuitRequested)
			{
				Quit();
			}
		}

		// ---------------------------------------------------------------- scenes

		internal static void RegisterScene(string name, int index, Action build)
		{
			s_listScenes.RemoveAll(scene => scene.m_strName == name || scene.m_nIndex == index);
			Scene newScene = new Scene();
			newScene.m_strName = name;
			newScene.m_nIndex = index;
			newScene.m_build = build;
			s_listScenes.Add(newScene);
		}

		internal static Scene FindScene(string name)
		{
			return s_listScenes.Find(scene => scene.m_strName == name);
		}

		internal static Scene FindScene(int index)
		{
			return s_listScenes.Find(scene => scene.m_nIndex == index);
		}

		// Asks for the scene to be loaded at the end of the current frame.
		internal static void RequestLoad(Scene scene, AsyncOperation operation)
		{
			if (s_pendingSceneOperation != null)
			{
				s_pendingSceneOperation.m_bDone = true;
			}
			s_pendingScene = scene;
			s_pendingSceneOperation = operation;
		}

		// Destroys the objects not kept by DontDestroyOnLoad, builds the scene, wakes its objects and (but for the first scene) tells everyone.
		internal static void LoadScene(Scene scene, AsyncOperation operation, bool bSendLevelWasLoaded)
		{
			foreach (GameObject gameObject in s_listGameObjects.ToArray())
			{
				if (!gameObject.m_bDestroyed && gameObject.m_transform.m_parent == null && !gameObject.m_bDontDestroyOnLoad)
				{
					DestroyGameObject(gameObject);
				}
			}
			s_strLoadedLevelName = scene.m_strName;
			s_nLoadedLevel = scene.m_nIndex;
			s_fLevelLoadTime = s_fTime;
			BeginDefer();
			try
			{
				scene.m_build();
			}
			finally
			{
				EndDefer();
			}
			if (bSendLevelWasLoaded)
			{
				SendToAwake("OnLevelWasLoaded", scene.m_nIndex);
			}
			if (operation != null)
			{
				operation.m_bDone = true;
			}
		}

		// ---------------------------------------------------------------- application events

		internal static void Quit()
		{
			if (s_bHasQuit)
			{
				return;
			}
			s_bQuitRequested = false;
			SendToAwake("OnApplicationQuit");
			PlayerPrefs.Save();
			s_bHasQuit = true;
		}

		internal static void Reset()
		{
			foreach (GameObject gameObject in s_listGameObjects.ToArray())
			{
				if (!gameObject.m_bDestroyed && gameObject.m_transform.m_parent == null)
				{
					DestroyGameObject(gameObject);
				}
			}
			s_listGameObjects.Clear();
			s_listCoroutines.Clear();
			s_listPendingDestroys.Clear();
			s_nDeferDepth = 0;
			s_listDeferred.Clear();
			s_setDeferred.Clear();
			s_listScenes.Clear();
			s_pendingScene = null;
			s_pendingSceneOperation = null;
			s_strLoadedLevelName = "";
			s_nLoadedLevel = -1;
			s_bQuitRequested = false;
			s_bHasQuit = false;
			s_fTime = 0f;
			s_fDeltaTime = 0f;
			s_fTimeScale = 1f;
			s_fRealtime = 0f;
			s_fLevelLoadTime = 0f;
			s_nFrameCount = 0;
			s_currentEvent = null;
			Input.Reset();
			PlayerPrefs.Reset();
		}
	}
}
