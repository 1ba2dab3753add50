using GameServer.Protocol;

/// <summary>
/// プレゼントの詳細 (件名・日時・本文)
/// </summary>
public class BrisanixMessageContainerPresentDetail : BrisanixMessageContainerSectionLeaderDetail
{
	/// <summary>The present shown, which the page's get button takes</summary>
	public MessagesList.PresentHeader header { get; private set; }

	public void Setup(MessagesList.PresentHeader header)
	{
		this.header = header;
		if (headerBox != null)
		{
			headerBox.Setup(header.subject_text, header.created_at);
		}
		if (mainTextLabel != null)
		{
			mainTextLabel.text = header.body_text;
		}
	}
}
