// Stands in for the Unity engine's EventSystems (EventSystem, BaseEventData, PointerEventData, RaycastResult, the pointer handler interfaces).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler
	{
	}

	public interface IPointerClickHandler : IEventSystemHandler
	{
		void OnPointerClick(PointerEventData eventData);
	}

	public interface IDragHandler : IEventSystemHandler
	{
		void OnDrag(PointerEventData eventData);
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
		}

		public GameObject selectedObject { get; set; }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem)
			: base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
	}

	public class EventSystem : MonoBehaviour
	{
		public static EventSystem current { get; set; }

		void OnEnable()
		{
			current = this;
		}

		// No graphic raycasters: nothing on screen is hit.
		public void RaycastAll(PointerEventData eventDataCurrent, List<RaycastResult> raycastResults)
		{
			raycastResults.Clear();
		}
	}
}
