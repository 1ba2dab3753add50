// Stands in for the Unity engine's uGUI InputField, Dropdown and ScrollRect: they keep values and fire their events when changed.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
	public class InputField : Selectable
	{
		[Serializable]
		public class SubmitEvent : UnityEvent<string>
		{
		}

		public SubmitEvent onEndEdit = new SubmitEvent();
		/// <summary>
		/// A plain field: setting it raises no event, whereas Unity's InputField raises
		/// onValueChanged when its text is set.
		/// </summary>
		public string text = "";
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text;
		}

		[Serializable]
		public class DropdownEvent : UnityEvent<int>
		{
		}

		public List<OptionData> options = new List<OptionData>();
		public DropdownEvent onValueChanged = new DropdownEvent();

		int current;

		public int value
		{
			get { return current; }
			set
			{
				int next = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
				if (current == next)
				{
					return;
				}
				current = next;
				onValueChanged.Invoke(next);
			}
		}
	}

	[RequireComponent(typeof(RectTransform))]
	public class ScrollRect : MonoBehaviour
	{
		public float verticalNormalizedPosition;
	}
}
