/*
 * Drives the magic lab page for the lab selected in BrisanixMagicLabManager. Creating runs the
 * cost process and then the refine command, cancelling sends the cancel command, and each ends by
 * refreshing the page's buttons.
 */
using System.Collections;
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// 魔法工房のページ。呪文の作成・作成の取り消しを受けてコマンドを送り、ページ内のボタンを更新する。
/// </summary>
public class BrisanixMagicLab_PageController : PageControllerBase<BrisanixMagicLab_PageController>
{
	public override void Open()
	{
		base.Open();
		Refresh();
	}

	public void OnCreateSpellButtonClicked(int spellID)
	{
		// Cost is not checked here; the cost process in CreateSpell handles it.
		if (BrisanixMagicLabManager.instance.CheckCreateSpell(spellID) != BrisanixMagicLabManager.CreateCheckResult.OK)
		{
			return;
		}
		StartCoroutine(CreateSpell(spellID));
	}

	IEnumerator CreateSpell(int spellID)
	{
		BrisanixLogicSpellInfo spellInfo = LogicDataBase.instance.GetSpellInfo(spellID);
		BrisanixResourceCostProcess.Result costResult = BrisanixResourceCostProcess.Result.Failed;
		yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(new Cost(spellInfo.refine_cost_type, spellInfo.refine_cost), (BrisanixResourceCostProcess.Result r) => { costResult = r; }));
		// Any result but Success stops before a command is sent.
		if (costResult != BrisanixResourceCostProcess.Result.Success)
		{
			yield break;
		}
		// The page refreshes whether or not the command succeeded.
		yield return StartCoroutine(BrisanixCommandManager.instance.RefineSpell(BrisanixMagicLabManager.instance.currentUnit, spellID, (bool isSuccess) => { Refresh(); }));
	}

	public void OnCancelButtonClicked(int spellID)
	{
		StartCoroutine(BrisanixCommandManager.instance.RefineCancelSpell(BrisanixMagicLabManager.instance.currentUnit, spellID, (bool isSuccess) => { Refresh(); }));
	}

	/// <summary>ページ内の呪文ボタンを描き直す</summary>
	void Refresh()
	{
		if (pageContainer != null)
		{
			// DontRequireReceiver lets children without a Refresh method be skipped without error.
			pageContainer.BroadcastMessage("Refresh", SendMessageOptions.DontRequireReceiver);
		}
	}
}
