// Stand-in for the Unity engine (Camera): projection state and the screen/viewport/world conversions from the camera's transform, fieldOfView and Screen size.
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static Camera cachedMain;
		float m_Aspect = -1f;
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float depth { get; set; }
		public float aspect { get { return m_Aspect > 0f ? m_Aspect : Screen.width / (float)Math.Max(1, Screen.height); } set { m_Aspect = value; } }

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				var c = cachedMain;
				if (c && c.isActiveAndEnabled && c.gameObject.tag == "MainCamera") return c;
				cachedMain = null;
				foreach (var cam in EngineHost.LiveComponents<Camera>())
					if (cam.enabled && cam.gameObject.tag == "MainCamera") { cachedMain = cam; break; }
				return cachedMain;
			}
		}

		float TanHalf { get { return (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }
		// camera space: x right, y up, z forward (distance along the view direction)
		Vector3 ViewToWorld(Vector3 v) { return transform.position + transform.rotation * v; }
		Vector3 WorldToView(Vector3 p) { return Quaternion.Inverse(transform.rotation) * (p - transform.position); }

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 v = WorldToView(p);
			if (orthographic) return new Vector3(v.x / (orthographicSize * aspect) * 0.5f + 0.5f, v.y / orthographicSize * 0.5f + 0.5f, v.z);
			float th = TanHalf, z = Math.Abs(v.z) < 1e-6f ? 1e-6f : v.z;
			return new Vector3(v.x / (z * th * aspect) * 0.5f + 0.5f, v.y / (z * th) * 0.5f + 0.5f, v.z);
		}
		static Vector3 ToViewport(Vector3 sp) { return new Vector3(sp.x / Screen.width, sp.y / Screen.height, sp.z); }
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		/// <summary>A ray from the near plane through the screen pixel.</summary>
		public Ray ScreenPointToRay(Vector3 sp)
		{
			Vector3 vp = ToViewport(sp);
			float nx = vp.x * 2f - 1f, ny = vp.y * 2f - 1f;
			if (orthographic)
				return new Ray(ViewToWorld(new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, nearClipPlane)), transform.rotation * Vector3.forward);
			float th = TanHalf;
			Vector3 d = new Vector3(nx * th * aspect, ny * th, 1f);
			return new Ray(ViewToWorld(d * nearClipPlane), transform.rotation * d);
		}
	}
}
