// Stand-in for the Unity engine (Animator, ParticleSystem, legacy ParticleEmitter): they hold their parameters and play state; nothing animates or renders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animator : Behaviour
	{
		Dictionary<string, object> m_Params = new Dictionary<string, object>();
		int m_ParamsOwner;   // instance id of the owner of m_Params: an instantiated copy makes its own
		public float speed { get; set; } = 1f;
		Dictionary<string, object> P
		{
			get
			{
				if (m_ParamsOwner != GetInstanceID()) { m_Params = new Dictionary<string, object>(m_Params); m_ParamsOwner = GetInstanceID(); }
				return m_Params;
			}
		}
		T Get<T>(string n) { object v; return P.TryGetValue(n, out v) && v is T ? (T)v : default(T); }
		/// <summary>
		/// Any parameter name is stored and read back, and a trigger stays set because no
		/// transition consumes it; Unity warns on unknown parameters and resets a trigger once a
		/// transition uses it.
		/// </summary>
		public void SetTrigger(string name) { P[name] = true; }
		public void SetFloat(string name, float v) { P[name] = v; }
		public float GetFloat(string name) { return Get<float>(name); }
		string m_State;
		public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { m_State = stateName; }
	}

	/// <summary>Plays for startDelay + duration + startLifetime of scaled time unless it loops.</summary>
	public class ParticleSystem : Component
	{
		bool m_Playing, m_Paused;
		float m_Started, m_PausedElapsed;
		int m_Emitted;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float startDelay { get; set; }
		public float startLifetime { get; set; } = 5f;
		float Elapsed { get { return m_Paused ? m_PausedElapsed : Time.time - m_Started; } }
		bool Alive { get { return m_Playing && (loop || Elapsed < startDelay + duration + startLifetime); } }
		public bool isPlaying { get { return Alive && !m_Paused; } }
		public bool isPaused { get { return m_Paused; } }
		/// <summary>
		/// This is at least 1 while playing, even with nothing emitted; Unity reports the real
		/// particle count, which can be 0.
		/// </summary>
		public int particleCount { get { return isPlaying ? Math.Max(1, m_Emitted) : 0; } }

		List<ParticleSystem> Family(bool withChildren)
		{
			var l = new List<ParticleSystem>();
			if (withChildren) l.AddRange(GetComponentsInChildren<ParticleSystem>(true)); else l.Add(this);
			return l;
		}
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (var p in Family(withChildren))
			{
				if (p.m_Paused) { p.m_Paused = false; p.m_Started = Time.time - p.m_PausedElapsed; }
				else if (!p.isPlaying) p.m_Started = Time.time;
				p.m_Playing = true;
			}
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (var p in Family(withChildren)) { p.m_Playing = false; p.m_Paused = false; p.m_Emitted = 0; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (var p in Family(withChildren)) if (p.m_Playing && !p.m_Paused) { p.m_PausedElapsed = p.Elapsed; p.m_Paused = true; } }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (var p in Family(withChildren)) p.m_Emitted = 0; }
		public void Emit(int count) { m_Emitted += count; }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren) { foreach (var p in Family(withChildren)) if (p.Alive) return true; return false; }
	}

	/// <summary>Legacy particle emitter (still in Unity 5): counts what it emitted.</summary>
	public class ParticleEmitter : Component
	{
		public bool enabled { get; set; } = true;
		public float minEmission { get; set; } = 10f;
		public float maxEmission { get; set; } = 10f;
		public int particleCount { get; private set; }
		public void Emit() { particleCount += Mathf.RoundToInt((minEmission + maxEmission) * 0.5f); }
		public void Emit(int count) { particleCount += count; }
		public void ClearParticles() { particleCount = 0; }
	}
}
