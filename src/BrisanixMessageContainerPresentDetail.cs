using GameServer.Protocol;

/// <summary>
/// プレゼントの詳細 (件名・日時・本文)
/// </summary>
public class BrisanixMessageContainerPresentDetail : BrisanixMessageContainerSectionLeaderDetail
{
	public void Setup(MessagesList.PresentHeader header)
	{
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
