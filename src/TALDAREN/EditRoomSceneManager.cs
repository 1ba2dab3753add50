/*
 * Prepares the room-edit scene and restores player and room state into the game's managers. Awake
 * caches UI panels and sets a click interval, and OnDestroy undoes that interval. Start launches
 * the scene initialization and a notification coroutine side by side on this object. SetPlayerData
 * copies the logic player record into the skill, monster, spell, forge, shop and skin data, and
 * SetRoom rebuilds every unit from the logic database. The tutorial coroutines share one pattern:
 * find or create a TutorialPlayer, block input and hide the room UI, play talk sequences, clear
 * one individual tutorial flag, then restore input and UI in reverse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN.Logic;

namespace TALDAREN
{
	public partial class EditRoomSceneManager : SingletonMonoBehaviour<EditRoomSceneManager>
	{
		private static readonly string PLAYER_PREFS_KEY_RAID_LAST_ANNOUNCED_TIME = "Raid.Last.Announced.Time";

		/// <summary>
		/// Reset in Awake, before Start launches the initialization coroutine.
		/// </summary>
		public bool isInitialized = false;

		// 同１シーン判定のスキップ用.
		public static bool isSkipGameLoader = false;

		// 画面上UI群.
		private GameObject roomEditSceneUIContainer;
		// ギルドチャットのUI.
		private GameObject guildChatContainer;

		void Awake() {
			this.isInitialized = false;
			// The main panel is cached before GetPanel reads it below.
			NGUIBridge.CacheMainPanel();
			// 二重タップ禁止.
			UICamera.brisanixOnClickIntervalFrame = 4;
			
			// If the panel is missing, both containers stay null and ShowRoomEditUI becomes a
			// no-op.
			GameObject panel = NGUIBridge.GetPanel(DepthPanel.Main);
			if (null != panel) {
				// RoomEditSceneUIContainerの検索. UIGame.prefabにひも付けされている.
				Transform roomEditSceneContainer = panel.transform.FindChild("RoomEditSceneUIContainer");
				// A container that is not found is left null, and ShowRoomEditUI skips it.
				if (null != roomEditSceneContainer) {
					this.roomEditSceneUIContainer = roomEditSceneContainer.gameObject;
				}
				
				// ギルドチャットのUIを受け取る
				Transform chatContainer = panel.transform.FindChild("+100_Chat");
				if (null != chatContainer) {
					this.guildChatContainer = chatContainer.gameObject;
				}
			}
		}

		void Start() {
			// Both coroutines run at once on this MonoBehaviour and stop if it is destroyed.
			StartCoroutine(InitializeEditRoomScene());
			StartCoroutine(SendLongTimeLeavingNotification());
		}

		void OnDestroy() {
			// Puts back to 0 the click interval that Awake set to 4.
			UICamera.brisanixOnClickIntervalFrame = 0;
			
			// The singleton may already be gone during teardown, hence the null check.
			if (SocialNetworkSystemnsManager.instance != null) {
				SocialNetworkSystemnsManager.instance.ClearFriendItems();
			}
		}

		private void SetPlayerData()
		{
			// The cast assumes the logic database holds BrisanixLogicPlayerData. Any other type
			// throws InvalidCastException here.
			BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

			// Same reference as player, just a shorter alias.
			BrisanixLogicPlayerData p = player;
			
			LocalNotificationEventProcess.instance.NotificateMaxOrbStored();
			LocalNotificationEventProcess.instance.NotificateShiledExpire();

			// Shield is passed without a null check, unlike skills, builders and materials.
			SingletonMonoBehaviour<BrisanixShopManager>.instance.SetShieldRepurchaseTime(p.shield);

			if (p.skills != null) {
				Singleton<BrisanixSkillManager>.instance.SetPlayerSkillState(p.skills);
			}
			// 建築士.
			if (p.carpenter_unit_list != null) {
				SingletonMonoBehaviour<BuildersManager>.instance.RestoreBuilder(p.carpenter_unit_list);
			}
			// モンスター研究.
			foreach (GameServer.Protocol.PlayersStatus.Response.Monster mon in p.monster_lvs) {
				// monster_lvs and spell_lvs are iterated without null checks, so the player record
				// must carry both arrays.
				Singleton<BrisanixMonsterManager>.instance.SetMonsterLevel(mon.monster_id, mon.lv, mon.research_end_time);
			}
			// スペル研究.
			foreach (GameServer.Protocol.PlayersStatus.Response.Spell sp in p.spell_lvs) {
				Singleton<BrisanixSpellManager>.instance.SetSpellState(sp.spell_id, sp.lv, sp.research_end_time);
			}
			// 素材.
			if (p.materials != null) {
				SingletonMonoBehaviour<BrisanixForgeManager>.instance.Initialize(p.materials);
			}

			// Equipment is initialized whether or not the optional fields above were present.
			StoredNewEquipments.Init(player.brisanixEquipments);
			if (p.purchased_floor_skin_ids != null) {
				// Skin 0 is marked purchased only when the id array exists. For ids [3, 5], skins
				// 0, 3 and 5 end up purchased; for a null array, none are marked.
				FloorSkinInfo defaultSkin = FloorDataHelper.GetFloorSkinInfo(0);
				defaultSkin.isPurchased = true;
				
				for (int i = 0; i < p.purchased_floor_skin_ids.Length; i++) {
					FloorSkinInfo floorSkinInfo = FloorDataHelper.GetFloorSkinInfo(p.purchased_floor_skin_ids[i]);
					floorSkinInfo.isPurchased = true;
				}
			}

			// 購入済み商品.
			if (p.purchased_shops != null) {
				for (int i = 0; i < p.purchased_shops.Length; ++i) {
					// The lookup passes false, and ids that return null are skipped rather than
					// failing.
					global::ShopItemInfo item = ShopDataHelper.FindItem(p.purchased_shops[i].shop_id, false);
					if (item != null) {
						item.purchased_count = p.purchased_shops[i].purchased_count;
					}
				}
			}
		}

		private void SetRoom() {
			// Floors are loaded before units are placed.
			SingletonMonoBehaviour<FloorManager>.instance.Load();

			// Existing units are removed first, so calling SetRoom again does not duplicate them.
			UnitManager.instance.DeleteAllUnit();
			List<LogicUnit> units = LogicDataBase.instance.GetAllUnit();
			foreach (LogicUnit unit in units) {
				UnitManager.Desc desc = new UnitManager.Desc();
				desc.unitID = unit.unitID;
				desc.unitType = unit.unitType;

				desc.x = unit.x;
				desc.z = unit.z;
				desc.lv = unit.level;
				desc.direction = unit.direction;

				GameObject obj = UnitManager.instance.CreateAndMove(desc);
				// 生成時にはUnitDataが無いので、この場所でコマンド
				Unit unitComponent = obj.GetComponent<Unit>();
				// Each created unit gets its logic object right after CreateAndMove, since the
				// Desc carries only id, type, position, level and direction.
				unitComponent.SetLogic(unit);
			}

			if (null != BuildersManager.instance) {
				// Builders sync only after every unit exists; a missing BuildersManager is
				// skipped.
				BuildersManager.instance.SyncToUnit();
			}

			SingletonMonoBehaviour<BrisanixTombManager>.instance.CreateTombUnit();
		}

		/// <summary>
		/// ルーム編集のUIの状態を変更.
		/// </summary>
		/// <param name="b">If set to <c>true</c> b.</param>
		public void ShowRoomEditUI(bool b) {
			if (null != roomEditSceneUIContainer) {
				// Each container is toggled on its own, so a missing one does not block the other.
				this.roomEditSceneUIContainer.SetActive(b);
			}
			
			if (null != this.guildChatContainer) {
				this.guildChatContainer.SetActive(b);
			}
		}

		IEnumerator SendLongTimeLeavingNotification()
		{
			LocalNotificationEventProcess.instance.NotificateLongTimeLeaving();
			// Fires the notification first, then waits 600 seconds and ends without further work.
			yield return new WaitForSeconds(600f);
		}

		IEnumerator ShowLvCapDialog()
		{
			// Defaults to 0 when nothing is saved. For example, saved 50 with maxLv 60 at max
			// level shows the dialog; otherwise the current level is stored.
			int savedLv = PlayerPrefs.GetInt("LvCap", 0);
			BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
			if (player.isMaxLv && player.maxLv > savedLv) {
				string title = LocalizeManager.Get("LvCap__001_001");
				string message = LocalizeManager.Get("LvCap__001_002", player.maxLv);
				BrisanixConfirmDialog dialog = new BrisanixConfirmDialog(title, message, null);
				yield return StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, true, (string btn) => {
						// The cap is stored and saved only once a dialog button is pressed.
						PlayerPrefs.SetInt("LvCap", player.maxLv);
						PlayerPrefs.Save();
					}));
			} else {
				// This branch sets the value but does not call PlayerPrefs.Save.
				PlayerPrefs.SetInt("LvCap", player.level);
			}

			yield break;
		}
		
		IEnumerator ShowTutorialArrow(TutorialPlayer compPlayer, TutorialPlayer.ArrowType type, GameObject target, Func<bool> showCondision) {
			if (target != null) {
				compPlayer.ShowArrow(type, target);
				// With a null condition the loop is skipped, so the arrow is shown and hidden in
				// the same frame; a null target shows nothing.
				while (showCondision != null && showCondision()) {
					yield return null;
				}
				compPlayer.HideArrow();
			}
		}

		#region チュートリアル
		IEnumerator StartTutorial_First() {
			// Reuses an existing TutorialPlayer, or else instantiates the container prefab under
			// the fade panel.
			var compPlayer = TutorialPlayer.FindInstance();
			if (compPlayer == null) {
				var panel = GameObject.Find("3000_FadePanel");
				var tutorialPlayerPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/Tutorial/TutorialFirstContainer");
				// If either the panel or the prefab is missing, the coroutine exits before input
				// is disabled, so no handle is left open.
				if (panel == null || tutorialPlayerPrefab == null) {
					yield break;
				}
				var tutorialPlayer = NGUITools.AddChild(panel, tutorialPlayerPrefab);
				tutorialPlayer.name = tutorialPlayerPrefab.name;
				compPlayer = tutorialPlayer.GetComponent<TutorialPlayer>();
			}
			if (compPlayer == null) {
				yield break;
			}

			// The handle returned here must be passed back to EnableInput at the end.
			int disableHandle = BrisanixGameSystemManager.instance.DisableInput(-1);
			this.ShowRoomEditUI(false);
			
			yield return null;

			// チュートリアルスキップではない場合のみチュートリアル表示.
			if (GameInfoBrisanix.instance.isTutorialSkip == false) {
				// テキストウィンドウ：トーク[クリックで次へ]
				compPlayer.SetTalkerParam(1, LocalizeManager.Get("Tutorial1_Name_002"), true);
				// Each PlayTalk is awaited, so the talk blocks play in order.
				yield return StartCoroutine(compPlayer.PlayTalk(new List<TalkWindowPlayer.Talk> {
					TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, string.Empty, TutorialPlayer.Action.Appear),
					TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.KNIGHT_NORMAL, LocalizeManager.Get("NTutorial1_06_001"), TutorialPlayer.Action.Unique2, 2087, TutorialPlayer.TALK_WAIT_SEC),
					TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_06_002")),
					TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_HAPPY, LocalizeManager.Get("NTutorial1_06_003"), TutorialPlayer.Action.Unique1),
					TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_HAPPY, LocalizeManager.Get("NTutorial1_06_004")),
					TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_06_005")),
				}));
				
				// The material info texture stays visible only for the duration of the single talk
				// between show and hide.
				compPlayer.ShowMaterialInfoTexture();
				yield return StartCoroutine(compPlayer.PlayTalk(new List<TalkWindowPlayer.Talk> {
					TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_06_006"), waitSec: TutorialPlayer.TALK_WAIT_SEC),
				}));
				compPlayer.HideMaterialInfoTexture();
				
				var dialog = new TutorialFirst2_ForgeDialog();
				// The dialog is run on DialogManager, and its button result is ignored.
				yield return SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, buttonName => { }));

				yield return StartCoroutine(compPlayer.PlayTalk(new List<TalkWindowPlayer.Talk> {
					TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_06_014"), TutorialPlayer.Action.Appear),
					TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_06_015")),
				}));
				// The camera moves only if at least one building of type 100 exists; the first
				// match is used.
				var brisanixStones = UnitManager.instance.FindBuildingTyps(100);
				if (brisanixStones.Count > 0) {
					var brisanixStone = UnitManager.instance.FindUnit(brisanixStones[0].unitID);
					SingletonMonoBehaviour<CameraCtrl>.instance.LookAtInterporate(brisanixStone.transform.position, SingletonMonoBehaviour<CameraCtrl>.instance.minAngle);
				}

				yield return StartCoroutine(compPlayer.PlayTalk(new List<TalkWindowPlayer.Talk> {
					TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial1_06_016"), waitSec: TutorialPlayer.TALK_WAIT_SEC),
					TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, string.Empty, TutorialPlayer.Action.Disappear),
				}));
			} else {
				// When the tutorial is skipped, only the camera move is performed.
				var brisanixStones = UnitManager.instance.FindBuildingTyps(100);
				if (brisanixStones.Count > 0) {
					var brisanixStone = UnitManager.instance.FindUnit(brisanixStones[0].unitID);
					SingletonMonoBehaviour<CameraCtrl>.instance.LookAtInterporate(brisanixStone.transform.position, SingletonMonoBehaviour<CameraCtrl>.instance.minAngle);
				}
			}

			// 個別チュートリアルのフラグ.
			BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
			const int itutorialIndex_Forge = 6;
			// The flag is cleared on both the played and the skipped path.
			playerData.ClearIndividualTurorial(itutorialIndex_Forge);
			
			// チュートリアル準備完了.
			yield return null;

			// Input is restored before the room UI is shown again.
			SingletonMonoBehaviour<BrisanixGameSystemManager>.instance.EnableInput(disableHandle);
			this.ShowRoomEditUI(true);
		}

		/// <summary>
		/// Same setup as StartTutorial_First, but GUI interaction is also disabled, with its own
		/// handle.
		/// </summary>
		IEnumerator StartTutorial_Portal() {
			var compPlayer = TutorialPlayer.FindInstance();
			if (compPlayer == null) {
				var panel = GameObject.Find("3000_FadePanel");
				var tutorialPlayerPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/Tutorial/TutorialFirstContainer");
				if (panel == null || tutorialPlayerPrefab == null) {
					yield break;
				}
				var tutorialPlayer = NGUITools.AddChild(panel, tutorialPlayerPrefab);
				tutorialPlayer.name = tutorialPlayerPrefab.name;
				compPlayer = tutorialPlayer.GetComponent<TutorialPlayer>();
			}
			if (compPlayer == null) {
				yield break;
			}

			int disableHandle = BrisanixGameSystemManager.instance.DisableInput(-1);
			int disableGUIHandle = BrisanixGameSystemManager.instance.DisableGUIInteraction(-1);
			this.ShowRoomEditUI(false);

			yield return null;

			GameObject summonPortal = null;
			var portals = UnitManager.instance.FindBuildingTyps(300);
			if (portals.Count > 0) {
				// summonPortal stays null if no type-300 building exists, and then the selection
				// and the arrow steps are skipped.
				summonPortal = UnitManager.instance.FindUnit(portals[0].unitID);
				SingletonMonoBehaviour<CameraCtrl>.instance.LookAtInterporate(summonPortal.transform.position, SingletonMonoBehaviour<CameraCtrl>.instance.minAngle);
			}
			compPlayer.SetTalkerParam(1, LocalizeManager.Get("Tutorial1_Name_002"), true);
			yield return StartCoroutine(compPlayer.PlayTalk(new List<TalkWindowPlayer.Talk> {
				TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial2_Summon_001"), TutorialPlayer.Action.Appear, waitSec: TutorialPlayer.TALK_WAIT_SEC),
				TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial2_Summon_002")),
				TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("NTutorial2_Summon_003")),
				TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, string.Empty, TutorialPlayer.Action.Disappear),
			}));

			if (summonPortal != null) {
				SingletonMonoBehaviour<GameController>.instance.SetSelected(summonPortal);
				// After the portal is selected, the coroutine waits half a second before clearing
				// the flag.
				yield return new WaitForSeconds(0.5f);
			}

			// 個別チュートリアルのフラグ.
			BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
			const int itutorialIndex_Portal = 7;
			playerData.ClearIndividualTurorial(itutorialIndex_Portal);

			// チュートリアル準備完了.
			yield return null;

			SingletonMonoBehaviour<BrisanixGameSystemManager>.instance.EnableInput(disableHandle);
			// Both handles are released in the same frame, after the tutorial flag is cleared.
			SingletonMonoBehaviour<BrisanixGameSystemManager>.instance.EnableGUIInteraction(disableGUIHandle);
			this.ShowRoomEditUI(true);

			if (summonPortal != null) {
				var targetButton = Utility.FindComponentAll<BrisanixActiveMenuSummon>(SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.activeMenuTopContainer);
				// The arrow coroutine is not awaited. The arrow stays while no page or dialog is
				// open, the active menu is visible and the selection is still the portal; any
				// change hides it.
				StartCoroutine(ShowTutorialArrow(compPlayer, TutorialPlayer.ArrowType.DownLeft, targetButton.gameObject, () =>
				                                 BrisanixGameSystemManager.instance.IsPageVisible() == false && 
				                                 SingletonMonoBehaviour<DialogManager>.instance.isDialogVisible == false &&
				                                 SingletonMonoBehaviour<BrisanixActiveMenuManager>.instance.isMenuVisible &&
				                                 SingletonMonoBehaviour<GameController>.instance.selected != null && SingletonMonoBehaviour<GameController>.instance.selected.gameObject == summonPortal));
			}

		}
		#endregion
	}
}
