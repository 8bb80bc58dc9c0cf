// Stand-in of the Unity engine for headless runs: UnityEngine.UI Selectable, Button, Toggle, Slider, InputField.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public partial class Selectable : UIBehaviour
	{
		public bool interactable = true;

		public virtual bool IsInteractable()
		{
			// Only the field counts in this stub, unlike Unity, which also turns a Selectable off
			// when a parent CanvasGroup disallows interaction.
			return interactable;
		}
	}

	public partial class Button : Selectable
	{
		[Serializable]
		public partial class ButtonClickedEvent : UnityEvent { }

		public ButtonClickedEvent onClick = new ButtonClickedEvent();
	}

	public partial class Toggle : Selectable
	{
		/// <summary>
		/// A plain field in this stub, so setting it fires no event, unlike Unity's isOn property,
		/// which invokes onValueChanged.
		/// </summary>
		public bool isOn;
	}

	public partial class Slider : Selectable
	{
		[Serializable]
		public partial class SliderEvent : UnityEvent<float> { }

		public SliderEvent onValueChanged = new SliderEvent();
		float m_MinValue, m_MaxValue = 1f, m_Value;

		public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
		public float value { get { return m_Value; } set { Set(value); } }

		void Set(float input)
		{
			float v = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
			if (m_Value == v) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public partial class InputField : Selectable
	{
		[Serializable]
		public partial class SubmitEvent : UnityEvent<string> { }

		public SubmitEvent onEndEdit = new SubmitEvent();
		string m_Text = "";

		public string text
		{
			get { return m_Text; }
			set { m_Text = value ?? ""; }
		}
	}
}
