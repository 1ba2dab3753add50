using System;
using System.Collections;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// Makes sure the player holds a cost before a command spends it. A shortage of gold, mana or
/// dark mana can be bought with gems once the player agrees in a dialog; a shortage of gems
/// cannot. The cost itself is left for the command to pay.
/// </summary>
public class BrisanixResourceCostProcess
{
	public enum Result
	{
		Success,
		Failed,
		Cancel,
		OK = Success,
		Succeed = Success,
		Sucess = Success,
		SUCCESS = Success,
		RESULT_SUCCESS = Success
	}

	public static BrisanixResourceCostProcess Create()
	{
		return new BrisanixResourceCostProcess();
	}

	/// <summary>As Exec(cost, callback); with pay set, a held cost is also paid here, locally.</summary>
	public IEnumerator Exec(Cost cost, bool pay, Action<Result> callback)
	{
		Result result = Result.Failed;
		yield return Exec(cost, (Result r) => { result = r; });
		if (result == Result.Success && pay && !LogicCost.Pay(cost))
		{
			result = Result.Failed;
		}
		callback(result);
	}

	public IEnumerator Exec(Cost cost, Action<Result> callback)
	{
		ShortageInfo shortage = LogicCost.GetShortageInfo(cost);
		if (shortage.value <= 0)
		{
			callback(Result.Success);
			yield break;
		}

		if (cost.type == ResourceType.Gem)
		{
			// Gems cannot be bought with gems: the player is told and nothing is spent.
			var notEnough = new BrisanixConfirmDialog(LocalizeManager.Get("Resources_Shortage_Title"), LocalizeManager.Get("Resources_Shortage_Gem", shortage.value), (Cost)null);
			yield return DialogManager.instance.Exec(notEnough, false, (string button) => { });
			callback(Result.Failed);
			yield break;
		}

		string pressed = null;
		var dialog = new BrisanixConfirmDialog(
			LocalizeManager.Get("Resources_Shortage_Title"),
			LocalizeManager.Get("Resources_Shortage_Exchange", shortage.value),
			new Cost(ResourceType.Gem, shortage.needGem));
		yield return DialogManager.instance.Exec(dialog, false, (string button) => { pressed = button; });

		if (pressed != "OKButton")
		{
			callback(Result.Cancel);
			yield break;
		}

		// Buys only what is missing; false when the gems are not enough.
		if (!LogicCost.Exchange(shortage.type, shortage.value))
		{
			callback(Result.Failed);
			yield break;
		}
		callback(Result.Success);
	}
}
