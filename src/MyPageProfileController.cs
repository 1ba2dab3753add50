/*
 * Open resets the labels, starts the load spinner and sends one status request. The callback stops
 * the spinner and fills the labels only if the page is still open for the same user. ClickButton
 * picks the close or back action by button name.
 */
using TALDAREN;
using GameServer.Protocol;

/// <summary>
/// プレイヤーのプロフィールページ。ユーザーIDで相手のステータスをサーバーに求め、名前・レベル・ギルドを出す。
/// </summary>
public class MyPageProfileController : PageControllerBase<MyPageProfileController>
{
	/// <summary>表示中のユーザーID</summary>
	public string userId { get; private set; }
	/// <summary>最後に受け取った相手のステータス</summary>
	public PlayersTargetStatus.Response status { get; private set; }

	public void Open(string userId)
	{
		this.userId = userId;
		// Cleared so that code reading status does not see the previous user's data while the new
		// request is pending.
		this.status = null;
		useLabelControl = true;
		base.Open();
		ChangeLabel("ProfileNameLabel", string.Empty);
		ChangeLabel("ProfileLvLabel", string.Empty);
		ChangeLabel("ProfileGuildLabel", string.Empty);

		var request = new PlayersTargetStatus.Request();
		request.target_user_id = userId;
		BrisanixGameSystemManager.instance.StartLoadSpinner();
		BrisanixServiceManager.service.gsConnection.PlayersTargetStatus(request, (response, err) => {
			// The spinner is stopped before the checks, so it also stops for a failed or dropped
			// reply.
			BrisanixGameSystemManager.instance.StopLoadSpinner();
			// 閉じた後や別のユーザーを開き直した後に届いた応答は捨てる
			if (err != AsyncRequestError.None || response == null || this.userId != userId || !isOpen)
			{
				return;
			}
			// Assigned only after the checks pass, so status always belongs to the user now shown.
			status = response;
			ChangeLabel("ProfileNameLabel", response.name);
			ChangeLabel("ProfileLvLabel", response.status != null ? response.status.lv.ToString() : string.Empty);
			ChangeLabel("ProfileGuildLabel", response.guild != null ? response.guild.name : string.Empty);
		});
	}

	public override void ClickButton(UIButton uiButton)
	{
		switch (uiButton.name)
		{
			case "ProfileCloseButton":
				Close();
				break;
			case "ProfileBackButton":
				Back();
				break;
		}
	}
}
