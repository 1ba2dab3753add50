/*
 * Closes the my page screen and opens skill editing for the deck slot stored in the player data.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

public class BrisanixEditSkill_EditSkillPage2_OpenButton : MonoBehaviour {
	void OnClick() {
		SingletonMonoBehaviour<MyPageController>.instance.Close();
		int deckSlotId = ((BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData()).deck_slot_id;
		SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPageController>.instance.OpenEditSkill(deckSlotId);
	}
}
