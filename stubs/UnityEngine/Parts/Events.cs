// Stand-in for the Unity engine (UnityEngine.Events): UnityEvent and UnityAction; listeners run in the order added (an instantiated copy gets its own list).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		internal List<Delegate> calls = new List<Delegate>();
		protected void Add(Delegate d) { if (d != null) calls.Add(d); }
		protected void Remove(Delegate d) { calls.Remove(d); }
		protected Delegate[] Snapshot() { return calls.ToArray(); }
		/// <summary>
		/// This clears every listener; Unity's RemoveAllListeners keeps the persistent ones set in
		/// the Inspector, which don't exist here.
		/// </summary>
		public void RemoveAllListeners() { calls.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { Add(call); }
		public void RemoveListener(UnityAction call) { Remove(call); }
		public void Invoke() { foreach (var d in Snapshot()) ((UnityAction)d)(); }
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { Add(call); }
		public void RemoveListener(UnityAction<T0> call) { Remove(call); }
		public void Invoke(T0 arg0) { foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
	}
}
