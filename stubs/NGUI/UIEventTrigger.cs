// Stands in for NGUI's UIEventTrigger: runs delegate lists when its object is pressed or released.
using System.Collections.Generic;
using UnityEngine;

public class UIEventTrigger : MonoBehaviour
{
	public static UIEventTrigger current;

	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	void OnPress(bool pressed)
	{
		Run(pressed ? onPress : onRelease);
	}

	void Run(List<EventDelegate> list)
	{
		if (current != null || list == null)
		{
			return;
		}
		current = this;
		EventDelegate.Execute(list);
		current = null;
	}
}
