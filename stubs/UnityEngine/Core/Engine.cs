// Stand-in for the Unity engine (the player loop): object registry, messages, activation, coroutines, Invoke, destruction, cloning.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Engine
	{
		internal static List<GameObject> s_All = new List<GameObject>();
		static long s_Order;
		internal static int s_Building;
		internal static bool s_NextIsAsset;
		internal static bool s_InEndOfFrame;
		internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
		internal static List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly Assembly StubAssembly = typeof(Engine).Assembly;
		const BindingFlags AnyInstance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal sealed class InvokeEntry { public MonoBehaviour Owner; public string Name; public MethodInfo Method; public float Time, Rate; public bool Dead; }

		internal static void Register(GameObject go)
		{
			go.m_Order = ++s_Order;
			go.m_IsAsset = s_NextIsAsset;
			s_All.Add(go);
		}

		static readonly Dictionary<Type, Type> s_Concrete = new Dictionary<Type, Type>();
		/// <summary>t itself, or for an abstract type its first concrete subclass in the stubs.</summary>
		internal static Type Concrete(Type t)
		{
			if (!t.IsAbstract && !t.IsInterface) return t;
			Type r;
			if (s_Concrete.TryGetValue(t, out r)) return r;
			foreach (var x in StubAssembly.GetTypes()) if (t.IsAssignableFrom(x) && !x.IsAbstract && !x.IsInterface && !x.IsGenericTypeDefinition && x.IsPublic) { r = x; break; }
			return s_Concrete[t] = r;
		}

		internal static void ClearAll()
		{
			s_All.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_DestroyQueue.Clear();
			s_Building = 0; s_NextIsAsset = false; s_InEndOfFrame = false;
		}

		// ---- hierarchy walks ----
		internal static List<GameObject> Roots(bool includeAssets = false)
		{
			var r = new List<GameObject>();
			int w = 0;
			for (int i = 0; i < s_All.Count; i++)
			{
				var go = s_All[i];
				if (go.m_Destroyed) continue;
				s_All[w++] = go;
				if (go.m_Transform.m_Parent == null && (includeAssets || !go.m_IsAsset)) r.Add(go);
			}
			s_All.RemoveRange(w, s_All.Count - w);
			return r;
		}
		internal static List<GameObject> Subtree(GameObject go) { var l = new List<GameObject>(); AddSubtree(go, l, true); return l; }
		static void AddSubtree(GameObject go, List<GameObject> l, bool inactive)
		{
			if (go.m_Destroyed || (!inactive && !go.m_ActiveSelf)) return;
			l.Add(go);
			var ch = go.m_Transform.m_Children;
			for (int i = 0; i < ch.Count; i++) AddSubtree(ch[i].m_GameObject, l, inactive);
		}
		/// <summary>Scene objects in hierarchy order; with includeInactive false only those active in hierarchy.</summary>
		internal static List<GameObject> SceneObjects(bool includeInactive)
		{
			var l = new List<GameObject>();
			foreach (var r in Roots()) AddSubtree(r, l, includeInactive);
			return l;
		}
		static List<MonoBehaviour> ActiveBehaviours()
		{
			var l = new List<MonoBehaviour>();
			foreach (var go in SceneObjects(false))
				foreach (var c in go.m_Components) { var mb = c as MonoBehaviour; if (mb != null && !mb.m_Destroyed) l.Add(mb); }
			return l;
		}

		// ---- messages ----
		static readonly Dictionary<Type, Dictionary<(string, int), MethodInfo>> s_Msg = new Dictionary<Type, Dictionary<(string, int), MethodInfo>>();
		/// <summary>Most-derived declaration of a method by name, any access level, up to (not including) MonoBehaviour.</summary>
		internal static MethodInfo FindMethod(Type t, string name, int maxParams = 1)
		{
			Dictionary<(string, int), MethodInfo> d;
			if (!s_Msg.TryGetValue(t, out d)) s_Msg[t] = d = new Dictionary<(string, int), MethodInfo>();
			var key = (name, maxParams);
			MethodInfo mi;
			if (d.TryGetValue(key, out mi)) return mi;
			for (var bt = t; bt != null && bt != typeof(MonoBehaviour) && bt != typeof(Behaviour) && bt != typeof(Component) && bt != typeof(Object) && bt != typeof(object); bt = bt.BaseType)
			{
				foreach (var m in bt.GetMethods(AnyInstance))
					if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= maxParams && (mi == null || m.GetParameters().Length > mi.GetParameters().Length)) mi = m;
				if (mi != null) break;
			}
			d[key] = mi;
			return mi;
		}
		internal static object Call(object target, MethodInfo mi, object arg)
		{
			try
			{
				var ps = mi.GetParameters();
				object[] args = ps.Length == 0 ? null : new object[] { arg != null || !ps[0].ParameterType.IsValueType ? arg : Activator.CreateInstance(ps[0].ParameterType) };
				return mi.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e) { LogException(e); return null; }
		}
		internal static void LogException(Exception e)
		{
			string where = "";
			var st = new System.Diagnostics.StackTrace(e, false);
			for (int i = 0; i < st.FrameCount; i++) { var m = st.GetFrame(i).GetMethod(); if (m != null && m.DeclaringType != null && m.DeclaringType.Assembly != StubAssembly) { where = " (at " + m.DeclaringType.Name + "." + m.Name + ")"; break; } }
			if (where == "" && st.FrameCount > 0 && st.GetFrame(0).GetMethod() != null) { var m = st.GetFrame(0).GetMethod(); where = " (at " + (m.DeclaringType != null ? m.DeclaringType.Name + "." : "") + m.Name + ")"; }
			Debug.Emit(LogType.Exception, e.GetType().Name + ": " + e.Message + where);
		}
		/// <summary>Sends a message to a behaviour: Start returning IEnumerator runs as a coroutine.</summary>
		internal static void Message(MonoBehaviour mb, string name, object arg = null)
		{
			var mi = FindMethod(mb.GetType(), name);
			if (mi == null) return;
			var r = Call(mb, mi, arg);
			var e = r as IEnumerator;
			if (e != null && !mb.IsDead) StartCoroutine(mb, e, null);
		}
		internal static bool SendMessage(GameObject go, string name, object arg, bool includeDisabled)
		{
			bool any = false;
			if (go == null || go.m_Destroyed) return false;
			foreach (var c in go.m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.IsDead || (!includeDisabled && !mb.m_Enabled)) continue;
				var mi = FindMethod(mb.GetType(), name);
				if (mi == null) continue;
				any = true;
				Message(mb, name, arg);
			}
			return any;
		}

		// ---- activation ----
		internal static void ComponentAdded(Component c)
		{
			var mb = c as MonoBehaviour;
			if (mb == null || s_Building > 0 || !c.m_GameObject.Live || !c.m_GameObject.activeInHierarchy) return;
			AwakeAndEnable(mb);
		}
		static void AwakeAndEnable(MonoBehaviour mb)
		{
			var go = mb.m_GameObject;
			if (!mb.m_Awoken) { mb.m_Awoken = true; Message(mb, "Awake"); }
			if (mb.m_Enabled && !mb.m_OnEnabled && !mb.IsDead && go.activeInHierarchy) { mb.m_OnEnabled = true; Message(mb, "OnEnable"); }
		}
		/// <summary>go has just become active in hierarchy: Awake (first time) and OnEnable down the tree.</summary>
		internal static void Activate(GameObject go)
		{
			if (!go.Live || !go.activeInHierarchy) return;
			foreach (var c in go.m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null || mb.m_Destroyed) continue;
				if (!go.activeInHierarchy || go.m_Destroyed) return;
				AwakeAndEnable(mb);
			}
			foreach (var ch in go.m_Transform.m_Children.ToArray())
				if (ch.m_GameObject.m_ActiveSelf && ch.m_Parent == go.m_Transform) Activate(ch.m_GameObject);
		}
		/// <summary>go has just become inactive in hierarchy: OnDisable and coroutines stop down the tree.</summary>
		internal static void Deactivate(GameObject go)
		{
			foreach (var c in go.m_Components.ToArray())
			{
				var mb = c as MonoBehaviour;
				if (mb == null) continue;
				StopCoroutines(mb, null, null, null);
				if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Message(mb, "OnDisable"); }
			}
			foreach (var ch in go.m_Transform.m_Children.ToArray())
				if (ch.m_GameObject.m_ActiveSelf) Deactivate(ch.m_GameObject);
		}
		internal static void EnabledChanged(Behaviour b)
		{
			var mb = b as MonoBehaviour;
			if (mb == null || !mb.m_Awoken || mb.IsDead || !mb.m_GameObject.Live || !mb.m_GameObject.activeInHierarchy) return;
			if (mb.m_Enabled && !mb.m_OnEnabled) { mb.m_OnEnabled = true; Message(mb, "OnEnable"); }
			else if (!mb.m_Enabled && mb.m_OnEnabled) { mb.m_OnEnabled = false; Message(mb, "OnDisable"); }
		}
		internal static void ParentChanged(GameObject go, bool wasActive, bool wasLive)
		{
			if (s_Building > 0) return;
			bool now = go.activeInHierarchy, live = go.Live;
			if (wasLive && live && wasActive != now) { if (now) Activate(go); else Deactivate(go); }
			else if (!wasLive && live && now) Activate(go);
		}

		// ---- frame phases ----
		internal static void RunStarts()
		{
			foreach (var mb in ActiveBehaviours())
				if (mb.m_Awoken && !mb.m_Started && mb.m_Enabled && !mb.IsDead && mb.m_GameObject.activeInHierarchy) { mb.m_Started = true; Message(mb, "Start"); }
		}
		internal static void RunUpdates(string name)
		{
			foreach (var mb in ActiveBehaviours())
			{
				if (!mb.m_Started || !mb.m_Enabled || mb.IsDead || !mb.m_GameObject.activeInHierarchy) continue;
				var mi = FindMethod(mb.GetType(), name, 0);
				if (mi != null) Call(mb, mi, null);
			}
		}

		// ---- coroutines ----
		const int kNextFrame = 0, kScaled = 1, kChild = 2, kEndOfFrame = 3, kPoll = 4;
		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
		{
			// A null routine is logged as an error and gives null here, whereas Unity throws a
			// NullReferenceException.
			if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
			if (mb.IsDead || !mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = mb, m_Routine = routine, m_Name = name };
			s_Coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static Coroutine StartCoroutine(MonoBehaviour mb, string methodName, object value, bool hasValue)
		{
			if (mb.IsDead || !mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var mi = (hasValue ? null : FindMethod(mb.GetType(), methodName, 0)) ?? FindMethod(mb.GetType(), methodName);
			if (mi == null || !typeof(IEnumerator).IsAssignableFrom(mi.ReturnType))
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			var e = Call(mb, mi, value) as IEnumerator;
			return e == null ? null : StartCoroutine(mb, e, methodName);
		}
		internal static void StopCoroutines(MonoBehaviour mb, string name, IEnumerator routine, Coroutine co)
		{
			if (co != null) { if (co.m_Owner == mb) Kill(co); return; }
			foreach (var c in s_Coroutines.ToArray())
				if (c.m_Owner == mb && (name == null || c.m_Name == name) && (routine == null || c.m_Routine == routine)) Kill(c);
		}
		static void Kill(Coroutine co) { if (co.m_Done) return; co.m_Done = true; s_Coroutines.Remove(co); }
		static void Advance(Coroutine co)
		{
			if (co.m_Done) return;
			var mb = co.m_Owner;
			if (mb.IsDead || !mb.m_GameObject.activeInHierarchy) { Kill(co); return; }
			bool more;
			try { more = co.m_Routine.MoveNext(); }
			catch (Exception e) { LogException(e); more = false; }
			if (co.m_Done) return;
			if (!more)
			{
				Kill(co);
				if (co.m_Waiters != null) foreach (var w in co.m_Waiters.ToArray()) if (!w.m_Done && w.m_Kind == kChild) Advance(w);
				return;
			}
			SetWait(co, co.m_Routine.Current);
		}
		static void SetWait(Coroutine co, object y)
		{
			co.m_Frame = Time.frameCount; co.m_Poll = null;
			co.m_Kind = kNextFrame;
			if (y == null) return;
			var ws = y as WaitForSeconds;
			if (ws != null) { co.m_Kind = kScaled; co.m_Until = Time.time + ws.m_Seconds; return; }
			if (y is WaitForEndOfFrame) { co.m_Kind = kEndOfFrame; co.m_Frame = s_InEndOfFrame ? Time.frameCount + 1 : Time.frameCount; return; }
			var c = y as Coroutine;
			if (c != null) { if (!c.m_Done) { co.m_Kind = kChild; (c.m_Waiters ?? (c.m_Waiters = new List<Coroutine>())).Add(co); } return; }
			var ao = y as AsyncOperation;
			if (ao != null) { co.m_Kind = kPoll; co.m_Poll = () => ao.isDone; return; }
			var cy = y as CustomYieldInstruction;
			if (cy != null) { co.m_Kind = kPoll; co.m_Poll = () => !cy.keepWaiting; return; }
			// Any other yielded object with a public bool isDone property is polled each frame
			// here until it is true. Unity waits just one frame for a yielded object it does not
			// recognise.
			var p = y.GetType().GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
			if (p != null && p.PropertyType == typeof(bool)) { co.m_Kind = kPoll; co.m_Poll = () => (bool)p.GetValue(y); return; }
			var e = y as IEnumerator;
			if (e != null)
			{
				var child = StartCoroutine(co.m_Owner, e, null);
				if (child != null && !child.m_Done) { co.m_Kind = kChild; (child.m_Waiters ?? (child.m_Waiters = new List<Coroutine>())).Add(co); }
			}
		}
		internal static void RunCoroutines()
		{
			foreach (var co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				var mb = co.m_Owner;
				if (mb.IsDead || !mb.m_GameObject.activeInHierarchy) { Kill(co); continue; }
				if (co.m_Frame >= Time.frameCount) continue;
				bool ready;
				switch (co.m_Kind)
				{
					case kNextFrame: ready = true; break;
					case kScaled: ready = Time.time >= co.m_Until; break;
					case kPoll: try { ready = co.m_Poll(); } catch (Exception e) { LogException(e); ready = true; } break;
					default: ready = false; break;
				}
				if (ready) Advance(co);
			}
		}
		internal static void RunEndOfFrame()
		{
			s_InEndOfFrame = true;
			try
			{
				foreach (var co in s_Coroutines.ToArray())
					if (!co.m_Done && co.m_Kind == kEndOfFrame && co.m_Frame <= Time.frameCount) Advance(co);
			}
			finally { s_InEndOfFrame = false; }
		}

		// ---- Invoke ----
		internal static void Invoke(MonoBehaviour mb, string name, float time, float rate)
		{
			var mi = FindMethod(mb.GetType(), name, 0);
			if (mi == null) { Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called."); return; }
			s_Invokes.Add(new InvokeEntry { Owner = mb, Name = name, Method = mi, Time = Time.time + time, Rate = rate });
		}
		internal static void CancelInvoke(MonoBehaviour mb, string name)
		{
			foreach (var e in s_Invokes) if (e.Owner == mb && (name == null || e.Name == name)) e.Dead = true;
			s_Invokes.RemoveAll(e => e.Dead);
		}
		internal static bool IsInvoking(MonoBehaviour mb, string name)
		{
			foreach (var e in s_Invokes) if (!e.Dead && e.Owner == mb && (name == null || e.Name == name)) return true;
			return false;
		}
		internal static void RunInvokes()
		{
			foreach (var e in s_Invokes.ToArray())
			{
				if (e.Dead) continue;
				if (e.Owner.IsDead) { e.Dead = true; continue; }
				if (Time.time < e.Time) continue;
				if (e.Rate > 0f) e.Time += e.Rate; else e.Dead = true;
				if (e.Owner.m_GameObject.activeInHierarchy) Call(e.Owner, e.Method, null);
			}
			s_Invokes.RemoveAll(e => e.Dead);
		}

		// ---- destruction ----
		internal static void QueueDestroy(Object o, float t)
		{
			foreach (var kv in s_DestroyQueue) if (ReferenceEquals(kv.Key, o)) return;
			s_DestroyQueue.Add(new KeyValuePair<Object, float>(o, t > 0f ? Time.time + t : float.NegativeInfinity));
		}
		internal static void RunDestroyQueue()
		{
			var due = new List<Object>();
			s_DestroyQueue.RemoveAll(kv => { if (kv.Value <= Time.time) { due.Add(kv.Key); return true; } return false; });
			foreach (var o in due) DestroyNow(o);
		}
		internal static void DestroyNow(Object o)
		{
			if ((object)o == null || o.IsDead) return;
			var go = o as GameObject;
			if (go != null) { DestroyGameObject(go); return; }
			var c = o as Component;
			if (c == null) { o.m_Destroyed = true; return; }
			if (c is Transform) { Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead."); return; }
			var mb = c as MonoBehaviour;
			if (mb != null)
			{
				StopCoroutines(mb, null, null, null); CancelInvoke(mb, null);
				if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Message(mb, "OnDisable"); }
				if (mb.m_Awoken && c.m_GameObject.Live) Message(mb, "OnDestroy");
			}
			c.m_Destroyed = true;
			c.m_GameObject.m_Components.Remove(c);
		}
		static void DestroyGameObject(GameObject go)
		{
			var all = Subtree(go);
			foreach (var g in all)
				foreach (var c in g.m_Components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb == null) continue;
					StopCoroutines(mb, null, null, null); CancelInvoke(mb, null);
					if (mb.m_OnEnabled) { mb.m_OnEnabled = false; Message(mb, "OnDisable"); }
				}
			bool live = go.Live;
			foreach (var g in all)
				foreach (var c in g.m_Components.ToArray())
				{
					var mb = c as MonoBehaviour;
					if (mb != null && mb.m_Awoken && !mb.m_Destroyed && live) Message(mb, "OnDestroy");
				}
			if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
			go.m_Transform.m_Parent = null;
			foreach (var g in all) { g.m_Destroyed = true; foreach (var c in g.m_Components) c.m_Destroyed = true; }
		}

		// ---- Instantiate ----
		internal static Object Instantiate(Object original, Transform parent, bool worldStays, Vector3? pos, Quaternion? rot)
		{
			if ((object)original == null || original.IsDead) throw new ArgumentException("The Object you want to instantiate is null.");
			var srcGo = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			if (srcGo == null)
			{
				var copy = (Object)CreateLike(original);
				CopyFields(original, copy, map);
				copy.m_Name = original.m_Name + "(Clone)";
				copy.m_Destroyed = false;
				return copy;
			}
			var gos = Subtree(srcGo);
			foreach (var g in gos)
			{
				var n = (GameObject)RuntimeHelpers.GetUninitializedObject(typeof(GameObject));
				n.m_InstanceID = new Object().m_InstanceID;
				n.m_Name = g == srcGo ? g.m_Name + "(Clone)" : g.m_Name;
				n.m_ActiveSelf = g.m_ActiveSelf; n.layer = g.layer; n.tag = g.tag; n.isStatic = g.isStatic;
				n.m_Components = new List<Component>();
				map[g] = n;
				foreach (var c in g.m_Components)
				{
					if (c.m_Destroyed) continue;
					var nc = (Component)CreateLike(c);
					map[c] = nc;
					n.m_Components.Add(nc);
				}
			}
			foreach (var g in gos)
			{
				var n = (GameObject)map[g];
				foreach (var c in g.m_Components)
				{
					if (c.m_Destroyed) continue;
					var nc = (Component)map[c];
					CopyFields(c, nc, map);
					nc.m_GameObject = n; nc.m_Destroyed = false;
					var mb = nc as MonoBehaviour;
					if (mb != null) { mb.m_Awoken = mb.m_Started = mb.m_OnEnabled = false; }
				}
				n.m_Transform = (Transform)map[g.m_Transform];
				n.m_IsAsset = false; n.m_DontDestroy = false;
				n.m_Order = ++s_Order; s_All.Add(n);
			}
			var root = (GameObject)map[srcGo];
			var rt = root.m_Transform;
			rt.m_Parent = null;
			if (parent != null)
			{
				if (worldStays) { Vector3 wp = srcGo.m_Transform.position; Quaternion wr = srcGo.m_Transform.rotation; rt.m_Parent = parent; parent.m_Children.Add(rt); rt.position = wp; rt.rotation = wr; }
				else { rt.m_Parent = parent; parent.m_Children.Add(rt); }
			}
			else if (!pos.HasValue) { rt.m_LocalPosition = srcGo.m_Transform.position; rt.m_LocalRotation = srcGo.m_Transform.rotation; }
			if (pos.HasValue) { rt.position = pos.Value; rt.rotation = rot.Value; }
			if (s_Building == 0 && root.Live && root.activeInHierarchy) Activate(root);
			return (Object)map[original];
		}
		static object CreateLike(object o)
		{
			var t = o.GetType();
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { var n = (Object)RuntimeHelpers.GetUninitializedObject(t); n.m_InstanceID = new Object().m_InstanceID; return n; }
		}
		sealed class FieldPlan { public FieldInfo Field; public int Mode; }
		static readonly Dictionary<Type, List<FieldPlan>> s_Plans = new Dictionary<Type, List<FieldPlan>>();
		// Mode 0: copy (remapping references), 1: copy deep (serialized field of a game type).
		static List<FieldPlan> Plan(Type t)
		{
			List<FieldPlan> l;
			if (s_Plans.TryGetValue(t, out l)) return l;
			l = new List<FieldPlan>();
			for (var bt = t; bt != null && bt != typeof(Object) && bt != typeof(object); bt = bt.BaseType)
				foreach (var f in bt.GetFields(AnyInstance))
				{
					if (bt.Assembly == StubAssembly) { l.Add(new FieldPlan { Field = f, Mode = 0 }); continue; }
					bool ser = (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && ((int)f.Attributes & 0x80) == 0 && !f.IsInitOnly;
					var ft = f.FieldType;
					// Fields that are not serialized are copied too when their type is a value
					// type, string, Object, array or List, so a clone keeps their current values.
					// Unity's Instantiate copies only serialized fields and leaves the others at
					// their initial values.
					if (ser) l.Add(new FieldPlan { Field = f, Mode = 1 });
					else if (ft.IsValueType || ft == typeof(string) || typeof(Object).IsAssignableFrom(ft) || ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)))
						l.Add(new FieldPlan { Field = f, Mode = 0 });
				}
			s_Plans[t] = l;
			return l;
		}
		static void CopyFields(object src, object dst, Dictionary<object, object> map)
		{
			// Serialized fields start at depth 3. Each nested [Serializable] class object lowers
			// the depth by one, and at depth 0 the object is returned as is. So three nested
			// levels get fresh copies, and a fourth-level object is shared with the source.
			// Unity's serializer copies up to ten levels and never shares such plain class
			// objects.
			foreach (var p in Plan(src.GetType())) p.Field.SetValue(dst, CloneValue(p.Field.GetValue(src), map, p.Mode == 1 ? 3 : 0));
		}
		static object CloneValue(object v, Dictionary<object, object> map, int deep)
		{
			if (v == null) return null;
			var o = v as Object;
			if (o != null) { object m; return map.TryGetValue(o, out m) ? m : o; }
			var t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate || v is Type) return v;
			if (t.IsValueType) return v;
			var a = v as Array;
			if (a != null)
			{
				var n = (Array)a.Clone();
				if (!t.GetElementType().IsValueType) for (int i = 0; i < n.Length; i++) n.SetValue(CloneValue(a.GetValue(i), map, deep), i);
				return n;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var n = (IList)Activator.CreateInstance(t);
				foreach (var x in (IList)v) n.Add(CloneValue(x, map, deep));
				return n;
			}
			bool unityEvent = false;
			for (var bt = t; bt != null; bt = bt.BaseType) if (bt.FullName == "UnityEngine.Events.UnityEventBase") { unityEvent = true; break; }
			if (unityEvent || (deep > 0 && ((int)t.Attributes & 0x2000) != 0 && t.Assembly != StubAssembly && t.Assembly != typeof(object).Assembly))
			{
				object ex;
				if (map.TryGetValue(v, out ex)) return ex;
				var n = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = n;
				for (var bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
					foreach (var f in bt.GetFields(AnyInstance)) f.SetValue(n, CloneValue(f.GetValue(v), map, Math.Max(0, deep - 1)));
				return n;
			}
			return v;
		}
	}
}
