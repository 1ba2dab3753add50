/*
 * Chooses each frame between two map markers for a friend: an icon placed inside the floor map, or
 * a direction pointer outside it. Setup picks both sprites by the friend's number and initializes
 * both helpers. Update shows the inside icon when the two players share a camera floor or are
 * close, and otherwise shows the pointer.
 */
using UnityEngine;
using UnityEngine.UI;
using TALDAREN;

/// <summary>
/// 簡易マップ：プレイヤー位置管理クラス
/// </summary>
public class SimpleMap2Player : MonoBehaviour
{
	/// <summary>
	/// 箱庭の場合アイコンを載せる親
	/// </summary>
	[SerializeField]
	public SimpleMap2OutPlayer outPlayer;

	/// <summary>
	/// 箱庭のフロア内でのプレイヤーの位置
	/// </summary>
	[SerializeField]
	protected SimpleMap2InPlayer inPlayer;

	/// <summary>
	/// Actorの操作関数群へのアクセス口
	/// </summary>
	protected PlayerCtrl myCtrl;

	/// <summary>
	/// Actorの操作関数群へのアクセス口
	/// </summary>
	protected PlayerCtrl friendCtrl;

	/// <summary>
	/// 初期化済みか
	/// </summary>
	protected bool initialized;

	/// <summary>
	/// 初期化
	/// </summary>
	public virtual void Setup(PlayerCtrl my, PlayerCtrl friend, SimpleMap2 manager)
	{
		myCtrl = my;
		friendCtrl = friend;
		// E.g. num 2 selects the sprites ICON_OUT_2P and ICON_2P.
		int num = GameInfoBrisanix.instance.SearchMine(friend.ownerUserId);

		// マップ外プレイヤーの設定
		outPlayer.Setup(my, friend, manager.FindFromMapSpriteTank("ICON_OUT_" + num + "P"), manager.outPlayerIconParent);

		// マップ内プレイヤーの設定
		inPlayer.Setup(friend, manager.FindFromMapSpriteTank("ICON_" + num + "P"), manager.floorPicSize);

		initialized = true;
	}

	/// <summary>
	/// Function:Update
	/// </summary>
	protected virtual void Update()
	{
		if (!initialized) { return; }
		if (myCtrl == null || friendCtrl == null) { return; }

		if (IsDetailInFloor())
		{
			inPlayer.gameObject.SetActive(true);
			outPlayer.gameObject.SetActive(false);
		}
		else
		{
			inPlayer.gameObject.SetActive(false);
			outPlayer.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// ON/OFF
	/// </summary>
	public void SetActive(bool value)
	{
		gameObject.SetActive(value);

		// On enable only the pointer is switched here; the inside icon follows on the next Update.
		// On disable the pointer is hidden explicitly.
		if (value)
		{
			if (!initialized) { return; }
			if (myCtrl == null || friendCtrl == null) { return; }

			if (IsDetailInFloor())
			{
				outPlayer.gameObject.SetActive(false);
			}
			else
			{
				outPlayer.gameObject.SetActive(true);
			}
		}
		else
		{
			outPlayer.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// 自分と相手の位置がマップ内に表示するか判断する
	/// </summary>
	private bool IsDetailInFloor()
	{
		bool isSameFloor = myCtrl.onFloorOfCamera == friendCtrl.onFloorOfCamera;

		// 同じフロアにいない場合
		// 近い場合は同じフロアに表示する
		float RANGE = 20 - 1; // z判定が緩い感じになるから-1
		// RANGE is 19 world units; within it the friend counts as on the same floor, even across a
		// floor boundary.
		bool isNearFloor = Vector3.Distance(myCtrl.transform.position, friendCtrl.transform.position) < RANGE;

		return isSameFloor || isNearFloor;
	}
}
