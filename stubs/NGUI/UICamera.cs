// Stands in for NGUI's UICamera (with the game's double-tap guard): hands press and click events to objects by SendMessage; a run presses a button with UICamera.Click.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public class MouseOrTouch
	{
		public Vector2 pos;
		public Vector2 delta;
		public GameObject current;
		public GameObject pressed;
		public int clickCount = 0;
	}

	public static List<UICamera> list = new List<UICamera>();

	public static GameObject fallThrough;
	public static GameObject hoveredObject;
	public static UICamera current;
	public static MouseOrTouch currentTouch;
	public static int currentTouchID = -100;

	// The game's guard against double taps: after a click, further clicks are refused for this many frames (0 = off).
	public static int brisanixOnClickIntervalFrame = 0;
	static int mLastClickFrame = int.MinValue / 2;

	static GameObject mSelected;

	public bool allowMultiTouch = true;

	public static GameObject selectedObject
	{
		get { return mSelected; }
		set
		{
			if (mSelected == value)
			{
				return;
			}
			GameObject before = mSelected;
			mSelected = value;
			if (before != null)
			{
				Notify(before, "OnSelect", false);
			}
			if (value != null)
			{
				Notify(value, "OnSelect", true);
			}
		}
	}

	public static Camera mainCamera
	{
		get
		{
			UICamera cam = eventHandler;
			return cam != null ? cam.GetComponent<Camera>() : null;
		}
	}

	public static UICamera eventHandler
	{
		get
		{
			foreach (UICamera cam in list)
			{
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy)
				{
					return cam;
				}
			}
			return null;
		}
	}

	protected virtual void OnEnable()
	{
		list.Add(this);
	}

	protected virtual void OnDisable()
	{
		list.Remove(this);
	}

	public bool BrisanixIsOnClickRestriction()
	{
		return IsClickRestricted();
	}

	static bool IsClickRestricted()
	{
		return brisanixOnClickIntervalFrame > 0 && Time.frameCount - mLastClickFrame < brisanixOnClickIntervalFrame;
	}

	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null && go.activeInHierarchy)
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}

	// Presses, releases and clicks the object as a tap would; refused while the double-tap guard holds.
	public static bool Click(GameObject go)
	{
		GameObject target = go != null ? go : fallThrough;
		if (target == null || !target.activeInHierarchy || IsClickRestricted())
		{
			return false;
		}
		BeginTouch(target);
		currentTouch.pressed = target;
		currentTouch.clickCount = 1;
		selectedObject = target;
		Notify(target, "OnPress", true);
		Notify(target, "OnPress", false);
		if (target.activeInHierarchy)
		{
			mLastClickFrame = Time.frameCount;
			Notify(target, "OnClick", null);
		}
		EndTouch();
		return true;
	}

	static void BeginTouch(GameObject target)
	{
		current = eventHandler;
		currentTouchID = -1;
		currentTouch = new MouseOrTouch();
		currentTouch.current = target;
		hoveredObject = target;
	}

	static void EndTouch()
	{
		currentTouch = null;
		currentTouchID = -100;
		current = null;
	}
}
