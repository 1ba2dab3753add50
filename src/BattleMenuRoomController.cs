/*
 * Runs the cooperative battle room page. Both Open overloads set or clear the raid boss, open the
 * page and fill the member labels, and Update refreshes the labels every frame while the page is
 * open. Only the master client gets the start button, and the back button leaves Photon before the
 * page goes back.
 */
using System.Collections;
using UnityEngine;
using GameServer.Protocol;

/// <summary>
/// 協力バトルの部屋ページ。部屋に入ったメンバーを表示し、リーダーの開始ボタンでバトルを始める。
/// レイドボスに挑む時は Open(boss) でボスを渡す。
/// </summary>
public class BattleMenuRoomController : PageControllerBase<BattleMenuRoomController>
{
	/// <summary>挑むレイドボス (通常の協力バトルでは null)</summary>
	public RAID_BOSS_INFO raidBoss { get; private set; }

	public void Open(RAID_BOSS_INFO boss)
	{
		raidBoss = boss;
		useLabelControl = true;
		base.Open();
		UpdateMembers();
	}

	public override void Open()
	{
		raidBoss = null;
		useLabelControl = true;
		base.Open();
		UpdateMembers();
	}

	void Update()
	{
		if (isOpen)
		{
			UpdateMembers();
		}
	}

	/// <summary>メンバー名を "MemberLabel0".."MemberLabel3" に表示し、開始ボタンはリーダーだけに出す</summary>
	void UpdateMembers()
	{
		if (pageContainer == null)
		{
			return;
		}
		PhotonPlayer[] players = PhotonNetwork.playerList;
		for (int i = 0; i < BattleMenuManager.ROOM_MEMBER_MAX; i++)
		{
			// Slots past the player count get empty labels; e.g. with 2 players and
			// ROOM_MEMBER_MAX 4, labels 2 and 3 are blank.
			ChangeLabel("MemberLabel" + i, (players != null && i < players.Length) ? players[i].name : string.Empty);
		}
		SetActiveUIButtonObject("RoomStartButton", PhotonNetwork.isMasterClient);
	}

	public override void ClickButton(UIButton uiButton)
	{
		switch (uiButton.name)
		{
			case "RoomStartButton":
				// Master status is checked again at click time, so a press from a client that is
				// not master does nothing.
				if (PhotonNetwork.isMasterClient)
				{
					BattleMenuManager.GetInstance().CoopBattleStart();
				}
				break;

			case "RoomBackButton":
				StartCoroutine(Leave());
				break;
		}
	}

	/// <summary>部屋を出て前のページに戻る</summary>
	IEnumerator Leave()
	{
		// Back runs only after the disconnect coroutine has finished.
		yield return StartCoroutine(BattleMenuManager.GetInstance().DisconnectPhoton());
		Back();
	}
}
