// Not a Unity type: the stand-in's entry for the host program (Player, tests). It runs the frame loop
// (Start, FixedUpdate, Update, coroutines, LateUpdate, OnGUI, Invoke, end of frame, Destroy, LoadLevel)
// and feeds input. Messages are found by name at any accessibility; only the most-derived declaration is called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal sealed class InvokeEntry
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Time;
			public float Rate;
		}

		internal static readonly List<GameObject> sGameObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> sBehaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> sCoroutines = new List<Coroutine>();
		internal static readonly List<InvokeEntry> sInvokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> sDestroyQueue = new List<KeyValuePair<Object, float>>();
		static readonly List<KeyValuePair<string, bool>> sPendingLevels = new List<KeyValuePair<string, bool>>();
		static readonly Dictionary<(Type, string), MethodInfo[]> sMessageCache = new Dictionary<(Type, string), MethodInfo[]>();
		static double sFixedTime;

		/// <summary>Called when a LoadLevel takes effect, with the level's name, so the host creates that scene's objects.</summary>
		public static Action<string> SceneLoader;

		/// <summary>The work directory: the nearest folder upwards from the current one that holds Resources/ (Resources.Load reads there).</summary>
		public static string RootFolder = FindRoot();

		/// <summary>Where Application.dataPath and persistentDataPath point (git-ignored).</summary>
		public static string DataFolder = Path.Combine(RootFolder, "obj", "PlayerData");

		static string FindRoot()
		{
			for (DirectoryInfo d = new DirectoryInfo(Directory.GetCurrentDirectory()); d != null; d = d.Parent)
				if (Directory.Exists(Path.Combine(d.FullName, "Resources"))) return d.FullName;
			return Directory.GetCurrentDirectory();
		}

		/// <summary>Seconds of game time per frame (fixed, so runs are deterministic).</summary>
		public static float FrameStep = 1f / 30f;

		/// <summary>The GUI-space point (origin top left) of this frame's mouse press, null when there is none; GUI.Button reads it.</summary>
		public static Vector2? GuiClick { get { return Input.sMouseDown[0] ? new Vector2(Input.sMousePosition.x, Screen.height - Input.sMousePosition.y) : null; } }

		/// <summary>Assets by Resources path ("prefab/GUIQuadMgr") that Resources.Load hands out before any file or placeholder.</summary>
		public static readonly Dictionary<string, Object> Assets = new Dictionary<string, Object>();

		/// <summary>A prefab-like object outside the scene: not found, not updated, its scripts not woken; Instantiate copies it into the scene.</summary>
		public static GameObject NewPrefab(string name)
		{
			var go = new GameObject(name);
			go.mIsAsset = true;
			sGameObjects.Remove(go);
			return go;
		}

		#region Frame
		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			Time.Advance(FrameStep);
			Input.BeginFrame();
			MonoBehaviour[] behaviours = sBehaviours.ToArray();

			foreach (MonoBehaviour mb in behaviours)
				if (!mb.mStarted && mb.mAwoken && !mb.mDestroyed && mb.enabled && mb.mGameObject.activeInHierarchy)
				{
					mb.mStarted = true;
					Send(mb, "Start");
				}

			while (sFixedTime + Time.fixedDeltaTime <= Time.time)
			{
				sFixedTime += Time.fixedDeltaTime;
				Call(behaviours, "FixedUpdate");
			}
			Call(behaviours, "Update");
			ResumeCoroutines(false);
			Call(behaviours, "LateUpdate");
			Call(behaviours, "OnGUI");
			RunInvokes();
			ResumeCoroutines(true);
			EndOfFrame();
		}

		static void Call(MonoBehaviour[] behaviours, string message)
		{
			foreach (MonoBehaviour mb in behaviours)
				if (mb.mStarted && !mb.mDestroyed && mb.enabled && mb.mGameObject.activeInHierarchy)
					Send(mb, message);
		}

		static void EndOfFrame()
		{
			for (int i = 0; i < sDestroyQueue.Count; i++)
				if (sDestroyQueue[i].Value <= Time.time)
				{
					Object obj = sDestroyQueue[i].Key;
					sDestroyQueue.RemoveAt(i--);
					DestroyNow(obj);
				}

			while (sPendingLevels.Count > 0)
			{
				KeyValuePair<string, bool> level = sPendingLevels[0];
				sPendingLevels.RemoveAt(0);
				if (!level.Value)
				{
					foreach (GameObject go in sGameObjects.ToArray())
						if (!go.mDestroyed && go.transform.mParent == null && !go.mDontDestroyOnLoad)
							DestroyNow(go);
					Application.sLoadedLevelName = level.Key;
				}
				SceneLoader?.Invoke(level.Key);
				int index = Application.LevelIndex(level.Key);
				foreach (MonoBehaviour mb in sBehaviours.ToArray())
					if (mb.mAwoken && !mb.mDestroyed && mb.mGameObject.activeInHierarchy)
						Send(mb, "OnLevelWasLoaded", index);
			}
		}

		internal static void QueueLevel(string name, bool additive) { sPendingLevels.Add(new KeyValuePair<string, bool>(name, additive)); }
		#endregion

		#region Input
		/// <summary>A mouse press at a screen point (origin bottom left, like Input.mousePosition) for one frame, released the next.</summary>
		public static void Click(float x, float y) { Input.Queue(new Vector3(x, y, 0f), KeyCode.Mouse0); }

		/// <summary>Text typed for one frame (Input.inputString): the focused text field takes it.</summary>
		public static void Type(string text) { Input.QueueText(text); }

		/// <summary>A key press for one frame, released the next; NAME is a KeyCode name ("Return", "F1") or Unity's key name ("return", "1").</summary>
		public static void Key(string name)
		{
			try { Input.Queue(null, Input.ParseKey(name)); }
			catch (ArgumentException e) { Debug.LogError(e.Message); }
		}
		#endregion

		#region Reset
		/// <summary>For tests: destroys every object, clears the runtime's static state; loadedLevelName is "Title" again.</summary>
		public static void Reset()
		{
			foreach (GameObject go in sGameObjects.ToArray())
				if (!go.mDestroyed && go.transform.mParent == null) DestroyNow(go);
			sGameObjects.Clear();
			sBehaviours.Clear();
			sCoroutines.Clear();
			sInvokes.Clear();
			sDestroyQueue.Clear();
			sPendingLevels.Clear();
			sFixedTime = 0;
			Time.Reset();
			Input.Reset();
			PlayerPrefs.DeleteAll();
			Application.Reset();
			Resources.Reset();
			Random.seed = 0;
		}
		#endregion

		#region Messages
		// The most-derived type declaring a method of this name (any accessibility) gives the candidates.
		internal static MethodInfo FindMessage(Type type, string name, object value)
		{
			if (!sMessageCache.TryGetValue((type, name), out MethodInfo[] methods))
			{
				methods = Array.Empty<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					MethodInfo[] found = Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly),
						m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition);
					if (found.Length > 0) { methods = found; break; }
				}
				sMessageCache[(type, name)] = methods;
			}
			if (methods.Length <= 1) return methods.Length == 1 ? methods[0] : null;
			foreach (MethodInfo m in methods)
			{
				ParameterInfo[] ps = m.GetParameters();
				if (value != null ? ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value) : ps.Length == 0) return m;
			}
			return methods[0];
		}

		// Calls the message on the behaviour; an IEnumerator result runs as a coroutine; exceptions are logged, not thrown.
		internal static bool Send(MonoBehaviour mb, string name, object value = null)
		{
			MethodInfo m = FindMessage(mb.GetType(), name, value);
			if (m == null) return false;
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				args = new[] { value != null && pt.IsInstanceOfType(value) ? value : ConvertArg(value, pt) };
			}
			try
			{
				object result = m.Invoke(mb, args);
				if (result is IEnumerator e) StartCoroutine(mb, e, null);
			}
			catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, mb); }
			catch (ArgumentException ex) { Debug.LogException(ex, mb); }
			return true;
		}

		static object ConvertArg(object value, Type pt)
		{
			if (value != null)
				try { return Convert.ChangeType(value, pt); } catch (Exception) { }
			return pt.IsValueType ? Activator.CreateInstance(pt) : null;
		}

		internal static void Awake(MonoBehaviour mb)
		{
			mb.mAwoken = true;
			Send(mb, "Awake");
			if (mb.enabled && !mb.mDestroyed && mb.mGameObject.activeInHierarchy) Send(mb, "OnEnable");
		}

		// The object (and the children that are active themselves) became active or inactive in the hierarchy.
		internal static void ActivationChanged(GameObject go, bool active)
		{
			foreach (Component c in go.mComponents.ToArray())
				if (c is MonoBehaviour mb && !mb.mDestroyed)
				{
					if (active)
					{
						if (!mb.mAwoken) Awake(mb);
						else if (mb.enabled) Send(mb, "OnEnable");
					}
					else
					{
						if (mb.mAwoken && mb.enabled) Send(mb, "OnDisable");
						StopCoroutines(mb, co => true);
					}
				}
			foreach (Transform child in go.transform.mChildren.ToArray())
				if (child.mGameObject.activeSelf) ActivationChanged(child.mGameObject, active);
		}
		#endregion

		#region Coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (!owner.mGameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { mOwner = owner, mRoutine = routine, mName = name };
			sCoroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> match)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
				if (c.mOwner == (object)owner && match(c))
				{
					sCoroutines.Remove(c);
					c.mOwner = null;
				}
		}

		static void Step(Coroutine c)
		{
			if (c.mOwner == null || c.mOwner.mDestroyed || !c.mOwner.mGameObject.activeInHierarchy)
			{
				sCoroutines.Remove(c);
				return;
			}
			bool more;
			try { more = c.mRoutine.MoveNext(); }
			catch (Exception ex) { Debug.LogException(ex, c.mOwner); more = false; }
			if (c.mOwner == null) return;
			if (!more)
			{
				c.mDone = true;
				sCoroutines.Remove(c);
				foreach (Coroutine w in c.mWaiters.ToArray())
					if (w.mWait == Coroutine.Wait.Nested && w.mNested == c && sCoroutines.Contains(w)) Step(w);
				return;
			}
			object current = c.mRoutine.Current;
			c.mWaitFrame = Time.frameCount;
			c.mWait = Coroutine.Wait.Frame;
			if (current is IEnumerator nestedRoutine && !(current is Coroutine))
				current = StartCoroutine(c.mOwner, nestedRoutine, null);
			if (current is WaitForSeconds ws)
			{
				c.mWait = Coroutine.Wait.Seconds;
				c.mResumeTime = Time.time + ws.mSeconds;
			}
			else if (current is WaitForEndOfFrame)
				c.mWait = Coroutine.Wait.EndOfFrame;
			else if (current is Coroutine nested && !nested.mDone)
			{
				c.mWait = Coroutine.Wait.Nested;
				c.mNested = nested;
				nested.mWaiters.Add(c);
			}
			else if (current != null && current.GetType().GetProperty("isDone") is PropertyInfo isDone && isDone.PropertyType == typeof(bool))
			{
				// WWW, AsyncOperation and the like: resume once isDone turns true.
				c.mWait = Coroutine.Wait.Until;
				c.mUntil = () => (bool)isDone.GetValue(current);
			}
		}

		static void ResumeCoroutines(bool endOfFrame)
		{
			foreach (Coroutine c in sCoroutines.ToArray())
			{
				if (!sCoroutines.Contains(c)) continue;
				bool due = endOfFrame
					? c.mWait == Coroutine.Wait.EndOfFrame
					: (c.mWait == Coroutine.Wait.Frame && c.mWaitFrame < Time.frameCount)
					  || (c.mWait == Coroutine.Wait.Seconds && c.mWaitFrame < Time.frameCount && Time.time >= c.mResumeTime)
					  || (c.mWait == Coroutine.Wait.Nested && c.mNested.mOwner == null && !c.mNested.mDone)
					  || (c.mWait == Coroutine.Wait.Until && c.mWaitFrame < Time.frameCount && c.mUntil());
				if (due) Step(c);
			}
		}
		#endregion

		#region Invoke
		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float rate)
		{
			sInvokes.Add(new InvokeEntry { Owner = owner, Method = method, Time = Time.time + time, Rate = rate });
		}

		static void RunInvokes()
		{
			foreach (InvokeEntry i in sInvokes.ToArray())
			{
				if (!sInvokes.Contains(i) || i.Time > Time.time) continue;
				if (i.Owner.mDestroyed) { sInvokes.Remove(i); continue; }
				if (i.Rate > 0f) i.Time += i.Rate; else sInvokes.Remove(i);
				Send(i.Owner, i.Method);
			}
		}
		#endregion

		#region Destroy
		internal static void QueueDestroy(Object obj, float delay)
		{
			sDestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj.mDestroyed) return;
			if (obj is GameObject go) DestroyGameObject(go, go.activeInHierarchy);
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
			else if (obj is Component c) DestroyComponent(c, c.mGameObject.activeInHierarchy);
			else obj.mDestroyed = true;
		}

		static void DestroyGameObject(GameObject go, bool active)
		{
			if (go.mDestroyed || go.mDestroying) return;
			go.mDestroying = true;
			foreach (Component c in go.mComponents.ToArray())
				if (!(c is Transform)) DestroyComponent(c, active);
			foreach (Transform child in go.transform.mChildren.ToArray())
				DestroyGameObject(child.mGameObject, active && child.mGameObject.activeSelf);
			Transform t = go.transform;
			if (t.mParent != null) t.mParent.mChildren.Remove(t);
			t.mDestroyed = true;
			go.mDestroyed = true;
			sGameObjects.Remove(go);
		}

		static void DestroyComponent(Component c, bool active)
		{
			if (c.mDestroyed) return;
			if (c is MonoBehaviour mb)
			{
				if (mb.mAwoken)
				{
					if (active && mb.enabled) Send(mb, "OnDisable");
					Send(mb, "OnDestroy");
				}
				StopCoroutines(mb, co => true);
				sInvokes.RemoveAll(i => i.Owner == (object)mb);
				sBehaviours.Remove(mb);
			}
			c.mDestroyed = true;
			c.mGameObject.mComponents.Remove(c);
		}
		#endregion
	}
}
