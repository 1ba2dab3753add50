/*
 * Static helpers for the skill edit screen. They build and configure skill item objects, map skill
 * master data to sprite names and passive-skill display parameters, and send equip, level-up,
 * unlock and reset requests to the game server as coroutines. Each request coroutine yields once
 * per frame until the server callback sets its done flag. On success it updates local player,
 * skill or job data before invoking the caller's callback, so that callback already sees the new
 * state. The nested TmpSkillSlot holds a four-entry working copy of a deck's active skill IDs,
 * where zero marks an empty slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TALDAREN;
using TALDAREN.Logic;


using GameServer.Protocol;



/// <summary>
/// オブリームスキル変更ページャー
/// </summary>
public class BrisanixEditSkill_EditSkillPageManager : SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPageManager>
{
    // プレハブのスロットに入るアイテム名
    static public readonly string skillSlotItemName = "skill";

    // スキルアイテムプレハブのパス
    static private readonly string SkillItemContainerPrefabName = "Prefabs/UI/MyPage/EditSkill/SkillItemContainer";

    // コモンスキルスプライト名
    static Dictionary<BrisanixJobType, string> jobTypeToCommonSpriteNames = new Dictionary<BrisanixJobType, string>
    {
        { BrisanixJobType.Assasin, "weapon_twinsword_1" },
        { BrisanixJobType.Figter,  "weapon_longsword_1" },
        { BrisanixJobType.Archer,  "weapon_bow_1" },
        { BrisanixJobType.Sorcery, "weapon_staff_1" },
    };

    // パッシブスキルタイプ %% Effect Type
    static Dictionary<int, PassiveSkillParam> passiveSkillTypeTable = new Dictionary<int, PassiveSkillParam>
    {
        { 1, new PassiveSkillParam /* assasin */ { effectTypeTextLabel = "AboutUser_010_011", iconSpriteName = "Skl_210101" }},
        { 2, new PassiveSkillParam /* fighter */ { effectTypeTextLabel = "AboutUser_010_012", iconSpriteName = "Skl_210201" }},
        { 3, new PassiveSkillParam /* mage */    { effectTypeTextLabel = "AboutUser_010_009", iconSpriteName = "Skl_210202" }},
        { 4, new PassiveSkillParam /* archer */  { effectTypeTextLabel = "AboutUser_010_010", iconSpriteName = "Skl_210102" }},
        { 5, new PassiveSkillParam /* assasin */ { effectTypeTextLabel = "AboutUser_010_013", iconSpriteName = "Skl_210103" }},
        { 6, new PassiveSkillParam /* fighter */ { effectTypeTextLabel = "AboutUser_010_014", iconSpriteName = "Skl_210203" }},
        { 7, new PassiveSkillParam /* mage */    { effectTypeTextLabel = "AboutUser_010_011", iconSpriteName = "Skl_210204" }},
        { 8, new PassiveSkillParam /* archer */  { effectTypeTextLabel = "AboutUser_010_012", iconSpriteName = "Skl_210104" }},
        { 9, new PassiveSkillParam { effectTypeTextLabel = "AboutUser_010_015", iconSpriteName = "Skl_210301", valueType = PassiveSkillParam.ValueType.Percentage }},
        { 10, new PassiveSkillParam { effectTypeTextLabel = "AboutUser_010_017", iconSpriteName = "Skl_210202", valueType = PassiveSkillParam.ValueType.Percentage }},
        { 11, new PassiveSkillParam { effectTypeTextLabel = "AboutUser_010_016", iconSpriteName = "Skl_210102", valueType = PassiveSkillParam.ValueType.Second }},
    };

    // 基本親インターフェース
    public BrisanixEditSkill_EditSkillPageInterface baseInstance { get; set; }

    /// <summary>
    /// Start the loading spinner.
    /// </summary>
    static public void StartLoading()
    {
        BrisanixGameSystemManager.instance.StartLoadSpinner(true);
    }

    /// <summary>
    /// Stops the spinner started by StartLoading.
    /// </summary>
    static public void StopLoading()
    {
        BrisanixGameSystemManager.instance.StopLoadSpinner();
    }

    // ゲッター


    // 職業id取得
    static public int GetJobID(int type, int jobLv)
    {
        // Packs level and type into one number: type 3 at jobLv 2 gives 2 * 100 + 3 = 203. The
        // type sits in the last two digits, so the result is unambiguous only while type stays
        // below 100.
        return jobLv * 100 + type;
    }

    // スキル用アイテムを生成
    static public GameObject InstantiateSkillItemContainer()
    {
        // Loads the prefab by its Resources path and clones it on every call. The clone is
        // unconfigured until it is passed to InitSkillItemContainer.
        return UnityEngine.Object.Instantiate(
            Resources.Load<GameObject>(SkillItemContainerPrefabName)
        ) as GameObject;
    }

    // スキルアイテムコンテナを初期化する
    static public void InitSkillItemContainer(GameObject go, SkillMaster skillInfo, bool isInSlot, bool isPlayerJob)
    {
        // The object must already carry BrisanixEditSkill_SkillInfo, or the next line throws.
        var skillItemContainerInstance = go.GetComponent<BrisanixEditSkill_SkillInfo>();

        // The master record and its id are stored on the info component for both passive and
        // active skills.
        skillItemContainerInstance.masterInfo = skillInfo;
        skillItemContainerInstance.skillID = skillInfo.id;

        // Passive skills get no drag component; only the shared UpdateInfo call at the end applies
        // to them.
        if (skillInfo.skill_type == BrisanixSkillType.Passive)
        {
        }
        else if (skillInfo.skill_type == BrisanixSkillType.Active)
        {
            // Reuses an existing drag component or adds one, so initializing the same object twice
            // does not stack components.
            var activeSkillItemInstance  = go.GetComponent<BrisanixEditSkill_ActiveSkillItem>() ??
                go.AddComponent<BrisanixEditSkill_ActiveSkillItem>();

            // スキルスロット内のスキルの場合はドラッグデータをオリジナルにする
            if (isInSlot)
            {
                // Items already in a slot move themselves when dragged instead of spawning a copy,
                // and they are flagged as equipped.
                activeSkillItemInstance.cloneOnDrag = false;
                activeSkillItemInstance.restriction = UIDragDropItem.Restriction.None;

                activeSkillItemInstance.isEquip = true;

                go.name = BrisanixEditSkill_EditSkillPageManager.skillSlotItemName;
            }
            // スロット外の場合はクローンドラッグにする
            else
            {
                // Items outside the slots spawn a clone on drag, so the original entry stays where
                // it is.
                activeSkillItemInstance.cloneOnDrag = true;
                activeSkillItemInstance.restriction = UIDragDropItem.Restriction.None;
            }

            // プレイヤーの職業ではなかった場合はドラック不可
            activeSkillItemInstance.ForceIsDisableDrag(!isPlayerJob);
        }

        // スキル情報を更新
        skillItemContainerInstance.UpdateInfo(!isInSlot);
    }

    // スキルスロットに対して何かことがあった場合に送信
    static public IEnumerator RequestUpdateEquipSkill(int deckSlotID, int[] slots, Action<
        UserDecksEquip.Response, AsyncRequestError> callback)
    {
        // Set inside the server callback; the loop at the end keeps the coroutine running until
        // then, so a caller yielding on it resumes only after the response.
        bool isDone = false;

        var request = new UserDecksEquip.Request();

        // 指定デッキの情報を更新
        var player    = LogicDataBase.instance.GetPlayerData();
        // deckSlotID is converted to an array index through GetDeckIndex. This deck supplies the
        // equipment IDs for the request.
        var deck      = player.brisanixDecks[LogicPlayerData.GetDeckIndex(deckSlotID)];

        // The deck's current equipment is resent unchanged, so only the active skill IDs differ
        // from what the server already has.
        request.deck_slot_id       = deckSlotID;
        request.user_weapon_id     = deck.user_weapon_id;
        request.hlm_user_armor_id  = deck.hlm_user_armor_id;
        request.bda_user_armor_id  = deck.bda_user_armor_id;
        request.glv_user_armor_id  = deck.glv_user_armor_id;
        request.bts_user_armor_id  = deck.bts_user_armor_id;
        request.user_accessory_id  = deck.user_accessory_id;
        request.time               = Clock.instance.GetTime();
        // The caller's array itself goes into the request and is later passed to SetSkillSlot;
        // GetSlotsCopy yields a separate array for this purpose.
        request.active_skill_ids   = slots;

        BrisanixServiceManager.service.gsConnection.UserDecksEquip(request, (response, err) =>
        {
            // Local slots are written only on Success and before the callback runs; on any error
            // the local deck stays as it was.
            if (err == AsyncRequestError.Success)
            {
                var player2  = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
                player2.SetSkillSlot(slots, deckSlotID);
            }

            // コールバック送信
            if (callback != null)
                callback(response, err);
 
            isDone = true;
        });

        // Yields one frame per pass while the response is pending.
        while (isDone == false)
        {
            yield return null;
        }
    }

    // スキルのレベルアップを送信
    static public IEnumerator RequestLevelupSkill(SkillMaster skillInfo, Action<
        UserSkillsLevelup.Response, AsyncRequestError> callback)
    {
        bool isDone = false;

        var request = new UserSkillsLevelup.Request();

        // Only the skill id is sent; the level change is applied locally after the reply.
        request.skill_id = skillInfo.id;

        BrisanixServiceManager.service.gsConnection.UserSkillsLevelup(request, (response, err) =>
        {
            if (err == AsyncRequestError.Success)
            {
                // On success, the skill's level is raised locally first, and then job state is
                // recomputed.
                BrisanixSkillManager.instance.LvupSkill(skillInfo.id);
                BrisanixJobManager.instance.UpdateJobState();

            }

            // コールバック送信
            if (callback != null)
                callback(response, err);


            isDone = true;
        });

        while (isDone == false)
        {
            yield return null;
        }
    }

    // スキルの解放を送信
    static public IEnumerator RequestUnlockSkill(SkillMaster skillInfo, Action<
        UserSkillsUnlock.Response, AsyncRequestError> callback)
    {
        bool isDone = false;

        var request = new UserSkillsUnlock.Request();

        request.skill_id = skillInfo.id;

        BrisanixServiceManager.service.gsConnection.UserSkillsUnlock(request, (response, err) =>
        {
            if (err == AsyncRequestError.Success)
            {
                // Same order as level-up: the skill is unlocked locally, then job state is
                // refreshed, both before the callback.
                BrisanixSkillManager.instance.UnlockSkill(skillInfo.id);
                BrisanixJobManager.instance.UpdateJobState();
            }

            // コールバック送信
            if (callback != null)
                callback(response, err);


            isDone = true;
        });

        while (isDone == false)
        {
            yield return null;
        }
    }

    // 全スキルのリセットを送信
    static public IEnumerator RequestResetAllSkills(Action<
        UserSkillsReset.Response, AsyncRequestError> callback)
    {
        bool isDone = false;

        // The reset request is sent without setting any fields here.
        var request = new UserSkillsReset.Request();

        BrisanixServiceManager.service.gsConnection.UserSkillsReset(request, (response, err) =>
        {
            if (err == AsyncRequestError.Success)
            {
                // Clears skills, then resets skill points, then refreshes job state, all before
                // the caller is told.
                BrisanixSkillManager.instance.ResetAllSkills();
                ((BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData()).ResetSkillPoint();
                BrisanixJobManager.instance.UpdateJobState();
            }

            // コールバック送信
            if (callback != null)
                callback(response, err);


            isDone = true;
        });

        while (isDone == false)
        {
            yield return null;
        }
    }

    // コモンスキルsprite名取得
    static public string GetCommonJobSpriteNames(BrisanixJobType type)
    {
        // An unknown job type falls back to the Assasin entry, which the table contains, so a
        // missing key returns that sprite instead of throwing.
        return jobTypeToCommonSpriteNames.ContainsKey(type) ?
            jobTypeToCommonSpriteNames[type] : jobTypeToCommonSpriteNames[BrisanixJobType.Assasin];
    }

    // パッシブスキルのパラメータ
    static public PassiveSkillParam GetPassiveSkillParam(SkillMaster masterInfo)
    {
        // パッシブスキルに割り当てられているパラメータを取得する
        if (passiveSkillTypeTable.ContainsKey(masterInfo.passive_skill.type))
        {
            // Because PassiveSkillParam is a struct, the caller receives a copy and cannot alter
            // the table entry.
            return passiveSkillTypeTable[masterInfo.passive_skill.type];
        }

        // An unknown passive type gives a default struct: both strings are null and valueType is
        // Value.
        return new PassiveSkillParam { };
    }

    // スキルアイコン
    static public string GetSkillSpriteName(SkillMaster masterInfo)
    {
        // A null master record gets the empty-slot icon.
        if (masterInfo == null)
            return GetEmptySkillSpriteName();

        if (masterInfo.skill_type == BrisanixSkillType.Active)
        {
            // Active icons are built from the id, so id 110201 gives "Skl_110201".
            return "Skl_" + masterInfo.id;
        }
        else if (passiveSkillTypeTable.ContainsKey(masterInfo.passive_skill.type))
        {
            return passiveSkillTypeTable[masterInfo.passive_skill.type].iconSpriteName;
        }
        
        // A passive skill whose type is missing from the table also falls back to the empty icon.
        return GetEmptySkillSpriteName();
    }

    // 空のスキルアイコン
    static public string GetEmptySkillSpriteName()
    {
        return "Skl_Case";
    }

    /// <summary>
    /// 仮装備を行うスキルスロット
    /// </summary>
    public class TmpSkillSlot
    {
        // 仮置きアクティブスキルスロット
        private int[] tmpSlots = new int[4];

        // 仮置きアクティブスキルスロット
        int this[int i]
        {
            // Plain pass-through to the array; the indexer has no access modifier, so it is
            // private to this class.
            get { return tmpSlots[i]; }
            set { tmpSlots[i] = value; }
        }

        // 仮情報から初期化
        public void Init(int deckSlotID)
        {
            // The cast is needed for GetSkillSlot, which is called on the Brisanix player data.
            var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

            // スキル情報を最新に更新
            BrisanixJobManager.instance.UpdateJobState();

            // 現在の装着情報でスキルスロットを初期化する
            var activeSlot = playerData.GetSkillSlot(deckSlotID);
            // Copies entry by entry; any slot beyond activeSlot's length keeps its previous value.
            for (var i = 0; i < activeSlot.Length; i++)
            {
                tmpSlots[i] = activeSlot[i];
            }
        }

        // スロットに代入する
        public void SetSlot(int skillID, int slotID, Action changeCallback)
        {
            // 一つ以上スロットが代入された時の処理
            if (tmpSlots[slotID] > 0)
            {
                // The callback fires only when the target slot already held a skill (> 0), before
                // that skill is overwritten. An empty target produces no callback.
                if (changeCallback != null)
                    changeCallback();
            }

            // The write happens whether or not the slot was occupied.
            tmpSlots[slotID] = skillID;
        }

        // スロットを入れ替える
        public void SwapSlot(int skillID, int destSlotID, int srcSlotID, Action switchCallback)
        {
            // 一つ以上スロットが代入された時の処理
            if (tmpSlots[destSlotID] > 0)
            {
                // 引数で渡されたコールバックを呼ぶ
                if (switchCallback != null)
                {
                    // Called before the exchange, while dest still holds its old skill.
                    switchCallback();
                }

                // 交換を行う
                var swapedValue        = tmpSlots[destSlotID];
                // Example: dest holds 5, src holds 7, and skillID is 7. The swap gives dest 7 and
                // src 5, and the final write sets dest to 7 again.
                tmpSlots[destSlotID]   = tmpSlots[srcSlotID];
                tmpSlots[srcSlotID]    = swapedValue;
            }
                
            // 交換しなかった場合はスロットを空にする
            else
            {
                // When dest is empty, the source is cleared. Moving skill 7 from slot 0 to an
                // empty slot 2 ends as {0, _, 7, _}.
                tmpSlots[srcSlotID]    = 0;
            }

            // Runs after either branch, so dest holds skillID whatever was there before.
            tmpSlots[destSlotID] = skillID;
        }

        // 一つスキルスロットIDを取得する
        public int GetSlot(int idx)
        {
            // idx is 0-based (0 to 3), unlike the 1-based number returned by GetSlotNo.
            return tmpSlots[idx];
        }

        // 仮置きコピーのスキルスロットを取得する
        public int[] GetSlotsCopy()
        {
            // Clone returns a separate int array, so editing the copy leaves the working slots
            // unchanged.
            return (int[])tmpSlots.Clone();
        }

        // 一つ、スロットを開放する
        public void ResetSlot(int idx)
        {
            // Zero is the empty-slot marker that SetSlot and SwapSlot test with > 0.
            tmpSlots[idx] = 0;
        }

        // 全てのスロットを開放する
        public void ResetSlots()
        {
            // Replaces the array with four fresh zeros.
            tmpSlots = new int[4];
        }

        // スロットにあるスキルIDからスロットの番号を検索する。持っていない場合は0
        public int GetSlotNo(int skillID)
        {
            // The result is 1-based: {0, 12, 0, 0} searched for 12 returns 2, and 0 means not
            // found. Searching for 0 returns the number of the first empty slot.
            int result = 0;
            for (int i = 0; i < tmpSlots.Length; i++)
            {
                if (tmpSlots[i] == skillID)
                {
                    result = i + 1;
                    break;
                }
            }
            return result;
        }

        // スキルスロットがもし等しければTrue
        public bool IsEqualSlots(TmpSkillSlot o)
        {
            // Compares length, then each position in order, so the same skills in different slots
            // count as unequal.
            if (this.tmpSlots.Length != o.tmpSlots.Length)
            {
                return false;
            }
            for (int i = 0; i < this.tmpSlots.Length; ++i)
            {
                if (this.tmpSlots[i] != o.tmpSlots[i])
                {
                    return false;
                }
            }
            return true;
        }

    }

    // パッシブスキルパラメータ
    public struct PassiveSkillParam
    {
        // 種類テキストラベル
        public string effectTypeTextLabel;

        // アイコンスプライト名
        public string iconSpriteName;

        // どのような数値を返すか
        public ValueType valueType;

        // 値の型
        public enum ValueType
        {
            /// <summary>
            /// Value (0) is also what valueType holds when it is not set, as in table entries 1 to
            /// 8.
            /// </summary>
            Value = 0,
            Percentage,
            Second
        }
    }
}
