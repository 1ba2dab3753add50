/*
 * A coroutine that reports exactly one Result through the callback on each way out. Cancel comes
 * from the dialog or the purchase step, Failed from the purchase or the command, and Success only
 * when the quick-finish command reports success.
 */
using System;
using System.Collections;
using TALDAREN;
using TALDAREN.Logic;

/// <summary>
/// ジェムを払って施設の作業 (建設・強化など) をすぐに終わらせる手続き。
/// 確認 (isConfirm) → 不足分の購入 (BrisanixResourceCostProcess) → 即時完了コマンド の順。
/// </summary>
public class QuickFinishProcess
{
	public enum Result
	{
		Success,
		Failed,
		Cancel,
	}

	public static QuickFinishProcess Create()
	{
		return new QuickFinishProcess();
	}

	public IEnumerator Exec(LogicUnit unit, Cost cost, bool isConfirm, Action<Result> callback)
	{
		if (isConfirm)
		{
			string pressed = null;
			var dialog = new BrisanixConfirmDialog(
				LocalizeManager.Get("QuickFinish_Title"),
				LocalizeManager.Get("QuickFinish_Message", cost.value),
				cost);
			yield return DialogManager.instance.Exec(dialog, false, (string button) => { pressed = button; });
			// Any button other than OKButton counts as Cancel. This includes a dialog closed
			// without a press, where pressed stays null.
			if (pressed != "OKButton")
			{
				callback(Result.Cancel);
				yield break;
			}
		}

		// Starts as Failed, so a purchase step that never calls back counts as a failure.
		BrisanixResourceCostProcess.Result costResult = BrisanixResourceCostProcess.Result.Failed;
		yield return BrisanixResourceCostProcess.Create().Exec(cost, (BrisanixResourceCostProcess.Result r) => { costResult = r; });
		if (costResult != BrisanixResourceCostProcess.Result.Success)
		{
			callback(costResult == BrisanixResourceCostProcess.Result.Cancel ? Result.Cancel : Result.Failed);
			yield break;
		}

		bool finished = false;
		yield return BrisanixCommandManager.instance.StartCoroutine(BrisanixCommandManager.instance.QuickFinish(unit, (bool isSuccess) => { finished = isSuccess; }));
		callback(finished ? Result.Success : Result.Failed);
	}
}
