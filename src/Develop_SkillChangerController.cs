/*
 * Development page for changing a deck's active skills. Open checks that the prefab and both grids
 * are assigned and then forces both grids to reposition. ChangeActiveSkill writes a skill ID into
 * one slot of the current deck and sends the whole deck to the server with an equip request.
 * CloseCommon destroys the children of both grids and empties the button list. The two slot-number
 * helpers use 1-based numbers, where 0 means not found.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using TALDAREN;
using TALDAREN.Logic;

using GameServer.Protocol;

public class Develop_SkillChangerController : PageControllerBase<Develop_SkillChangerController>
{
    // フィールド
    public GameObject itemPrefab;
    public UIGrid gridContainer;
    public UIGrid gridContainer2;

    /// <summary>
    /// Cleared in CloseCommon.
    /// </summary>
    private List<ButtonDesc> aButton = new List<ButtonDesc>();

    // 空いているスロット番号を返す
    private int FindEmptyActiveSkillSlotNo(TALDAREN.Logic.LogicPlayerData.TmpBrisanixDecks deck)
    {
        int slotNo = 0;
        // Returns the 1-based number of the first 0 entry: {101, 0, 0, 0} gives 2. A full deck
        // gives 0.
        for (int activeSkillIdx = 0; activeSkillIdx < deck.active_skill_ids.Length; ++activeSkillIdx)
        {
            if (deck.active_skill_ids[activeSkillIdx] == 0)
            {
                slotNo = activeSkillIdx + 1;
                break;
            }
        }
        return slotNo;
    }

    // スロット番号を返す
    private int GetActiveSkillSlotNo(int skillID, TALDAREN.Logic.LogicPlayerData.TmpBrisanixDecks deck)
    {
        int slotNo = 0;
        // Same scan as above, but for a given skill ID: {101, 205, 0, 0} searched for 205 gives 2.
        for (int activeSkillIdx = 0; activeSkillIdx < deck.active_skill_ids.Length; ++activeSkillIdx)
        {
            if (deck.active_skill_ids[activeSkillIdx] == skillID)
            {
                slotNo = activeSkillIdx + 1;
                break;
            }
        }
        return slotNo;
    }

    // スキルボタン情報
    public class ButtonDesc
    {
        // メンバー
        public GameObject buttonObject { get; private set; }
        public int? activeSkillID = null;
        public int activeSkillLv = 0;

        // コンストラクタ
        private ButtonDesc()
        {
        }
        public ButtonDesc(Develop_SkillChangerController parent, GameObject buttonObject, bool isActiveSkill)
        {
            // Only the button object is stored; the other constructor arguments are not kept.
            this.buttonObject = buttonObject;
        }

        // ボタンが押された
        public void OnClick()
        {
        }
    }

    public override void Open()
    {
        base.Open();

        // Opens without repositioning if any inspector reference is missing.
        if (itemPrefab == null)
            return;
        if (gridContainer == null)
            return;
        if (gridContainer2 == null)
            return;

        // 強制Reposition
        gridContainer.repositionNow = true;
        gridContainer2.repositionNow = true;
    }

    // アクティブ・スキル変更
    public void ChangeActiveSkill(int skillID, int activeSkillSlotNo)
    {
        UserDecksEquip.Request request = new UserDecksEquip.Request();
        
        // 現在のデッキの情報を更新
        var player = LogicDataBase.instance.GetPlayerData();
        // deck_slot_id is 1-based, so deck 1 maps to index 0. An out-of-range index returns before
        // anything is changed or sent.
        var deckSlotIdx = player.deck_slot_id - 1;
        if (deckSlotIdx < 0 || deckSlotIdx >= player.brisanixDecks.Length)
            return;
        var deck = player.brisanixDecks[deckSlotIdx];
        // activeSkillSlotNo is 1-based like the helper results, so slot 2 writes index 1.
        var slotIdx = activeSkillSlotNo - 1;
        
        // The local deck is changed here, before the request is sent and regardless of the
        // server's reply.
        deck.active_skill_ids[slotIdx] = skillID;
        request.deck_slot_id = player.deck_slot_id;
        request.user_weapon_id = deck.user_weapon_id;
        request.hlm_user_armor_id = deck.hlm_user_armor_id;
        request.bda_user_armor_id = deck.bda_user_armor_id;
        request.glv_user_armor_id = deck.glv_user_armor_id;
        request.bts_user_armor_id = deck.bts_user_armor_id;
        request.user_accessory_id = deck.user_accessory_id;
        // The deck's own array is placed in the request, together with its unchanged equipment
        // IDs.
        request.active_skill_ids = deck.active_skill_ids;
        request.time = TALDAREN.Clock.instance.GetTime();

        BrisanixServiceManager.service.gsConnection.UserDecksEquip(request, (response, err) =>
        {
            // ダミー
        });
    }

    // コモンのUIリソースを削除
    protected override void CloseCommon()
    {
        // Each grid is cleared only if it is assigned.
        if (gridContainer != null)
        {
            foreach (Transform child in gridContainer.transform)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        if (gridContainer2 != null)
        {
            foreach (Transform child in gridContainer2.transform)
            {
                UnityEngine.Object.Destroy(child.gameObject);
            }
        }

        aButton.Clear();
    }
}
