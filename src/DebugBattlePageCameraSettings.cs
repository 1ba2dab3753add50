using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Camera page of the battle check: switches between the battle view and a view over the floors,
/// and moves the camera nearer or farther.
/// </summary>
public class DebugBattlePageCameraSettings : DebugBattlePageBase
{
	/// <summary>
	/// Distance and pitch of the view over the floors.
	/// </summary>
	private const float FLOOR_DISTANCE = 60.0f;
	private const float FLOOR_VERTICAL_ANGLE = 60.0f;
	/// <summary>
	/// Distance added or taken by one press of Near or Far.
	/// </summary>
	private const float DISTANCE_STEP = 1.0f;

	// The battle view kept while the floor view is shown.
	private static bool s_HasBattleView = false;
	private static float s_BattleDistance;
	private static float s_BattleVerticalAngle;
	private static float s_BattleFieldOfView;

	public DebugBattlePageCameraSettings() : base("DebugBattlePageScrollCommon.prefab")
	{
		behaviour.AddButton("Battle").onClick.AddListener(this.OnClickBattleButton);
		behaviour.AddButton("Floor").onClick.AddListener(this.OnClickFloorButton);
		behaviour.AddButton("Near").onClick.AddListener(() => { this.AddDistance(-DISTANCE_STEP); });
		behaviour.AddButton("Far").onClick.AddListener(() => { this.AddDistance(DISTANCE_STEP); });
	}

	public override string GetName()
	{
		return "カメラ設定.";
	}

	/// <summary>
	/// Looks at the floors from high above, keeping the battle view to restore later.
	/// </summary>
	public static void SetCameraAsFloor(Camera camera, QuaterViewCamera qvc)
	{
		if (null == qvc)
		{
			return;
		}
		if (!s_HasBattleView)
		{
			s_BattleDistance = qvc.distance;
			s_BattleVerticalAngle = qvc.verticalAngle;
			s_BattleFieldOfView = (null != camera) ? camera.fieldOfView : 0.0f;
			s_HasBattleView = true;
		}
		qvc.distance = FLOOR_DISTANCE;
		qvc.verticalAngle = FLOOR_VERTICAL_ANGLE;
	}

	/// <summary>
	/// Goes back to the view kept by SetCameraAsFloor.
	/// </summary>
	public static void SetCameraAsBattle(Camera camera, QuaterViewCamera qvc)
	{
		if (null == qvc || !s_HasBattleView)
		{
			return;
		}
		qvc.distance = s_BattleDistance;
		qvc.verticalAngle = s_BattleVerticalAngle;
		if (null != camera)
		{
			camera.fieldOfView = s_BattleFieldOfView;
		}
		s_HasBattleView = false;
	}

	private void OnClickBattleButton()
	{
		if (null == DebugBattleCheckOperator.instance) { return; }
		SetCameraAsBattle(DebugBattleCheckOperator.instance.camera, DebugBattleCheckOperator.instance.qvc);
	}

	private void OnClickFloorButton()
	{
		if (null == DebugBattleCheckOperator.instance) { return; }
		SetCameraAsFloor(DebugBattleCheckOperator.instance.camera, DebugBattleCheckOperator.instance.qvc);
	}

	private void AddDistance(float add)
	{
		if (null == DebugBattleCheckOperator.instance) { return; }
		if (null == DebugBattleCheckOperator.instance.qvc) { return; }
		QuaterViewCamera qvc = DebugBattleCheckOperator.instance.qvc;
		qvc.distance = Mathf.Max(0.0f, qvc.distance + add);
	}
}
