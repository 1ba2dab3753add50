/*
 * Messages reach the list by two routes. PrioritySend sends an RPC that every client handles in
 * RecievedPriorityMessage, and the local methods call AddMessage directly. Both build the text
 * through Format, then AddMessage trims the list and redraws the label. Colours are split into
 * four floats for the RPC and rebuilt on receipt.
 */
using UnityEngine;
using System.Collections.Generic;
using TALDAREN;
using Worker;

/// <summary>
/// かんたんチャット: 戦闘中のお知らせ (スキル使用・ボス出現・撃破など) と定型文を画面のメッセージ欄に出す.
/// PrioritySend と SendPhrases は部屋の全員に、ShowPriorityMessageMySelf と ShowDieMessage は自分にだけ出す.
/// </summary>
[RequireComponent(typeof(PhotonView))]
public class SimpleChat : Photon.MonoBehaviour
{
	public static SimpleChat instance { get; private set; }

	public Color skillMessageTextColor = new Color(0.5f, 1.0f, 1.0f);
	public Color bossMessageTextColor = new Color(1.0f, 0.5f, 0.0f);
	public Color raidDieMessageTextColor = new Color(1.0f, 0.9f, 0.3f);
	public Color raidWarpTextColor = new Color(0.7f, 0.7f, 1.0f);
	public Color phraseTextColor = Color.white;
	public Color dieMessageTextColor = Color.red;

	/// <summary>メッセージ欄 (新しいものが下)</summary>
	public UILabel messageLabel;
	/// <summary>メッセージ欄に残す行数</summary>
	public int maxMessages = 5;

	private class Message
	{
		public string text;
		public Color color;
		public int priority;
	}

	private List<Message> messages = new List<Message>();

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		if (instance == this)
		{
			instance = null;
		}
	}

	/// <summary>部屋の全員にメッセージを出す. args は localize[i] が true のものを翻訳キーとして引く</summary>
	public void PrioritySend(string key, string[] args, bool[] localize, Color color, int priority)
	{
		// PhotonTargets.All includes the sender, so the sender's own line also arrives through the
		// RPC.
		RPCManager.RPC(photonView, "RecievedPriorityMessage", PhotonTargets.All, key, args, localize, color.r, color.g, color.b, color.a, priority);
	}

	[PunRPC]
	public void RecievedPriorityMessage(string key, string[] args, bool[] localize, float r, float g, float b, float a, int priority)
	{
		AddMessage(Format(key, args, localize), new Color(r, g, b, a), priority);
	}

	/// <summary>自分の画面にだけメッセージを出す</summary>
	public void ShowPriorityMessageMySelf(string key, string[] args, bool[] localize, Color color)
	{
		// Local messages use priority 1, so they outlast priority-0 phrases when the list
		// overflows.
		AddMessage(Format(key, args, localize), color, 1);
	}

	/// <summary>仲間が倒れたことを自分の画面に出す</summary>
	public void ShowDieMessage(string name)
	{
		ShowPriorityMessageMySelf("Defeat_Notice_001_001", new string[] { name }, new bool[] { false }, dieMessageTextColor);
	}

	/// <summary>定型文 1 を送る</summary>
	public void SendPhrases001()
	{
		SendPhrase(1);
	}

	/// <summary>定型文 2 を送る</summary>
	public void SendPhrases002()
	{
		SendPhrase(2);
	}

	private void SendPhrase(int chatId)
	{
		SimpleChatMaster master;
		if (WorkerMasterData.instance.simpleChatMaster.TryGetValue(chatId, out master))
		{
			// An unknown chat id sends nothing. Phrases carry no arguments and priority 0, so they
			// are the first dropped.
			PrioritySend(master.text_label, new string[0], new bool[0], phraseTextColor, 0);
		}
	}

	private static string Format(string key, string[] args, bool[] localize)
	{
		// A missing localize entry counts as false. With args {a, b} and localize {true}, a is
		// translated and b passes through unchanged.
		object[] values = new object[args != null ? args.Length : 0];
		for (int i = 0; i < values.Length; i++)
		{
			bool loc = localize != null && i < localize.Length && localize[i];
			values[i] = loc ? LocalizeManager.Get(args[i]) : args[i];
		}
		return LocalizeManager.Get(key, values);
	}

	private void AddMessage(string text, Color color, int priority)
	{
		messages.Add(new Message() { text = text, color = color, priority = priority });
		// 溢れたら優先度の低いものから、同じなら古いものから消す
		while (messages.Count > maxMessages)
		{
			// Picks the first entry with the lowest priority, which is the oldest among equals.
			// With priorities 1,0,0,1,1,0 and a limit of 5, index 1 goes. A new lowest-priority
			// message can be dropped at once.
			int remove = 0;
			for (int i = 1; i < messages.Count; i++)
			{
				if (messages[i].priority < messages[remove].priority)
				{
					remove = i;
				}
			}
			messages.RemoveAt(remove);
		}
		if (messageLabel != null)
		{
			var lines = new System.Text.StringBuilder();
			foreach (var m in messages)
			{
				// Color32 turns each channel into a byte for NGUI's [RRGGBB] tag, so (1, 1, 0)
				// becomes [FFFF00]. Alpha is not written.
				Color32 c = m.color;
				lines.AppendFormat("[{0:X2}{1:X2}{2:X2}]{3}[-]\n", c.r, c.g, c.b, m.text);
			}
			messageLabel.text = lines.ToString().TrimEnd('\n');
		}
	}
}
