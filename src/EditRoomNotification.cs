/*
 * Shows a banner for each new room invitation from another user, one banner at a time. Start
 * registers the handler with the subscription. Each room id not seen before is recorded in shared
 * game info and gets its own coroutine, and the handle flag makes later coroutines wait until the
 * current banner has slid back out.
 */
using System.Collections;
using GameServer.Protocol;
using UnityEngine;

public class EditRoomNotification : MonoBehaviour
{
	bool handle;

	private void Start()
	{
		BrisanixServerRoutineSubscription.instance.onSubscriptionInvitedRoomContents = OnSubscriptionInvitedRoomContents;
	}

	private void OnSubscriptionInvitedRoomContents(RoutineSubscription.InvitedRoom[] rooms)
	{
		// チュートリアル中は呼ばれない
		if (!GameInfoBrisanix.instance.hasOpenedUnderAttackDialog)
			return;

		foreach (var room in rooms)
		{
			// 自分のだったらスキップ
			if (room.user_id == TALDAREN.UserSetting.userID)
				continue;

			// 通知したことあったらスキップ
			if (!GameInfoBrisanix.instance.hasNoticedInvitedRoomId.Exists(id => id == room.room_id))
			{
				GameInfoBrisanix.instance.hasNoticedInvitedRoomId.Add(room.room_id);
				StartCoroutine(InvitedRoomNotification(room));
			}
		}
	}

	IEnumerator InvitedRoomNotification(RoutineSubscription.InvitedRoom room)
	{
		while (handle)
			yield return null;
		
		handle = true;

		TALDAREN.NGUIBridge.ChangeLabel(this.gameObject, "PushNotificationsMessageLabel", TALDAREN.LocalizeManager.Get("CastleMenu_004_001", room.user_name));

		var tween = this.gameObject.GetComponent<TweenPosition>();
		tween.Play(true);

		// The banner stays for 3 seconds, then gets 0.5 seconds for the reverse tween before
		// handle is released to the next one.
		yield return new WaitForSeconds(3f);
		tween.Play(false);

		yield return new WaitForSeconds(0.5f);
		handle = false;
	}
}
