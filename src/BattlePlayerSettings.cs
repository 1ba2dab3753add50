/*
 * Spawns the local player's networked character and an AI companion in a battle scene, then fills
 * in their stats from the player status held by BattlePlayerStatus. Both spawn paths instantiate
 * through RPCManager, apply equipment bonus parameters to CharacterStatus, and pack name,
 * equipment, figure and four active skills into a byte array for SetupPlayerEncodedClientSide.
 * Each then starts the SetParameter coroutine, which waits for status bonuses, fills HP and sends
 * the remaining values to other clients. All state goes through sceneCtrl, which must be assigned
 * before any call.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using TALDAREN;
using TALDAREN.Network.CommonResponse;
using System.Collections.Generic;
using Worker;
using System;

public class BattlePlayerSettings : MonoBehaviour {

    /// <summary>
    /// Shared scene state; the spawn methods write myPlayer, myPlayerCtrl, myPlayerStatus and
    /// myPlayerPhotonView here, and SpawnCompanion reads them back.
    /// </summary>
    internal BattleSceneCtrl sceneCtrl;

    /// <summary>
    /// Returns true only when it spawned the player. It returns false if myPlayer is already set,
    /// Photon is disconnected or there is no room, so repeated calls create at most one player
    /// while myPlayer stays set.
    /// </summary>
    internal bool SpawnMyPlayer() {

        if (sceneCtrl.myPlayer == null && PhotonNetwork.connected == true && PhotonNetwork.room != null) {

            Vector3 pos = sceneCtrl.spawnPosition;
            // A 180 degree turn about the up axis makes the character face negative Z.
            Quaternion rot = Quaternion.AngleAxis(180, Vector3.up);

            sceneCtrl.myPlayer = RPCManager.Instantiate(sceneCtrl.playerPrefabName, pos, rot);

            if (GameInfoBrisanix.instance.isPlayerBot == true) {
                // GetOrAddComponent keeps a second bot controller from being added if the prefab
                // already has one.
                sceneCtrl.myPlayer.GetOrAddComponent<PlayerBotCtrl>();
            }

            sceneCtrl.myPlayerCtrl = sceneCtrl.myPlayer.GetComponent<PlayerCtrl>();

            sceneCtrl.soundListenerTransform = sceneCtrl.myPlayer.transform;

            sceneCtrl.myPlayerCtrl.playerInput = PadInputController.instance;

            string name = string.Empty;
            // The master client takes the login name from TALDARENConfig; other clients use their
            // Photon player name.
            if (PhotonNetwork.isMasterClient == true) {
                name = TALDARENConfig.instance.GetLoginUserName();
            } else {
                name = PhotonNetwork.player.name;
            }

            CharacterStatus charStatus = sceneCtrl.myPlayer.GetComponent<CharacterStatus>();
            sceneCtrl.myPlayerStatus = charStatus;
            sceneCtrl.myPlayerPhotonView = sceneCtrl.myPlayerCtrl.photonView;

            TALDAREN.Network.CommonResponse.SubDescription.Equipments equip = BattlePlayerStatus.instance.playerStatus.equipments;
            TALDAREN.Network.CommonResponse.SubDescription.Figure figure = BattlePlayerStatus.instance.playerStatus.figure;


            // 머리 아이콘 바꾸기
            UISprite hairIcons = PadInputController.instance.GetPlayerHairIcons();
            UISprite faceIcons = PadInputController.instance.GetPlayerFaceIcons();
            BrisanixIconManager.ChangeHairIcon(hairIcons, figure.sex, figure.hair_type,figure.hair_color);
            BrisanixIconManager.ChangeFaceIcon(faceIcons, figure.sex, figure.face_type, figure.skin_color);
    
            // The bonus array must be created before the six SetBonusParameter calls, one for each
            // equipment slot, add into it.
            charStatus.CreateBonusParamArray();
            charStatus.SetBonusParameter(equip.wpn_info.bonus_params);
            charStatus.SetBonusParameter(equip.bda_info.bonus_params);
            charStatus.SetBonusParameter(equip.bts_info.bonus_params);
            charStatus.SetBonusParameter(equip.acs_info.bonus_params);
            charStatus.SetBonusParameter(equip.glv_info.bonus_params);
            charStatus.SetBonusParameter(equip.hlm_info.bonus_params);




            TALDAREN.Network.CommonResponse.SubDescription.Status statusInfo = BattlePlayerStatus.instance.playerStatus.status;
            charStatus.level = statusInfo.lv;
            charStatus._exp = (int)statusInfo.exp;
            
            // Empty skill slots are replaced by blank Skills objects so the ToSetupInfo calls
            // below do not hit null. Indices 0 to 3 are read whatever Length is, so askl needs at
            // least four entries.
            for (int i = 0; i < equip.askl.Length; ++i) {
                if (equip.askl[i] == null) {
                    equip.askl[i] = new TALDAREN.Network.CommonResponse.SubDescription.Skills();
                }
            }

            using (MemoryStream memoryStream = new MemoryStream()) {
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream)) {
                    // Write order is name, weapon, helmet, body, glove, boots, accessory, figure,
                    // then skills 0 to 3; the decoder must read fields in exactly this order,
                    // which differs from the bonus-parameter order above.
                    binaryWriter.Write(name);
                    binaryWriter.Write(equip.wpn_info.ToSetupInfo());
                    binaryWriter.Write(equip.hlm_info.ToSetupInfo());
                    binaryWriter.Write(equip.bda_info.ToSetupInfo());
                    binaryWriter.Write(equip.glv_info.ToSetupInfo());
                    binaryWriter.Write(equip.bts_info.ToSetupInfo());
                    binaryWriter.Write(equip.acs_info.ToSetupInfo());
                    binaryWriter.Write(figure.ToSetupInfo());

                    binaryWriter.Write(equip.askl[0].ToSetupInfo());
                    binaryWriter.Write(equip.askl[1].ToSetupInfo());
                    binaryWriter.Write(equip.askl[2].ToSetupInfo());
                    binaryWriter.Write(equip.askl[3].ToSetupInfo());

                    // AllBuffered makes Photon replay this setup to clients that join the room
                    // later, as well as running it here.
                    RPCManager.RPC(sceneCtrl.myPlayer.GetPhotonView(), "SetupPlayerEncodedClientSide", PhotonTargets.AllBuffered, memoryStream.ToArray());
                }
            }


            charStatus.SetupPassiveSkill(equip.pskl);

            // Experience needed is looked up for the next level: at level 5 the key is 6. If that
            // key is absent, as at a level with no next entry, need_exp stays 0.
            int next_level = BattlePlayerStatus.instance.playerStatus.status.lv + 1;
            int need_exp = 0;
            if (WorkerMasterData.instance.userLevelMaster.ContainsKey(next_level)) {
                need_exp = WorkerMasterData.instance.userLevelMaster[next_level].need_exp;
            } else {
                need_exp = 0;
            }

            // The coroutine runs on after this method returns, so the level and exp UI below is
            // set before max HP and MP are known.
            StartCoroutine(SetParameter(sceneCtrl.myPlayer, charStatus));

            PadInputController padInput = PadInputController.instance;

            padInput.SetMaxExp(need_exp);
            padInput.UpdateExpBar(charStatus._exp);

            string job_lv = BattlePlayerStatus.instance.playerStatus.status.lv.ToString();

            padInput.SetLevel(job_lv);
            return true;
        }
        return false;
    }

    /// <summary>
    /// lv and exp default to 0 when the caller gives no progress values.
    /// </summary>
    internal void SpawnCompanion(string name, TALDAREN.Network.CommonResponse.SubDescription.Equipments equip, TALDAREN.Network.CommonResponse.SubDescription.Figure figure, int lv = 0, int exp = 0) {

        Vector3 pos = sceneCtrl.spawnPosition;
        Quaternion rot = Quaternion.AngleAxis(180, Vector3.up);

        Vector3 offset = new Vector3(2, 0, 3);
        // With the player spawn at (10, 0, 5) the companion appears at (12, 0, 8).
        pos += offset;

        GameObject companionObject = RPCManager.Instantiate(sceneCtrl.companionPrefabName, pos, rot);
        CompanionCtrl companionCtrl = companionObject.GetComponent<CompanionCtrl>();
        // The follow target comes from fields SpawnMyPlayer sets, so calling this first leaves the
        // companion with whatever sceneCtrl held.
        companionCtrl.accompanyTargetPlayer = sceneCtrl.myPlayerCtrl;
        companionCtrl.accompanyTargetStatus = sceneCtrl.myPlayerStatus;
        companionCtrl.aimode = CompanionCtrl.AIMode.AccompanyMode;

        // 여기서 이녀석의 status를 만들어서 넣어준다.
        CharacterStatus charStatus = companionObject.GetComponent<CharacterStatus>();
        charStatus.CreateBonusParamArray();
        charStatus.SetBonusParameter(equip.wpn_info.bonus_params);
        charStatus.SetBonusParameter(equip.bda_info.bonus_params);
        charStatus.SetBonusParameter(equip.bts_info.bonus_params);
        charStatus.SetBonusParameter(equip.acs_info.bonus_params);
        charStatus.SetBonusParameter(equip.glv_info.bonus_params);
        charStatus.SetBonusParameter(equip.hlm_info.bonus_params);

        charStatus.level = lv;
        charStatus._exp = exp;

        for (int i = 0; i < equip.askl.Length; ++i) {
            if (equip.askl[i] == null) {
                equip.askl[i] = new TALDAREN.Network.CommonResponse.SubDescription.Skills();
            }
        }

        // 액티브 스킬 세트 넣고
        PlayerCtrl playerCtrl = companionObject.GetComponent<PlayerCtrl>();

        using (MemoryStream memoryStream = new MemoryStream()) {
            using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream)) {
                binaryWriter.Write(name);
                binaryWriter.Write(equip.wpn_info.ToSetupInfo());
                binaryWriter.Write(equip.hlm_info.ToSetupInfo());
                binaryWriter.Write(equip.bda_info.ToSetupInfo());
                binaryWriter.Write(equip.glv_info.ToSetupInfo());
                binaryWriter.Write(equip.bts_info.ToSetupInfo());
                binaryWriter.Write(equip.acs_info.ToSetupInfo());
                binaryWriter.Write(figure.ToSetupInfo());
                binaryWriter.Write(equip.askl[0].ToSetupInfo());
                binaryWriter.Write(equip.askl[1].ToSetupInfo());
                binaryWriter.Write(equip.askl[2].ToSetupInfo());
                binaryWriter.Write(equip.askl[3].ToSetupInfo());

                // Called directly rather than by RPC, so the encoded setup is applied only on this
                // client.
                playerCtrl.SetupPlayerEncodedClientSide(memoryStream.ToArray());
            }
        }

        // Unlike the player's call, the companion passes false as the second argument.
        charStatus.SetupPassiveSkill(equip.pskl, false);

        StartCoroutine(SetParameter(companionObject, charStatus));
    }


    IEnumerator SetParameter(GameObject player, CharacterStatus status) {
        // Captured before the yield so the comparison at the end tells the local player from the
        // companion.
        GameObject myPlayer = sceneCtrl.myPlayer;
        // Waits for the bonus parameters to be added so _MaxHP and _maxMp include equipment
        // bonuses before they are used.
        yield return StartCoroutine(status.AddStatusBonusParameter(false));

        status._HP = status._MaxHP;

        // OthersBuffered sends the values to every other client, including later joiners, but not
        // to this one, which already holds them in status.
        RPCManager.RPC(player.GetPhotonView(), "SetupPlayerEtcClientSide", PhotonTargets.OthersBuffered,
               status.level,
               status._MaxHP,
               status._maxMp,
               Convert.ToInt32(BattlePlayerStatus.instance.playerStatus.status.league_id),
               status.CalcMaterialDropRate(),
               0);

        ActorCtrl actor = status.GetComponent<ActorCtrl>();
        if (actor != null)
            actor.oldMpValue = status._maxMp;

        // Only the local player's maxima drive the pad gauges; a companion skips this.
        if (myPlayer == player) {
            PadInputController virtualPad = PadInputController.instance;
            virtualPad.SetMaxHp(status._MaxHP);
            virtualPad.SetMaxMp(status._maxMp);
        }
    }
}
