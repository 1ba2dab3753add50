/*
 * Opens skill editing for a deck slot and handles the unequip-all and skill unlock/level-up
 * buttons. Each button runs a request coroutine on the detail page controller and then reopens the
 * deck so it shows the new state.
 */
using System.Collections;
using TALDAREN;
using Worker;

/// <summary>
/// スキル変更の基本ページ。デッキのスキル編集 (BrisanixEditSkill_EditSkillPage2Controller) を開き、
/// 全解除・スキル取得/レベルアップのボタンを受けてサーバーに送る。
/// </summary>
public class BrisanixEditSkill_EditSkillPageController : PageControllerBase<BrisanixEditSkill_EditSkillPageController>, BrisanixEditSkill_EditSkillPageInterface
{
	/// <summary>
	/// This stays 1 until OpenEditSkill sets it, and every reopen after a request uses this value.
	/// </summary>
	private int deckSlotID = 1;

	/// <summary>デッキ deckSlotId のスキル編集を開く</summary>
	public void OpenEditSkill(int deckSlotId)
	{
		this.deckSlotID = deckSlotId;
		Open();
		SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.OpenDeck(deckSlotId);
	}

	/// <summary>全解除: デッキのスキルスロットを全て空にして送り、編集ページを開き直す</summary>
	public void OnAllUneuipButtonClicked()
	{
		StartCoroutine(AllUnequip());
	}

	IEnumerator AllUnequip()
	{
		// A new int array is all zeros, one per slot, so every slot is sent empty.
		int[] slots = new int[BrisanixEditSkill_EditSkillPage2Controller.SKILL_SLOT_COUNT];
		yield return StartCoroutine(BrisanixEditSkill_EditSkillPage2Controller.RequestUpdateEquipSkill(deckSlotID, slots, null));
		SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.OpenDeck(deckSlotID);
	}

	/// <summary>レベル 0 のスキルは取得、それ以外はレベルアップ</summary>
	public void OnSkillupButtonClicked(int skillID, int skillLv)
	{
		SkillMaster skillInfo;
		// An unknown skill ID returns without sending any request.
		if (!WorkerMasterData.instance.skillMaster.TryGetValue(skillID, out skillInfo))
		{
			return;
		}
		StartCoroutine(Skillup(skillInfo, skillLv));
	}

	IEnumerator Skillup(SkillMaster skillInfo, int skillLv)
	{
		if (skillLv == 0)
		{
			yield return StartCoroutine(BrisanixEditSkill_EditSkillPage2Controller.RequestUnlockSkill(new SkillMaster[] { skillInfo }));
		}
		else
		{
			yield return StartCoroutine(BrisanixEditSkill_EditSkillPage2Controller.RequestLevelupSkill(skillInfo, null));
		}
		SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.OpenDeck(deckSlotID);
	}
}
