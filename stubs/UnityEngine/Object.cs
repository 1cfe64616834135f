// Stand-in for UnityEngine.Object: identity, name, Destroy/Instantiate/DontDestroyOnLoad and Unity's "fake null".
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Equality follows Unity's fake null: a destroyed object equals null and converts to false.
	/// Each object gets a new id that also serves as its hash. Objects that are neither components
	/// nor game objects are held weakly in sAll so that Find can return them.
	/// </summary>
	public class Object
	{
		static int sNextId;
		static readonly List<WeakReference<Object>> sAll = new List<WeakReference<Object>>();

		internal bool mDestroyed;
		internal bool mDestroying;
		string mName = "";
		int mId;

		public Object()
		{
			mId = ++sNextId;
			if (!(this is Component) && !(this is GameObject))
				sAll.Add(new WeakReference<Object>(this));
		}

		public string name
		{
			get { return this is Component c && !ReferenceEquals(c.mGameObject, null) ? c.mGameObject.name : mName; }
			set { if (this is Component c && !ReferenceEquals(c.mGameObject, null)) c.mGameObject.name = value; else mName = value ?? ""; }
		}

		public int GetInstanceID() { return mId; }
		public override int GetHashCode() { return mId; }
		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }

		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }

		#region Destroy
		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t)
		{
			if (IsNull(obj)) return;
			Host.QueueDestroy(obj, t);
		}
		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }
		public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
		/// <summary>
		/// allowDestroyingAssets is ignored, so assets are destroyed here too, whereas Unity
		/// refuses to destroy an asset unless it is true.
		/// </summary>
		public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
		{
			if (IsNull(obj)) return;
			Host.DestroyNow(obj);
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go)) return;
			go.transform.root.gameObject.mDontDestroyOnLoad = true;
		}
		#endregion

		#region Instantiate
		public static Object Instantiate(Object original) { return CloneObject(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return CloneObject(original, position, rotation); }
		public static T Instantiate<T>(T original) where T : Object { return (T)CloneObject(original, null, null); }

		static Object CloneObject(Object original, Vector3? position, Quaternion? rotation)
		{
			if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
			if (ReferenceEquals(srcGo, null))
			{
				Object copy = (Object)original.MemberwiseClone();
				copy.mId = ++sNextId;
				sAll.Add(new WeakReference<Object>(copy));
				copy.mName = original.name + "(Clone)";
				return copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone = GameObject.CloneHierarchy(srcGo, null, map);
			clone.name = srcGo.name + "(Clone)";
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			GameObject.FinishClone(clone, map);
			return original is GameObject ? clone : map[original];
		}

		// Copies the instance fields declared below MonoBehaviour/Behaviour/Component; references into the cloned hierarchy, alone or in an array, are remapped.
		internal static void CopyFields(Object src, Object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					object v = f.GetValue(src);
					if (v is Object o && map.TryGetValue(o, out Object mapped)) v = mapped;
					else if (v is Object[] array)
					{
						Object[] copy = (Object[])array.Clone();
						for (int i = 0; i < copy.Length; i++)
							if (!ReferenceEquals(copy[i], null) && map.TryGetValue(copy[i], out Object element)) copy[i] = element;
						v = copy;
					}
					f.SetValue(dst, v);
				}
		}
		#endregion

		#region Find
		public static Object FindObjectOfType(Type type)
		{
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return (T[])FindObjectsOfType(typeof(T)); }

		// Active scene objects (components and game objects) of the type, plus live assets of it.
		public static Object[] FindObjectsOfType(Type type) { return Find(type, false); }

		/// <summary>
		/// Unity's FindObjectsOfType returns no assets, whereas here every live object of the type
		/// that lives outside a game object is appended after the scene objects.
		/// </summary>
		internal static Object[] Find(Type type, bool includeInactive)
		{
			var found = new List<Object>();
			foreach (GameObject go in Host.sGameObjects)
			{
				if (go.mDestroyed || (!includeInactive && !go.activeInHierarchy)) continue;
				if (type.IsInstanceOfType(go)) found.Add(go);
				foreach (Component c in go.mComponents)
					if (type.IsInstanceOfType(c) && (includeInactive || !(c is Behaviour b) || b.enabled)) found.Add(c);
			}
			sAll.RemoveAll(w => !w.TryGetTarget(out Object o) || o.mDestroyed);
			foreach (WeakReference<Object> w in sAll)
				if (w.TryGetTarget(out Object o) && type.IsInstanceOfType(o)) found.Add(o);
			Array arr = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
			return (Object[])arr;
		}
		#endregion
	}
}
