// Stand-in for the Unity engine (UnityEngine.GameObject): components, activation, lookup, messages.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	/// <summary>
	/// Unlike Unity's GameObject, this stub has no FindWithTag, FindGameObjectsWithTag or
	/// CreatePrimitive.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal bool m_IsAsset;
		internal bool m_DontDestroy;
		internal long m_Order;
		int m_Layer;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) { m_Name = name; m_Transform = new Transform(); m_Transform.m_GameObject = this; m_Components.Add(m_Transform); Engine.Register(this); }
		public GameObject(string name, params Type[] components) : this(name) { foreach (var t in components) AddComponent(t); }

		public Transform transform { get { return m_Transform; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		/// <summary>
		/// Any string, even one that names no defined tag, is taken as the tag here, and null
		/// becomes "Untagged". Unity reports an error for a tag that is not defined in the project,
		/// and CompareTag does the same.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		public bool CompareTag(string t) { return m_Tag == t; }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy { get { for (var t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false; return true; } }
		public bool isStatic { get; set; }
		internal bool IsAsset { get { var t = m_Transform; while (t.m_Parent != null) t = t.m_Parent; return t.m_GameObject.m_IsAsset; } }
		internal bool Live { get { return !m_Destroyed && !IsAsset; } }

		public void SetActive(bool value)
		{
			if (value == m_ActiveSelf || m_Destroyed) return;
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (was == now || !Live || Engine.s_Building > 0) return;
			if (now) Engine.Activate(this); else Engine.Deactivate(this);
		}

		// ---- components ----
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract) { Debug.LogError("AddComponent asking for invalid type " + type); return null; }
			if (type == typeof(Transform)) return m_Transform;
			if (type == typeof(RectTransform)) return EnsureRectTransform();
			if (type.IsDefined(typeof(DisallowMultipleComponent), true) && GetComponent(type) != null) { Debug.LogWarning("Can't add component '" + type.Name + "' because it's already on '" + m_Name + "'"); return null; }
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var rt in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
					if (rt != null && GetComponent(rt) == null) AddComponent(rt);
			var c = (Component)Activator.CreateInstance(type, true);
			c.m_GameObject = this;
			m_Components.Add(c);
			c.OnAddedByEngine();
			Engine.ComponentAdded(c);
			return c;
		}
		/// <summary>Turns this object's Transform into a RectTransform, keeping its values, hierarchy and sibling place.</summary>
		public RectTransform EnsureRectTransform()
		{
			var old = m_Transform;
			var rt = old as RectTransform;
			if (rt != null) return rt;
			rt = new RectTransform();
			rt.m_GameObject = this;
			rt.m_LocalPosition = old.m_LocalPosition; rt.m_LocalRotation = old.m_LocalRotation; rt.m_LocalScale = old.m_LocalScale;
			rt.m_Parent = old.m_Parent; rt.m_Children = old.m_Children;
			if (old.m_Parent != null) { int i = old.m_Parent.m_Children.IndexOf(old); if (i >= 0) old.m_Parent.m_Children[i] = rt; }
			foreach (var ch in rt.m_Children) ch.m_Parent = rt;
			int ci = m_Components.IndexOf(old); m_Components[ci] = rt;
			m_Transform = rt;
			old.m_Children = new List<Transform>(); old.m_Parent = null; old.m_Destroyed = true;
			return rt;
		}
		public T GetComponent<T>() { var c = GetComponent(typeof(T)); return c == null ? default(T) : (T)(object)c; }
		public Component GetComponent(Type type)
		{
			foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
			return null;
		}
		public Component GetComponent(string type)
		{
			foreach (var c in m_Components) if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
			return null;
		}
		public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
		public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
		public void GetComponents<T>(List<T> results) { results.Clear(); foreach (var c in m_Components) if (!c.m_Destroyed && c is T) results.Add((T)(object)c); }
		public Component[] GetComponents(Type type) { var l = new List<Component>(); foreach (var c in m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) l.Add(c); return l.ToArray(); }

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { var c = GetComponentInChildren(typeof(T), includeInactive); return c == null ? default(T) : (T)(object)c; }
		public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
		public Component GetComponentInChildren(Type type, bool includeInactive)
		{
			if (!includeInactive && !activeInHierarchy) return null;
			var c = GetComponent(type);
			if (c != null) return c;
			foreach (var ch in m_Transform.m_Children.ToArray())
			{
				if (!includeInactive && !ch.m_GameObject.m_ActiveSelf) continue;
				c = ch.m_GameObject.GetComponentInChildren(type, includeInactive);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
		public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
		public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
		{
			results.Clear();
			if (!includeInactive && !activeInHierarchy) return;
			CollectChildren(this, typeof(T), includeInactive, c => results.Add((T)(object)c));
		}
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			var l = new List<Component>();
			if (includeInactive || activeInHierarchy) CollectChildren(this, type, includeInactive, l.Add);
			return l.ToArray();
		}
		static void CollectChildren(GameObject go, Type type, bool inactive, Action<Component> add)
		{
			foreach (var c in go.m_Components) if (!c.m_Destroyed && type.IsInstanceOfType(c)) add(c);
			foreach (var ch in go.m_Transform.m_Children.ToArray())
				if (inactive || ch.m_GameObject.m_ActiveSelf) CollectChildren(ch.m_GameObject, type, inactive, add);
		}
		public T GetComponentInParent<T>() { var c = GetComponentInParent(typeof(T)); return c == null ? default(T) : (T)(object)c; }
		public Component GetComponentInParent(Type type)
		{
			for (var t = m_Transform; t != null; t = t.m_Parent)
			{
				if (!t.m_GameObject.activeInHierarchy) continue;
				var c = t.m_GameObject.GetComponent(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var l = new List<T>();
			for (var t = m_Transform; t != null; t = t.m_Parent)
				if (includeInactive || t.m_GameObject.activeInHierarchy)
					foreach (var c in t.m_GameObject.m_Components) if (!c.m_Destroyed && c is T) l.Add((T)(object)c);
			return l.ToArray();
		}

		// ---- messages ----
		public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			if (!Engine.SendMessage(this, methodName, value, true) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
		{
			bool any = false;
			var list = new List<GameObject>();
			foreach (var t in Engine.Subtree(this)) if (t.activeInHierarchy) list.Add(t);
			foreach (var g in list) any |= Engine.SendMessage(g, methodName, parameter, true);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		// ---- find ----
		public static GameObject Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			bool path = name.IndexOf('/') >= 0;
			string rel = name.TrimStart('/');
			foreach (var go in Engine.SceneObjects(false))
			{
				if (!path) { if (go.m_Name == name) return go; continue; }
				if (go.m_Transform.m_Parent != null) continue;
				int i = rel.IndexOf('/');
				string first = i < 0 ? rel : rel.Substring(0, i);
				if (go.m_Name != first) continue;
				if (i < 0) return go;
				var t = go.m_Transform.Find(rel.Substring(i + 1));
				if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
			}
			return null;
		}
	}
}
