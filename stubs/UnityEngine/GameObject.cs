// Stand-in for UnityEngine.GameObject: components, activation, tags/layers, lookup by name, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// A game object here is a list of components with its Transform always first, and it registers
	/// itself in Host.sGameObjects so that Find and FindObjectsOfType can reach it. Activity is
	/// worked out by walking the parent chain. Messages reach behaviours through Host.Send. Cloning
	/// runs in two passes: CloneHierarchy builds the objects and fills the map, and FinishClone
	/// then copies fields through that map and wakes the behaviours.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> mComponents = new List<Component>();
		readonly Transform mTransform;
		bool mActiveSelf = true;
		internal bool mDontDestroyOnLoad;
		internal bool mIsAsset;
		string mTag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			Host.sGameObjects.Add(this);
		}
		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform { get { return mTransform; } }
		public GameObject gameObject { get { return this; } }
		/// <summary>
		/// Any int is kept here, whereas Unity accepts only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted here, whereas Unity throws for a tag that is not defined in its
		/// tag manager.
		/// </summary>
		public string tag { get { return mTag; } set { mTag = value; } }
		public bool CompareTag(string tag) { return mTag == tag; }

		#region Activation
		public bool activeSelf { get { return mActiveSelf; } }
		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = mTransform; t != null; t = t.mParent)
					if (!t.mGameObject.mActiveSelf || t.mGameObject.mIsAsset) return false;
				return true;
			}
		}
		public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

		public void SetActive(bool value)
		{
			if (mActiveSelf == value) return;
			bool was = activeInHierarchy;
			mActiveSelf = value;
			if (was != activeInHierarchy) Host.ActivationChanged(this, !was);
		}
		#endregion

		#region Components
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(Transform)) return mTransform;
			foreach (RequireComponent a in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				if (a.m_Type0 != null && GetComponent(a.m_Type0) == null) AddComponent(a.m_Type0);
			var c = (Component)Activator.CreateInstance(componentType, true);
			c.mGameObject = this;
			mComponents.Add(c);
			if (c is MonoBehaviour) Serialized(c);
			if (c is MonoBehaviour mb && !mIsAsset)
			{
				Host.sBehaviours.Add(mb);
				if (activeInHierarchy) Host.Awake(mb);
			}
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		// Like Unity's serializer, a script's serialized fields (public or [SerializeField]) are never null:
		// strings are empty, arrays and lists empty, [Serializable] classes constructed.
		static void Serialized(object script)
		{
			for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
				{
					if ((!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || f.IsInitOnly || f.GetValue(script) != null) continue;
					Type ft = f.FieldType;
					if (ft == typeof(string)) f.SetValue(script, "");
					else if (ft.IsArray && ft.GetArrayRank() == 1) f.SetValue(script, Array.CreateInstance(ft.GetElementType(), 0));
					else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) f.SetValue(script, Activator.CreateInstance(ft));
					else if (ft.IsClass && ft.IsSerializable && !typeof(Object).IsAssignableFrom(ft) && !typeof(Delegate).IsAssignableFrom(ft) && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(script, Activator.CreateInstance(ft));
				}
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent(string type)
		{
			foreach (Component c in mComponents)
				if (c.GetType().Name == type || c.GetType().FullName == type) return c;
			return null;
		}
		public Component[] GetComponents(Type type) { return Collect(type, false, false).ToArray(); }
		public T[] GetComponents<T>() { return ToArray<T>(Collect(typeof(T), false, false)); }

		public Component GetComponentInChildren(Type type)
		{
			List<Component> all = Collect(type, true, false);
			return all.Count > 0 ? all[0] : null;
		}
		public T GetComponentInChildren<T>() { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return ToArrayOf(type, Collect(type, true, includeInactive)); }
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return ToArray<T>(Collect(typeof(T), true, includeInactive)); }

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = mTransform; t != null; t = t.mParent)
				if (t.mGameObject.activeInHierarchy)
				{
					Component c = t.mGameObject.GetComponent(type);
					if (c != null) return c;
				}
			return null;
		}
		public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }

		// Own components, then the children's depth first; inactive objects only when asked.
		List<Component> Collect(Type type, bool children, bool includeInactive)
		{
			var list = new List<Component>();
			Collect(type, children, includeInactive, list);
			return list;
		}
		void Collect(Type type, bool children, bool includeInactive, List<Component> list)
		{
			if (children && !includeInactive && !activeInHierarchy) return;
			foreach (Component c in mComponents)
				if (type.IsInstanceOfType(c)) list.Add(c);
			if (children)
				foreach (Transform child in mTransform.mChildren.ToArray())
					child.mGameObject.Collect(type, true, includeInactive, list);
		}
		static T[] ToArray<T>(List<Component> list)
		{
			var arr = new T[list.Count];
			for (int i = 0; i < arr.Length; i++) arr[i] = (T)(object)list[i];
			return arr;
		}
		static Component[] ToArrayOf(Type type, List<Component> list)
		{
			Type elem = typeof(Component).IsAssignableFrom(type) ? type : typeof(Component);
			var arr = (Component[])Array.CreateInstance(elem, list.Count);
			for (int i = 0; i < arr.Length; i++) arr[i] = list[i];
			return arr;
		}
		#endregion

		#region Messages
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = Receive(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			if (!activeInHierarchy) return;
			bool received = Broadcast(methodName, parameter);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}
		bool Broadcast(string methodName, object parameter)
		{
			if (!mActiveSelf) return false;
			bool received = Receive(methodName, parameter);
			foreach (Transform child in mTransform.mChildren.ToArray())
				received |= child.mGameObject.Broadcast(methodName, parameter);
			return received;
		}
		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			if (!activeInHierarchy) return;
			bool received = false;
			for (Transform t = mTransform; t != null; t = t.mParent)
				received |= t.mGameObject.Receive(methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}
		bool Receive(string methodName, object value)
		{
			bool received = false;
			foreach (Component c in mComponents.ToArray())
				if (c is MonoBehaviour mb && !mb.mDestroyed)
					received |= Host.Send(mb, methodName, value);
			return received;
		}
		#endregion

		#region Find
		public static GameObject Find(string name)
		{
			if (name == null) return null;
			if (name.IndexOf('/') >= 0)
			{
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string rootName = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject go in Host.sGameObjects.ToArray())
					if (!go.mDestroyed && go.mTransform.mParent == null && go.name == rootName && go.mActiveSelf)
					{
						if (slash < 0) return go;
						Transform t = go.mTransform.Find(path.Substring(slash + 1));
						if (t != null && t.mGameObject.activeInHierarchy) return t.mGameObject;
					}
				return null;
			}
			foreach (GameObject go in Host.sGameObjects.ToArray())
				if (!go.mDestroyed && go.name == name && go.activeInHierarchy) return go;
			return null;
		}

		// A mesh object with a renderer; the cube gets a box collider (the stand-in colliders are shape-less otherwise).
		public static GameObject CreatePrimitive(PrimitiveType type)
		{
			var go = new GameObject(type.ToString());
			go.AddComponent<MeshFilter>();
			// Every other primitive type gets no collider here, whereas Unity gives each primitive
			// a collider.
			if (type == PrimitiveType.Cube) go.AddComponent<BoxCollider>();
			go.AddComponent<MeshRenderer>();
			return go;
		}
		#endregion

		#region Clone
		// Copies the hierarchy below src (names, tags, layers, activity, local transform, components); Awake comes in FinishClone.
		internal static GameObject CloneHierarchy(GameObject src, Transform parent, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name) { mTag = src.mTag, layer = src.layer, mActiveSelf = src.mActiveSelf };
			map[src] = go;
			map[src.mTransform] = go.mTransform;
			go.mTransform.mParent = parent;
			if (parent != null) parent.mChildren.Add(go.mTransform);
			go.mTransform.mLocalPosition = src.mTransform.mLocalPosition;
			go.mTransform.mLocalRotation = src.mTransform.mLocalRotation;
			go.mTransform.mLocalScale = src.mTransform.mLocalScale;
			foreach (Component c in src.mComponents)
			{
				if (c is Transform) continue;
				var copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.mGameObject = go;
				go.mComponents.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in src.mTransform.mChildren)
				CloneHierarchy(child.mGameObject, go.mTransform, map);
			return go;
		}
		internal static void FinishClone(GameObject root, Dictionary<Object, Object> map)
		{
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Key is Component && !(p.Key is Transform))
				{
					CopyFields(p.Key, p.Value, map);
					if (p.Key is Behaviour b) ((Behaviour)p.Value).SetEnabledSilently(b.enabled);
				}
			foreach (KeyValuePair<Object, Object> p in map)
				if (p.Value is MonoBehaviour mb)
				{
					Host.sBehaviours.Add(mb);
					if (mb.mGameObject.activeInHierarchy) Host.Awake(mb);
				}
		}
		#endregion
	}
}
