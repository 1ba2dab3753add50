/*
 * Shakes the camera by offsetting QuaterViewCamera.swingPlusPos. SetCameraSwing loads a preset by
 * SwingType index or from a passed SwingCtrl, ignored while a swing runs; Update moves along the
 * normalized velocity by one sine cycle per time, repeating repeatCount times, then zeroes the
 * offset.
 */
using UnityEngine;

public class CameraSwingCtrl : MonoBehaviour
{
	public enum SwingType
	{
		NormalAttack,
		KnokBackType1,
		KnokBackType2,
		KnokBackType3,
		KnokBackType4,
		Critical,
		Max
	}

	[System.Serializable]
	public class SwingCtrl
	{
		public string name;

		public Vector3 velocity;

		public float time;

		public float length;

		public int repeatCount = 1;
	}

	/// <summary>
	/// Indexed by SwingType, one entry for each value before Max.
	/// </summary>
	public SwingCtrl[] swingCtrl = new SwingCtrl[6];

	private float moveLength;

	private Vector3 moveVector = Vector3.zero;

	private bool swingFlag;

	private float endTime;

	private float timerCount;

	private Vector3 moveValue;

	private Transform lookAtObjectBackUp;

	private QuaterViewCamera quaterViewCamera;

	private int count;

	private int repeatNum;

	public static CameraSwingCtrl instance = null;

	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			// A duplicate removes only this component, not its GameObject.
			UnityEngine.Object.Destroy(this);
		}
	}

	private void Start()
	{
		moveValue = Vector3.zero;
		quaterViewCamera = GetComponent<QuaterViewCamera>();
	}

	private void Update()
	{
		if (swingFlag)
		{
			// With time 0.2, at 0.05 the progress is 0.25, the angle is π/2 and the offset reaches
			// the full length; each cycle ends back near zero.
			float progress = timerCount / endTime;
			float angle = 360f * (Mathf.PI / 180f) * progress;
			moveValue = moveVector * (Mathf.Sin(angle) * moveLength);
			quaterViewCamera.swingPlusPos = moveValue;
			timerCount += Time.deltaTime;
			if (timerCount > endTime)
			{
				timerCount = 0f;
				count++;
				// A repeatCount of 0 or 1 both stop after the first cycle.
				if (repeatNum <= count)
				{
					swingFlag = false;
					count = 0;
					quaterViewCamera.swingPlusPos = Vector3.zero;
				}
			}
		}
	}

	public void SetCameraSwing(SwingType type)
	{
		if (!swingFlag)
		{
			int index = (int)type;
			// A preset whose time is 0 does nothing; the other overload rejects any time at or
			// below 0.
			if (swingCtrl[index].time != 0f)
			{
				moveVector = swingCtrl[index].velocity.normalized;
				moveLength = swingCtrl[index].length;
				endTime = swingCtrl[index].time;
				repeatNum = swingCtrl[index].repeatCount;
				swingFlag = true;
			}
		}
	}

	public void SetCameraSwing(SwingCtrl info)
	{
		if (!swingFlag && !(0f >= info.time))
		{
			moveVector = info.velocity.normalized;
			moveLength = info.length;
			endTime = info.time;
			repeatNum = info.repeatCount;
			swingFlag = true;
		}
	}
}
