/*
 * Controls room gates per player collider with Physics.IgnoreCollision. The gates of the room a
 * player enters stay solid for that player, while every other gate lets them through. Other
 * players are not affected.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// フロアの出入り口. プレイヤーが部屋に入ったら、その部屋の出入り口をそのプレイヤーに対して閉じる
/// </summary>
public class FloorGateCtrl : MonoBehaviour
{
	[Serializable]
	public class Gate
	{
		public int floorID;
		public Collider collider;
	}

	public List<Gate> gates = new List<Gate>();

	/// <summary>
	/// floorID の部屋の出入り口を player に対して閉じ、他の部屋の出入り口は通れるようにする
	/// </summary>
	public void RoomCloser(int floorID, Collider player)
	{
		foreach (Gate gate in gates)
		{
			if (gate.collider != null)
			{
				// The third argument is true for gates of other floors, so only the gates of
				// floorID still block this player. Several gates may share one floorID.
				Physics.IgnoreCollision(gate.collider, player, gate.floorID != floorID);
			}
		}
	}

	/// <summary>
	/// 観戦(死亡後のカメラ移動)用に全ての出入り口を開ける
	/// </summary>
	public void EnableAudience()
	{
		foreach (Gate gate in gates)
		{
			if (gate.collider != null)
			{
				// Disabling the collider opens the gate for every collider, unlike the per-player
				// ignore in RoomCloser.
				gate.collider.enabled = false;
			}
		}
	}
}
