// Stand-in for the Unity engine (renderers, materials, shaders, lights): they hold their state; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}

namespace UnityEngine
{
	public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

	public class Shader : Object
	{
		/// <summary>
		/// Every call gives a new Shader named after the argument, so a name that matches no shader
		/// still gives a shader in this stub, unlike Unity, whose Shader.Find returns null then.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader { get; set; }
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; name = source.name; props = new Dictionary<string, object>(source.props); }
		T Get<T>(string n, T def) { object v; return props.TryGetValue(n, out v) && v is T ? (T)v : def; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public void SetColor(string n, Color c) { props[n] = c; }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetFloat(string n, float f) { props[n] = f; }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetTexture(string n, Texture t) { props[n] = t; }
	}

	public class Renderer : Component
	{
		Material[] m_Shared = new Material[1];
		int m_InstancedBy;   // instance id of the renderer that made its own copies (an instantiated copy makes new ones)
		public bool enabled { get; set; } = true;
		public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
		public bool receiveShadows { get; set; } = true;
		public Material sharedMaterial
		{
			get { return m_Shared.Length > 0 ? m_Shared[0] : null; }
			set { m_Shared = m_Shared.Length == 0 ? new Material[1] : (Material[])m_Shared.Clone(); m_Shared[0] = value; m_InstancedBy = 0; }
		}
		public Material[] sharedMaterials { get { return (Material[])m_Shared.Clone(); } set { m_Shared = value != null ? (Material[])value.Clone() : new Material[0]; m_InstancedBy = 0; } }
		/// <summary>The renderer's own copy of its material, made on first access (as Unity does).</summary>
		public Material material { get { var m = materials; return m.Length > 0 ? m[0] : null; } set { sharedMaterial = value; m_InstancedBy = GetInstanceID(); } }
		public Material[] materials
		{
			get
			{
				if (m_InstancedBy != GetInstanceID())
				{
					var copy = new Material[m_Shared.Length];
					for (int i = 0; i < copy.Length; i++) copy[i] = m_Shared[i] != null ? new Material(m_Shared[i]) { name = m_Shared[i].name + " (Instance)" } : new Material();
					m_Shared = copy; m_InstancedBy = GetInstanceID();
				}
				return (Material[])m_Shared.Clone();
			}
			set { sharedMaterials = value; m_InstancedBy = GetInstanceID(); }
		}
	}

	public class MeshRenderer : Renderer { }

	public class Light : Behaviour
	{
		public Color color { get; set; } = Color.white;
		public LightShadows shadows { get; set; }
	}
}
