/*
 * Builds the equipment and skill description that PlayerGen needs to spawn a character model,
 * either from a deck plus player data or from a server status response. It also provides a UI
 * button that turns single-finger horizontal drags into Y-axis rotation of a model. The
 * MakeCharacterView methods find a PlayerGen in the scene when none is passed, fill the
 * description through GetEquipmentsDesc, then call SpawnMyPlayer. ManipulateAreaButton moves from
 * None to Pressed on press and to Manipulating on drag, and Update applies per-frame deltas only
 * while in Manipulating.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;
using TALDAREN.Network;
using TALDAREN.Network.CommonResponse;
using Worker;
using static GameServer.Protocol.PlayersStatus.Response;

public static class CharacterViewHelper
{
    /// <summary>
    /// Looks up each equipped item by its deck id, then fills skillInfo slots in deck order. When
    /// mySelf is true, skill levels come from BrisanixSkillManager; otherwise they come from
    /// playerdata.skills.
    /// </summary>
    public static PlayerGen.EquipmentsDesc GetEquipmentsDesc(BrisanixLogicPlayerData playerdata, LogicPlayerData.TmpBrisanixDecks deck, bool mySelf)
    {
        var equipments = new PlayerGen.EquipmentsDesc();

        equipments.weapon = playerdata.brisanixEquipments.GetEquipInfo(deck.user_weapon_id);
        equipments.hlm = playerdata.brisanixEquipments.GetEquipInfo(deck.hlm_user_armor_id);
        equipments.bda = playerdata.brisanixEquipments.GetEquipInfo(deck.bda_user_armor_id);
        equipments.glv = playerdata.brisanixEquipments.GetEquipInfo(deck.glv_user_armor_id);
        equipments.bts = playerdata.brisanixEquipments.GetEquipInfo(deck.bts_user_armor_id);
        equipments.acs = playerdata.brisanixEquipments.GetEquipInfo(deck.user_accessory_id);

        if (deck.active_skill_ids != null)
        {
            // count advances for every id, including ids missing from skillMaster, so each skill
            // keeps its deck position. For example, ids {5, 99, 7} with 99 unknown fill slots 0
            // and 2 and leave slot 1 untouched. skillInfo must have at least as many slots as
            // active_skill_ids.
            int count = 0;
            foreach (int skillId in deck.active_skill_ids)
            {
                SkillMaster skillMaster = null;
                WorkerMasterData.instance.skillMaster.TryGetValue(skillId, out skillMaster);

                if (skillMaster != null)
                {
                    equipments.skillInfo[count].id = skillId;

                    // If no matching skill is found, lv keeps whatever value the slot already
                    // held.
                    if (mySelf)
                    {
                        foreach (SkillMaster mySkillMaster in BrisanixSkillManager.instance.GetAllSkillInfo())
                        {
                            if (mySkillMaster.id == skillMaster.id)
                            {
                                equipments.skillInfo[count].lv = BrisanixSkillManager.instance.GetSkillLv(mySkillMaster.id);
                                break;
                            }
                        }
                    }
                    else
                    {
                        foreach (Skill skill in playerdata.skills)
                        {
                            if (skill.skill_id == skillMaster.id)
                            {
                                equipments.skillInfo[count].lv = skill.lv;
                                break;
                            }
                        }
                    }
                }

                ++count;
            }
        }

        return equipments;
    }
    /// <summary>
    /// Copies the six equipment infos straight from the status response; skillInfo is left as the
    /// constructor created it.
    /// </summary>
    public static PlayerGen.EquipmentsDesc GetEquipmentsDesc(TARGET_PLAYER_STATUS status)
    {
        var equipments = new PlayerGen.EquipmentsDesc();

        equipments.weapon = status.equipments.wpn_info;
        equipments.hlm = status.equipments.hlm_info;
        equipments.bda = status.equipments.bda_info;
        equipments.glv = status.equipments.glv_info;
        equipments.bts = status.equipments.bts_info;
        equipments.acs = status.equipments.acs_info;

        return equipments;
    }

    /// <summary>
    /// Passes mySelf as false, so skill levels come from the player's own skill list, and also
    /// hands that full list to SpawnMyPlayer.
    /// </summary>
    public static void MakeCharacterView(PlayerGen playerGen, BrisanixLogicPlayerData playerdata, LogicPlayerData.TmpBrisanixDecks deck)
    {
        if (playerGen == null)
        {
            playerGen = UnityEngine.Object.FindObjectOfType(typeof(PlayerGen)) as PlayerGen;
        }
        if (playerGen == null)
            return;


        var equipments = GetEquipmentsDesc(playerdata, deck, false);

        // Maps each Skill to an id and level pair in the response type that SpawnMyPlayer accepts.
        var skillsResponse = new List<Skill>(playerdata.skills)
                                            .ConvertAll<TALDAREN.Network.CommonResponse.SubDescription.Skills>((Skill skill) => { return new TALDAREN.Network.CommonResponse.SubDescription.Skills { id = skill.skill_id, lv = skill.lv }; });

        playerGen.SpawnMyPlayer(playerdata.level, equipments, playerdata.figure, skillsResponse.ToArray(), false);
    }

    /// <summary>
    /// Reads the current player's data from LogicDataBase and takes skill levels from
    /// BrisanixSkillManager. It calls the SpawnMyPlayer overload that has no skill list.
    /// </summary>
    public static void MakeCharacterViewMySelf(PlayerGen playerGen, LogicPlayerData.TmpBrisanixDecks deck)
    {
        if (playerGen == null)
        {
            playerGen = UnityEngine.Object.FindObjectOfType(typeof(PlayerGen)) as PlayerGen;
        }
        if (playerGen == null)
            return;

        var playerdata = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

        var equipments = GetEquipmentsDesc(playerdata, deck, true);

        playerGen.SpawnMyPlayer(playerdata.level, equipments, playerdata.figure);
    }

    public class ManipulateAreaButton : ExUIButton
    {
        enum ManipulateState
        {
            None,
            Pressed,
            Manipulating,
        }

        IRotatableModel model;
        /// <summary>
        /// Chooses HeadRotateY over RotateY. The one-argument Setup leaves this unchanged from any
        /// earlier call.
        /// </summary>
        bool rotateHead;

        ManipulateState manipulateState;
        /// <summary>
        /// Movement of the input position over the last frame; null until Setup resets it or a drag
        /// starts.
        /// </summary>
        public Vector3? deltaVector;
        Vector3 beforePos;

        public void Setup(IRotatableModel model)
        {
            this.deltaVector = null;
            this.manipulateState = ManipulateState.None;
            this.model = model;
        }

        public void Setup(IRotatableModel model, bool rotateHead)
        {
            this.deltaVector = null;
            this.manipulateState = ManipulateState.None;
            this.model = model;
            this.rotateHead = rotateHead;
        }

        void Update()
        {
            if (mWidget != null)
                mWidget.ResizeCollider();
            // Any touch count other than one, including release or multi-touch, ends manipulation.
            // A new press and drag must then pass through Pressed again.
            if (Input.touchCount != 1)
            {
                manipulateState = ManipulateState.None;
            }
            else if (manipulateState == ManipulateState.Manipulating)
            {
                // The delta is taken before beforePos is overwritten, so it measures movement
                // since the previous frame.
                deltaVector = TALDAREN.InputManager.instance.position - beforePos;
                beforePos = TALDAREN.InputManager.instance.position;

                if (model != null)
                {
                    if (deltaVector != null)
                    {
                        var deltaX = deltaVector.Value.x;
                        if (!Mathf.Approximately(deltaX, 0))
                        {
                            //とりあえずざっくりの計算なので少し回りすぎます
                            var deltaRatio = deltaX / Screen.width;
                            // Dragging the full screen width gives -720 degrees; for example, 100
                            // px on a 1000 px wide screen gives -72.
                            var deltaZ = -720.0f * deltaRatio;

                            // Screen.dpi can report 0 when unknown, so 130 is used to avoid
                            // dividing by zero.
                            var dpi = Mathf.Approximately(Screen.dpi, 0) ? 130f : Screen.dpi;
                            var deltaZ2 = deltaX / dpi;
                            // 100 px at 130 dpi is about 0.77 inches, giving about -138.5.
                            // Averaged with -72 this is about -105, which the clamp limits to -60.
                            var deltaY = -180.0f * deltaZ2;

                            if (rotateHead)
                                model.HeadRotateY(Mathf.Clamp((deltaZ + deltaY) / 2f, -60f, 60f));
                            else
                                model.RotateY(Mathf.Clamp((deltaZ + deltaY) / 2f, -60f, 60f));
                        }
                    }
                }
            }
        }

        void RotateCamera(float rot)
        {
        }

        protected override void OnPress(bool isPressed)
        {
            base.OnPress(isPressed);

            // Only a transition from None is allowed, so a press during an active drag does not
            // restart it.
            if (manipulateState == ManipulateState.None)
                manipulateState = ManipulateState.Pressed;
        }

        protected override void OnDragOver()
        {
            base.OnDragOver();

            // The first drag records the start position, so the first Manipulating frame measures
            // from here and not from a stale beforePos.
            if (manipulateState == ManipulateState.Pressed)
            {
                deltaVector = Vector3.zero;
                beforePos = TALDAREN.InputManager.instance.position;
                manipulateState = ManipulateState.Manipulating;
            }
        }
    }
}
