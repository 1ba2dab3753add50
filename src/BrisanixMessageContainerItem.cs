/*
 * One list row: Setup, called with a present header, shows it and keeps it. A click hands that
 * header to the nearest tab above the row, which shows its detail.
 */
using System;
using UnityEngine;
using GameServer.Protocol;

/// <summary>
/// メッセージボックスのリストの1行。見出しを表示し、押されると所属するタブに詳細を開かせる。
/// </summary>
public class BrisanixMessageContainerItem : MonoBehaviour
{
	public UILabel subjectLabel;
	public UILabel dateLabel;
	/// <summary>未読マーク</summary>
	public GameObject[] newMark;

	public string id { get; private set; }
	private MessagesList.Header header;

	/// <summary>プレゼントの見出しを表示 (SendMessage "Setup" で呼ばれる)</summary>
	public void Setup(MessagesList.PresentHeader presentHeader)
	{
		this.header = presentHeader;
		this.id = presentHeader.id;
		if (subjectLabel != null)
		{
			subjectLabel.text = presentHeader.subject_text;
		}
		if (dateLabel != null)
		{
			dateLabel.text = BrisanixMessageContainerHeaderInDetail.FormatTime(presentHeader.created_at);
		}
		if (newMark != null)
		{
			foreach (var mark in newMark)
			{
				// Every mark shows or hides together, following the header's is_new flag.
				mark.SetActive(presentHeader.is_new);
			}
		}
	}

	void OnClick()
	{
		// Clicks before Setup are ignored.
		if (header == null)
		{
			return;
		}
		var section = NGUITools.FindInParents<BrisanixMessageContainerSectionLeaderHeader>(gameObject);
		if (section != null)
		{
			section.ShowDetail(header);
		}
	}
}
