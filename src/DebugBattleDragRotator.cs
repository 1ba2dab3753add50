using UnityEngine;

/// <summary>
/// Lets the tester turn a character of the battle check scene by dragging across the screen, and
/// move it over the ground while moving is allowed.
/// </summary>
public class DebugBattleDragRotator : MonoBehaviour
{
	/// <summary>
	/// Dragging may move the character (the pixie, whose mover is added with it).
	/// </summary>
	public bool canMoveOperation = false;
	/// <summary>
	/// Dragging may turn the character.
	/// </summary>
	public bool canRotateOperation = true;
	/// <summary>
	/// While false (the move page is shown), dragging moves the character.
	/// </summary>
	public bool lockPosition = true;

	private Vector3 m_LastMousePosition;

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			m_LastMousePosition = Input.mousePosition;
			return;
		}
		if (!Input.GetMouseButton(0))
		{
			return;
		}
		Vector3 mouse = Input.mousePosition;
		Vector3 delta = mouse - m_LastMousePosition;
		m_LastMousePosition = mouse;

		if (canMoveOperation || !lockPosition)
		{
			Camera camera = Camera.main;
			if (null == camera)
			{
				return;
			}
			// 足元の高さの水平面上でマウスの指す位置に移す.
			Plane ground = new Plane(Vector3.up, transform.position);
			Ray ray = camera.ScreenPointToRay(mouse);
			float enter;
			if (ground.Raycast(ray, out enter))
			{
				transform.position = ray.GetPoint(enter);
			}
		}
		else if (canRotateOperation)
		{
			// 横方向 1 ピクセルで 1 度回す.
			Vector3 euler = transform.localEulerAngles;
			euler.y -= delta.x;
			transform.localEulerAngles = euler;
		}
	}
}
