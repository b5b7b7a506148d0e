// Stand-in for iTween (Bob Berkebile): each tween is an iTween component on its target that interpolates in Update, then calls oncomplete and removes itself.
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each tween is a component added to its target: Launch reads the Hashtable once, Update waits out
/// the delay, Prepare takes the start values, Apply sets the eased values each frame, and Complete
/// removes the component and sends oncomplete.
/// </summary>
public class iTween : MonoBehaviour
{
	/// <summary>
	/// Only seven of the real iTween's many ease types exist here, and an easetype string naming
	/// another makes the tween linear, since the failed Enum.TryParse in Launch writes the enum's
	/// first member.
	/// </summary>
	public enum EaseType { linear, easeInQuad, easeOutQuad, easeOutCubic, easeOutExpo, easeOutElastic, easeOutBounce }
	/// <summary>
	/// The real iTween also offers loop and pingPong; this stub reads no looptype key, so every
	/// tween here runs once.
	/// </summary>
	public enum LoopType { none }

	/// <summary>Kind of tween as iTween names it: "move", "scale", "rotate", "shake" or "color". A new tween stops an older one of the same type.</summary>
	public string type;
	/// <summary>"to", "from", "add", "rotation" or "fade".</summary>
	public string method;

	Hashtable args;
	float time = 1f, delay, elapsed;
	EaseType easeType = EaseType.easeOutExpo;
	bool isLocal, realTime, begun, done;
	Vector3[] points;
	Vector3 from, to;
	Quaternion baseRotation;
	Graphic[] graphics;
	Renderer[] renderers;
	float[] fromAlpha;
	/// <summary>
	/// The fixed seed makes every run shake alike, where the real iTween draws its offsets from
	/// UnityEngine.Random.
	/// </summary>
	static readonly System.Random shakeRandom = new System.Random(7);

	public static Hashtable Hash(params object[] args)
	{
		Hashtable h = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	/// <summary>Keys: position or x/y/z, or path (Vector3[]); islocal, time or speed, delay, easetype, oncomplete…</summary>
	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move", "to"); }
	/// <summary>Jumps to scale (or x/y/z) and returns to the current scale.</summary>
	public static void ScaleFrom(GameObject target, Hashtable args) { Launch(target, args, "scale", "from"); }
	public static void RotateAdd(GameObject target, Vector3 amount, float time) { Launch(target, Hash("amount", amount, "time", time), "rotate", "add"); }
	public static void ShakeRotation(GameObject target, Vector3 amount, float time) { ShakeRotation(target, Hash("amount", amount, "time", time)); }
	/// <summary>Random rotation of up to amount (degrees) that fades out over time; ends at the starting rotation.</summary>
	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, "shake", "rotation"); }
	/// <summary>Fades the alpha of the UI graphics and renderers of the target and its children to alpha.</summary>
	public static void FadeTo(GameObject target, Hashtable args) { Launch(target, args, "color", "fade"); }

	public static void Stop(GameObject target) { Stop(target, false); }

	public static void Stop(GameObject target, bool includechildren)
	{
		if (target == null) return;
		foreach (iTween tw in includechildren ? target.GetComponentsInChildren<iTween>(true) : target.GetComponents<iTween>()) tw.Kill();
	}

	static void Launch(GameObject target, Hashtable args, string type, string method)
	{
		if (target == null) return;
		foreach (iTween old in target.GetComponents<iTween>())
			if (old.type == type) old.Kill();
		iTween tw = target.AddComponent<iTween>();
		tw.type = type;
		tw.method = method;
		tw.args = args ?? new Hashtable();
		tw.time = tw.Num("time", 1f);
		tw.delay = tw.Num("delay", 0f);
		tw.isLocal = tw.args.Contains("islocal") && Convert.ToBoolean(tw.args["islocal"]);
		tw.realTime = tw.args.Contains("ignoretimescale") && Convert.ToBoolean(tw.args["ignoretimescale"]);
		object ease = tw.args["easetype"];
		if (ease is EaseType) tw.easeType = (EaseType)ease;
		else if (ease is string) Enum.TryParse((string)ease, true, out tw.easeType);
	}

	float Num(string key, float def) { return args.Contains(key) ? Convert.ToSingle(args[key]) : def; }

	Vector3 Given(string key, Vector3 current)
	{
		Vector3 v = args[key] is Vector3 ? (Vector3)args[key] : current;
		v.x = Num("x", v.x);
		v.y = Num("y", v.y);
		v.z = Num("z", v.z);
		return v;
	}

	void Update()
	{
		if (done) return;
		float dt = realTime ? Time.unscaledDeltaTime : Time.deltaTime;
		if (delay > 0f)
		{
			delay -= dt;
			return;
		}
		if (!begun)
		{
			begun = true;
			Prepare();
		}
		elapsed += dt;
		float t = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		Apply(t >= 1f ? 1f : Ease(easeType, t), t);
		if (t >= 1f) Complete();
	}

	void Prepare()
	{
		Transform tr = transform;
		switch (type)
		{
			case "move":
				Vector3 start = isLocal ? tr.localPosition : tr.position;
				Vector3[] path = args["path"] as Vector3[];
				// The path is followed in straight segments between its points, where the real
				// iTween moves along a curve through them.
				if (path != null)
				{
					points = new Vector3[path.Length + 1];
					points[0] = start;
					path.CopyTo(points, 1);
				}
				else points = new Vector3[] { start, Given("position", start) };
				if (args.Contains("speed") && Num("speed", 0f) > 0f) time = PathLength() / Num("speed", 1f);
				break;
			case "scale":
				Vector3 current = tr.localScale;
				Vector3 given = Given("scale", current);
				if (method == "from") { from = given; to = current; tr.localScale = given; }
				else { from = current; to = given; }
				break;
			case "rotate":
			case "shake":
				baseRotation = tr.localRotation;
				to = Given("amount", Vector3.zero);
				break;
			case "color":
				graphics = GetComponentsInChildren<Graphic>(true);
				renderers = GetComponentsInChildren<Renderer>(true);
				fromAlpha = new float[graphics.Length + renderers.Length];
				for (int i = 0; i < graphics.Length; i++) fromAlpha[i] = graphics[i].color.a;
				for (int i = 0; i < renderers.Length; i++) fromAlpha[graphics.Length + i] = renderers[i].material.color.a;
				to.x = Num("alpha", Num("amount", 0f));
				break;
		}
	}

	void Apply(float e, float t)
	{
		switch (type)
		{
			case "move":
				Vector3 p = PathPoint(e);
				if (isLocal) transform.localPosition = p; else transform.position = p;
				break;
			case "scale":
				transform.localScale = from + (to - from) * e;
				break;
			case "rotate":
				transform.localRotation = baseRotation * Quaternion.Euler(to * e);
				break;
			case "shake":
				Vector3 a = to * (1f - t);
				transform.localRotation = t >= 1f ? baseRotation : baseRotation * Quaternion.Euler(Jitter(a.x), Jitter(a.y), Jitter(a.z));
				break;
			case "color":
				for (int i = 0; i < graphics.Length; i++)
				{
					Color c = graphics[i].color;
					c.a = fromAlpha[i] + (to.x - fromAlpha[i]) * e;
					graphics[i].color = c;
				}
				for (int i = 0; i < renderers.Length; i++)
				{
					float a0 = fromAlpha[graphics.Length + i];
					Color c = renderers[i].material.color;
					c.a = a0 + (to.x - a0) * e;
					renderers[i].material.color = c;
				}
				break;
		}
	}

	static float Jitter(float amount) { return (float)(shakeRandom.NextDouble() * 2.0 - 1.0) * amount; }

	float PathLength()
	{
		float total = 0f;
		for (int i = 1; i < points.Length; i++) total += Vector3.Distance(points[i - 1], points[i]);
		return total;
	}

	/// <summary>The point at fraction e of the path's length (beyond the ends for e outside 0..1).</summary>
	Vector3 PathPoint(float e)
	{
		float d = e * PathLength();
		for (int i = 1; i < points.Length; i++)
		{
			float len = Vector3.Distance(points[i - 1], points[i]);
			if (d <= len || i == points.Length - 1)
				return len > 0f ? points[i - 1] + (points[i] - points[i - 1]) * (d / len) : points[i];
			d -= len;
		}
		return points[points.Length - 1];
	}

	void Complete()
	{
		done = true;
		Destroy(this);
		string name = args["oncomplete"] as string;
		if (string.IsNullOrEmpty(name)) return;
		GameObject receiver = args["oncompletetarget"] as GameObject;
		if (receiver == null) receiver = gameObject;
		receiver.SendMessage(name, args["oncompleteparams"], SendMessageOptions.DontRequireReceiver);
	}

	void Kill()
	{
		if (done) return;
		done = true;
		Destroy(this);
	}

	void OnDestroy()
	{
		// A shake stopped early leaves the object as it found it.
		if (type == "shake" && begun) transform.localRotation = baseRotation;
	}

	static float Ease(EaseType ease, float t)
	{
		switch (ease)
		{
			case EaseType.easeInQuad: return t * t;
			case EaseType.easeOutQuad: return t * (2f - t);
			case EaseType.easeOutCubic: { float u = 1f - t; return 1f - u * u * u; }
			case EaseType.easeOutExpo: return 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeOutElastic: return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t - 0.075f) * 2f * Mathf.PI / 0.3f) + 1f;
			case EaseType.easeOutBounce:
				const float k = 7.5625f;
				if (t < 1f / 2.75f) return k * t * t;
				if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
				if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
				t -= 2.625f / 2.75f;
				return k * t * t + 0.984375f;
			default: return t;
		}
	}
}
