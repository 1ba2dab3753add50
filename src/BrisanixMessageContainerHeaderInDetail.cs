/*
 * Fills a message detail's subject and date labels; either label may be left unset.
 */
using System;
using UnityEngine;

/// <summary>
/// メッセージボックスの詳細の上部 (件名と日時)
/// </summary>
public class BrisanixMessageContainerHeaderInDetail : MonoBehaviour
{
	public UILabel subjectLabel;
	public UILabel dateLabel;

	public void Setup(string subject, uint createdAt)
	{
		if (subjectLabel != null)
		{
			subjectLabel.text = subject;
		}
		if (dateLabel != null)
		{
			dateLabel.text = FormatTime(createdAt);
		}
	}

	/// <summary>サーバーの日時 (UNIX 秒) を表示用の文字列に</summary>
	public static string FormatTime(uint unixTime)
	{
		// Converts server UNIX seconds to the device's local time; "/" in the format is replaced
		// by the culture's date separator.
		return DateTimeOffset.FromUnixTimeSeconds(unixTime).LocalDateTime.ToString("yyyy/MM/dd HH:mm");
	}
}
