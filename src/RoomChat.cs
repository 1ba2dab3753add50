/*
 * Registers itself as the static instance on Awake. Each received message is appended in arrival
 * order, and nothing here removes messages.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// バトルルームのチャット: RPCManager が受けた部屋のチャット発言をためておく
/// (送る側は src に無く、値の並びは RPCManager の受け取り順のまま)
/// </summary>
public class RoomChat : MonoBehaviour
{
	public class Message
	{
		public string userId;
		public string userName;
		public uint leagueId;
		public string guildId;
		public string guildName;
		public uint createdAt;
		public uint id;
		public string bodyText;
	}

	public static RoomChat instance { get; private set; }

	public List<Message> messages = new List<Message>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		// Only clears the static reference if it still points here, so a destroyed older copy
		// cannot clear a newer instance.
		if (instance == this)
		{
			instance = null;
		}
	}

	public void RecievedChatMessage(string userId, string userName, uint leagueId, string guildId, string guildName, uint createdAt, uint id, string bodyText)
	{
		messages.Add(new Message()
		{
			userId = userId,
			userName = userName,
			leagueId = leagueId,
			guildId = guildId,
			guildName = guildName,
			createdAt = createdAt,
			id = id,
			bodyText = bodyText,
		});
	}
}
