using System.Collections;
using GameServer.Protocol;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// The message box page (news, presents, messages) opened from the room's message box button: opening it
/// loads the list of each of its tabs, and the present shown in the detail is taken with its get button.
/// </summary>
public class BrisanixMessageBoxPageController : PageControllerBase<BrisanixMessageBoxPageController>
{
	public override void Open()
	{
		base.Open();
		Reflesh();
	}

	private void Reflesh()
	{
		foreach (var section in pageContainer.GetComponentsInChildren<BrisanixMessageContainerSectionLeaderHeader>(true))
		{
			section.Reflesh();
		}
	}

	public override void ClickButton(UIButton uiButton)
	{
		switch (uiButton.name)
		{
			case "PresentGetButton":
				var detail = BrisanixMessageContainerManager.instance.showingDetailBox.GetComponent<BrisanixMessageContainerPresentDetail>();
				StartCoroutine(WaitPresentGet(detail.header));
				break;
		}
	}

	/// <summary>
	/// Takes one present: when the player can't hold it, the over dialog asks first (equipment and
	/// materials are then not taken); what the server hands over is added and the lists reload.
	/// </summary>
	private IEnumerator WaitPresentGet(MessagesList.PresentHeader present)
	{
		var presentType = (CommonDefine.PresentType)present.present_type;
		var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		bool isAccept = true;
		if (!playerData.IsCapablePresent(presentType, (uint)present.each_id, present.amount))
		{
			yield return StartCoroutine(BattleMenuRaidController.WaitOpenPresentOverDialog(presentType, accept => isAccept = accept));
		}
		if (!isAccept)
		{
			yield break;
		}

		bool finish = false;
		var request = new MessagesPresentGet.Request();
		request.id = present.id;
		request.time = (uint)Clock.instance.GetTime();
		BrisanixGameSystemManager.instance.StartLoadSpinner();
		BrisanixServiceManager.service.gsConnection.MessagesPresentGet(request, (response, err) =>
		{
			finish = true;
			BrisanixGameSystemManager.instance.StopLoadSpinner();
			if (err == AsyncRequestError.NoneError)
			{
				playerData.AddPresent(presentType, (uint)present.each_id, present.amount, response);
			}
		});
		while (!finish)
		{
			yield return null;
		}
		Reflesh();
	}
}
