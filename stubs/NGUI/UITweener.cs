// Stand-in for NGUI (Tasharen Entertainment): UITweener and the Tween* components; they interpolate their target over time in Update.
using UnityEngine;
using UnityEngine.UI;

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;

	bool started;
	float startTime;
	float factor;
	float direction = 1f;

	float Now { get { return ignoreTimeScale ? Time.realtimeSinceStartup : Time.time; } }

	void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!started)
		{
			started = true;
			startTime = Now + delay;
		}
		if (Now < startTime) return;

		factor += direction * (duration > 0f ? 1f / duration : 1000f) * delta;
		if (style == Style.Loop)
		{
			if (factor > 1f) factor -= Mathf.Floor(factor);
		}
		else if (style == Style.PingPong)
		{
			if (factor > 1f) { factor = 1f - (factor - Mathf.Floor(factor)); direction = -direction; }
			else if (factor < 0f) { factor = -factor; factor -= Mathf.Floor(factor); direction = -direction; }
		}
		if (style == Style.Once && (factor > 1f || factor < 0f))
		{
			factor = Mathf.Clamp01(factor);
			Sample(factor, true);
			// A finished Once tween only disables itself here; NGUI also runs the tweener's
			// onFinished delegates at this point, and this stub has none.
			enabled = false;
		}
		else Sample(factor, false);
	}

	/// <summary>Applies the eased factor to the target.</summary>
	public void Sample(float f, bool isFinished)
	{
		f = Mathf.Clamp01(f);
		float v = f;
		switch (method)
		{
			case Method.EaseIn: v = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - f)); break;
			case Method.EaseOut: v = Mathf.Sin(0.5f * Mathf.PI * f); break;
			case Method.EaseInOut: v = 0.5f - 0.5f * Mathf.Cos(Mathf.PI * f); break;
			case Method.BounceIn: v = 1f - Bounce(1f - f); break;
			case Method.BounceOut: v = Bounce(f); break;
		}
		// The eased value goes straight to OnUpdate; NGUI first passes it through the tweener's
		// animationCurve, which this stub does not have.
		OnUpdate(v, isFinished);
	}

	/// <summary>Arrives at 1 with decreasing bounces.</summary>
	static float Bounce(float t)
	{
		const float k = 7.5625f;
		if (t < 1f / 2.75f) return k * t * t;
		if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
		if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
		t -= 2.625f / 2.75f;
		return k * t * t + 0.984375f;
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	public void Play(bool forward)
	{
		direction = forward ? 1f : -1f;
		enabled = true;
	}

	/// <summary>Goes back to the start of the current direction and restarts the delay.</summary>
	public void ResetToBeginning()
	{
		started = false;
		factor = direction < 0f ? 1f : 0f;
		Sample(factor, false);
	}

	/// <summary>Gets or adds T on go and restarts it from 0 over duration, once.</summary>
	public static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T comp = go.GetComponent<T>();
		if (comp == null) comp = go.AddComponent<T>();
		comp.started = false;
		comp.duration = duration;
		comp.factor = 0f;
		comp.direction = 1f;
		comp.style = Style.Once;
		comp.enabled = true;
		return comp;
	}

	/// <summary>Finishes at once when duration is 0, as NGUI does.</summary>
	protected static T Finish<T>(T comp, float duration) where T : UITweener
	{
		if (duration <= 0f)
		{
			comp.Sample(1f, true);
			comp.enabled = false;
		}
		return comp;
	}

	// UI targets of colour and alpha: a Unity UI Graphic or an NGUI widget on the same object.
	protected Color TargetColor
	{
		get
		{
			Graphic g = GetComponent<Graphic>();
			if (g != null) return g.color;
			UIWidget w = GetComponent<UIWidget>();
			return w != null ? w.color : Color.white;
		}
		set
		{
			Graphic g = GetComponent<Graphic>();
			if (g != null) g.color = value;
			UIWidget w = GetComponent<UIWidget>();
			if (w != null) w.color = value;
		}
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float f, bool isFinished) { value = from + (to - from) * f; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale comp = Begin<TweenScale>(go, duration);
		comp.from = comp.value;
		comp.to = scale;
		return Finish(comp, duration);
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float f, bool isFinished) { value = from + (to - from) * f; }

	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = Begin<TweenPosition>(go, duration);
		comp.from = comp.value;
		comp.to = pos;
		return Finish(comp, duration);
	}
}

public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate(float f, bool isFinished) { value = Quaternion.Euler(from + (to - from) * f); }

	public static TweenRotation Begin(GameObject go, float duration, Quaternion rot)
	{
		TweenRotation comp = Begin<TweenRotation>(go, duration);
		comp.from = comp.value.eulerAngles;
		comp.to = rot.eulerAngles;
		return Finish(comp, duration);
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get { return TargetColor.a; }
		set { Color c = TargetColor; c.a = value; TargetColor = c; }
	}

	protected override void OnUpdate(float f, bool isFinished) { value = Mathf.Lerp(from, to, f); }

	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha comp = Begin<TweenAlpha>(go, duration);
		comp.from = comp.value;
		comp.to = alpha;
		return Finish(comp, duration);
	}
}

public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value { get { return TargetColor; } set { TargetColor = value; } }

	protected override void OnUpdate(float f, bool isFinished) { value = Color.Lerp(from, to, f); }
}
