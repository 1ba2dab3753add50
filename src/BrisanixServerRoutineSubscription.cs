using System;
using System.Collections;
using UnityEngine;
using GameServer.Protocol;
using TALDAREN;

/// <summary>
/// Asks the server at intervals, while a player is logged in, for what came meanwhile (chats,
/// messages, room invitations) and hands the invitations to the listeners. A screen that must not
/// be disturbed sets updateInterrupt; ShutdownSubscription stops the asking for good.
/// </summary>
public class BrisanixServerRoutineSubscription : AutoSingletonMonoBehaviour<BrisanixServerRoutineSubscription>
{
	private const float subscriptionInterval = 10f;

	public bool updateInterrupt = false;

	public Action<int> onSubscriptionInvitedRoomNumContent;

	public Action<RoutineSubscription.InvitedRoom[]> onSubscriptionInvitedRoomContents;

	private bool isShutdown = false;
	private bool isInit = true;
	private RoutineSubscription.Request request = new RoutineSubscription.Request();

	private void Awake()
	{
		transform.parent = null;
		DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		StartCoroutine(SubscriptionCoroutine());
	}

	public void ShutdownSubscription()
	{
		isShutdown = true;
	}

	private IEnumerator SubscriptionCoroutine()
	{
		while (!isShutdown)
		{
			yield return new WaitForSeconds(subscriptionInterval);

			if (isShutdown || updateInterrupt || !UserSetting.isLogin() || BrisanixServiceManager.service == null)
			{
				continue;
			}

			bool isDone = false;
			BrisanixServiceManager.service.gsConnection.RoutineGet(isInit, request, (RoutineSubscription.Response response, AsyncRequestError err) =>
			{
				isDone = true;
				if (err != AsyncRequestError.None || response == null || isShutdown)
				{
					return;
				}
				isInit = false;
				if (onSubscriptionInvitedRoomNumContent != null)
				{
					onSubscriptionInvitedRoomNumContent(response.invited_room_num);
				}
				if (onSubscriptionInvitedRoomContents != null && response.invited_rooms != null)
				{
					onSubscriptionInvitedRoomContents(response.invited_rooms);
				}
			});

			while (!isDone && !isShutdown)
			{
				yield return null;
			}
		}
	}
}
