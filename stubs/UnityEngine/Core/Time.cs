// Stand-in for the Unity engine (Time, Random): virtual time driven by EngineHost.Step; seeded random numbers.
using System;

namespace UnityEngine
{
	public static class Time
	{
		internal static float s_DeltaTime, s_UnscaledDeltaTime, s_Time, s_UnscaledTime, s_Realtime, s_TimeScale = 1f, s_LevelLoadTime;
		internal static int s_FrameCount;
		public static float deltaTime { get { return s_DeltaTime; } }
		public static float unscaledDeltaTime { get { return s_UnscaledDeltaTime; } }
		public static float time { get { return s_Time; } }
		public static float realtimeSinceStartup { get { return s_Realtime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static int frameCount { get { return s_FrameCount; } }
		public static float timeScale
		{
			get { return s_TimeScale; }
			// Only negative and NaN values are rejected; values above 100 are accepted here,
			// unlike Unity, which rejects them.
			set { if (value < 0f || float.IsNaN(value)) { Debug.LogError("Time.timeScale is out of range. Needs to be between 0 and 100."); return; } s_TimeScale = value; }
		}
		internal static void Advance(float dt)
		{
			s_FrameCount++;
			s_UnscaledDeltaTime = dt;
			s_DeltaTime = dt * s_TimeScale;
			s_Time += s_DeltaTime;
			s_UnscaledTime += dt;
			s_Realtime += dt;
		}
		internal static void ResetAll()
		{
			s_DeltaTime = s_UnscaledDeltaTime = s_Time = s_UnscaledTime = s_Realtime = s_LevelLoadTime = 0f;
			s_TimeScale = 1f; s_FrameCount = 0; fixedDeltaTime = 0.02f;
		}
	}

	public static class Random
	{
		public const int DefaultSeed = 12345;
		static System.Random s_Rng = new System.Random(DefaultSeed);
		static int s_Seed = DefaultSeed;
		public static int seed { get { return s_Seed; } set { InitState(value); } }
		/// <summary>
		/// System.Random drives all numbers, so a given seed yields a different sequence than it
		/// does in Unity.
		/// </summary>
		public static void InitState(int seed) { s_Seed = seed; s_Rng = new System.Random(seed); }
		/// <summary>Integer in [min, max) (max exclusive); min when they are equal.</summary>
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			if (max > min) return (int)(min + (long)(s_Rng.NextDouble() * ((long)max - min)));
			return (int)(min - (long)(s_Rng.NextDouble() * ((long)min - max)));
		}
		/// <summary>Float in [min, max] (both inclusive).</summary>
		public static float Range(float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }
		public static float value { get { return (float)s_Rng.NextDouble(); } }
		public static Vector3 insideUnitSphere
		{
			get { Vector3 v; do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
		}
		public static Vector2 insideUnitCircle
		{
			get { Vector2 v; do v = new Vector2(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; }
		}
		public static Vector3 onUnitSphere
		{
			get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-6f); return v.normalized; }
		}
		public static Quaternion rotation { get { return Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f)); } }
	}
}
