// Stand-in for the Unity engine (UnityEngine.UI, Canvas): UI components hold their values; Toggle and Dropdown raise onValueChanged when their value changes; Button.onClick runs its listeners.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum HorizontalWrapMode { Wrap, Overflow }

	public class Canvas : Behaviour
	{
		protected internal override void OnAddedByEngine() { gameObject.EnsureRectTransform(); }
	}
}

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected internal override void OnAddedByEngine() { gameObject.EnsureRectTransform(); }
	}
}

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		Color m_Color = Color.white;
		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic { }

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		float m_FillAmount = 1f;
		Sprite m_Override;
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get { return m_Override != null ? m_Override : sprite; } set { m_Override = value; } }
		public Type type { get; set; }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		/// <summary>Sizes the RectTransform to the sprite's pixel size.</summary>
		public override void SetNativeSize()
		{
			var s = overrideSprite; var rt = rectTransform;
			// This stub copies the sprite rect straight into sizeDelta. Unity's Image also divides
			// the size by its pixels-per-unit scale and sets anchorMax to anchorMin before sizing.
			if (s != null && rt != null) rt.sizeDelta = new Vector2(s.rect.width, s.rect.height);
		}
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public class Text : MaskableGraphic
	{
		string m_Text = "";
		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public HorizontalWrapMode horizontalOverflow { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool m_IsOn;
		public Graphic graphic { get; set; }
		public ToggleEvent onValueChanged = new ToggleEvent();
		/// <summary>Setting a different value raises onValueChanged at once.</summary>
		public bool isOn
		{
			get { return m_IsOn; }
			set { if (m_IsOn == value) return; m_IsOn = value; onValueChanged.Invoke(value); }
		}
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text { get; set; }
			public Sprite image { get; set; }
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }
		List<OptionData> m_Options = new List<OptionData>();
		int m_Value;
		public Text captionText { get; set; }
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
		public List<OptionData> options { get { return m_Options; } set { m_Options = value ?? new List<OptionData>(); RefreshShownValue(); } }
		/// <summary>As in Unity: ignored while there are no options or when unchanged; clamped; raises onValueChanged.</summary>
		public int value
		{
			get { return m_Value; }
			set
			{
				if (value == m_Value || m_Options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
				RefreshShownValue();
				onValueChanged.Invoke(m_Value);
			}
		}
		public void RefreshShownValue()
		{
			// If the value is past the end of the list, for example value 2 after options is set
			// to a one-item list, this stub shows an empty caption. Unity clamps the index instead
			// and shows the last option.
			if (captionText != null) captionText.text = m_Value < m_Options.Count ? m_Options[m_Value].text ?? "" : "";
		}
		public void AddOptions(List<string> list) { foreach (var s in list) m_Options.Add(new OptionData(s)); RefreshShownValue(); }
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content { get; set; }
		public Vector2 velocity { get; set; }
	}
}
