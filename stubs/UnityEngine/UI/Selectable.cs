// Stands in for the Unity engine's uGUI controls (Selectable, Button, Toggle, Slider): they keep values and fire their events when pressed or changed.
using System;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : MonoBehaviour
	{
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		public ButtonClickedEvent onClick = new ButtonClickedEvent();

		// How a run presses the button.
		public void Press()
		{
			if (isActiveAndEnabled)
			{
				onClick.Invoke();
			}
		}
	}

	public class Toggle : Selectable
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();

		bool state;

		public bool isOn
		{
			get { return state; }
			set
			{
				if (state == value)
				{
					return;
				}
				state = value;
				onValueChanged.Invoke(value);
			}
		}
	}

	public class Slider : Selectable
	{
		[Serializable]
		public class SliderEvent : UnityEvent<float>
		{
		}

		public SliderEvent onValueChanged = new SliderEvent();
		public float minValue;
		public float maxValue = 1f;

		float current;

		public float value
		{
			get { return current; }
			set
			{
				float next = Mathf.Clamp(value, minValue, maxValue);
				if (current == next)
				{
					return;
				}
				current = next;
				onValueChanged.Invoke(next);
			}
		}
	}
}
