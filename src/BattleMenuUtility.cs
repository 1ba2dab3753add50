/*
 * Static helpers for the battle menu UI. They fill NGUI sprites and labels from master data and
 * server responses (face, guild, league, equipment, skill, present and raid boss icons), show
 * confirmation dialogs as coroutines, and switch BGM and scene UI when the battle menu opens or
 * closes. They also work out a castle's grade point and monster count: three builders turn a local
 * town, another player's unit list or a matching response into a CastleInfo, and a shared
 * calculator sums building, monster and boss points. Wrappers drive the loading spinner, and a
 * generic list-item component fades entries in and out.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;
using GameServer.Protocol;
using TALDAREN.Network;
using CommonResponse = TALDAREN.Network.CommonResponse;
using Hashtable = ExitGames.Client.Photon.Hashtable;
using TALDAREN.Logic;

public static class BattleMenuUtility
{
	/// <summary>
	/// Scope-based spinner for use in a using block. The constructor starts the spinner and Dispose
	/// stops it, so the spinner is hidden even when the block exits through an exception.
	/// </summary>
	public class DisposableLoadingIcon : IDisposable
	{
		public DisposableLoadingIcon(string text)
		{
			StartLoadingIcon(text);
		}

		/// <summary>
		/// Calls StartLoadingIcon again while the spinner is already running; StartLoadingIcon
		/// passes nothing but a fixed flag to the spinner, so the text argument does not reach it.
		/// </summary>
		public void Rewrite(string text)
		{
			StartLoadingIcon(text);
		}

		public void Dispose()
		{
			StopLoadingIcon();
		}
	}

	/// <summary>
	/// Holds one pending callback and shows the spinner while it waits. Assigning function starts
	/// the spinner; InvokeIfExistFunction stops it and runs the callback once.
	/// </summary>
	public class FunctionalLoadingIcon
	{
		/// <summary>
		/// Null means nothing is pending; the setter is the only way to fill it and
		/// InvokeIfExistFunction the only way to clear it.
		/// </summary>
		Action _function = null;

		public Action function
		{
			set
			{
				_function = value;
				// Each assignment starts the spinner again, including an assignment of null.
				StartLoadingIcon("LoadingIcon");
			}
		}

		public bool IsExistFunction()
		{
			return (_function != null);
		}

		/// <summary>
		/// Does nothing when no callback is pending, so it may be polled every frame.
		/// </summary>
		public void InvokeIfExistFunction()
		{
			if (_function != null)
			{
				StopLoadingIcon();
				Action invoked = _function;
				// The field is cleared before the call, so a callback that assigns a new function
				// keeps it pending instead of having it wiped, and a second call on this path does
				// not run the old callback again.
				_function = null;
				invoked();
			}
		}
	}

	/// <summary>
	/// Lookups go through FindComponentAll by child name. Both sprites must be found; if either is
	/// missing, neither is changed.
	/// </summary>
	public static void ChangeFaceIcon(GameObject container, string faceObjectName, string hairObjectName, CommonResponse.SubDescription.Figure figure)
	{
		UISprite faceSprite = container.FindComponentAll<UISprite>(faceObjectName);
		UISprite hairSprite = container.FindComponentAll<UISprite>(hairObjectName);
		if (faceSprite != null && hairSprite != null)
		{
			BrisanixIconManager.ChangeFaceIcon(faceSprite, figure.sex, figure.face_type, figure.skin_color);
			BrisanixIconManager.ChangeHairIcon(hairSprite, figure.sex, figure.hair_type, figure.hair_color);
		}
	}

	/// <summary>
	/// Copies the room member's figure fields into a Figure with int casts so that all overloads
	/// share one drawing path.
	/// </summary>
	public static void ChangeFaceIcon(GameObject container, string faceObjectName, string hairObjectName, ROOM_MEMBER_COMMON memberInfo)
	{
		var figure = new CommonResponse.SubDescription.Figure();
		figure.sex = (int)memberInfo.figure.sex;
		figure.face_type = (int)memberInfo.figure.face_type;
		figure.skin_color = (int)memberInfo.figure.skin_color;
		figure.hair_type = (int)memberInfo.figure.hair_type;
		figure.hair_color = (int)memberInfo.figure.hair_color;
		ChangeFaceIcon(container, faceObjectName, hairObjectName, figure);
	}
	
	/// <summary>
	/// Same conversion as the room member overload, taken from a battle result figure.
	/// </summary>
	public static void ChangeFaceIcon(GameObject container, string faceObjectName, string hairObjectName, GameServer.Protocol.COMMON.BATTLE.RESULT.FIGURE resultFigure)
	{
		var figure = new CommonResponse.SubDescription.Figure();
		figure.sex = (int)resultFigure.sex;
		figure.face_type = (int)resultFigure.face_type;
		figure.skin_color = (int)resultFigure.skin_color;
		figure.hair_type = (int)resultFigure.hair_type;
		figure.hair_color = (int)resultFigure.hair_color;
		ChangeFaceIcon(container, faceObjectName, hairObjectName, figure);
	}
	
	/// <summary>
	/// Builds a Figure from a Photon property table. Nothing is drawn unless all five keys are
	/// present. The table key "gender" feeds Figure.sex.
	/// </summary>
	public static void ChangeFaceIcon(GameObject container, string faceObjectName, string hairObjectName, Hashtable prop)
	{
		var figure = new CommonResponse.SubDescription.Figure();
		if (prop.ContainsKey("gender") &&
			prop.ContainsKey("face_type") &&
			prop.ContainsKey("skin_color") &&
			prop.ContainsKey("hair_type") &&
			prop.ContainsKey("hair_color"))
		{
			// Each cast is an unboxing, so a value stored as a type other than int throws
			// InvalidCastException.
			figure.sex = (int)prop["gender"];
			figure.face_type = (int)prop["face_type"];
			figure.skin_color = (int)prop["skin_color"];
			figure.hair_type = (int)prop["hair_type"];
			figure.hair_color = (int)prop["hair_color"];
			ChangeFaceIcon(container, faceObjectName, hairObjectName, figure);
		}
	}
	
	/// <summary>
	/// Finds the sprite by child name. If no sprite is found, the UISprite overload returns without
	/// doing anything.
	/// </summary>
	public static void SetGuildIcon(GameObject container, string childName, uint symbolId)
	{
		UISprite guildSprite = container.FindComponentAll<UISprite>(childName);
		SetGuildIcon(guildSprite, symbolId);
	}

	public static void SetGuildIcon(UISprite sprite, uint symbolId)
	{
		if (sprite == null) return;

		GuildSymbolMaster master = new GuildSymbolMaster();
		// A symbol id missing from the guild symbol master falls back to the fixed sprite
		// "guild_01", so the sprite is never left showing a stale icon.
		if (Worker.WorkerMasterData.instance.guildSymbolMaster.TryGetValue(symbolId, out master))
		{
			sprite.spriteName = master.sprite_name;
		}
		else
		{
			sprite.spriteName = "guild_01";
		}
	}
	public static void SetLeagueIcon(UISprite sprite, uint league_id)
	{
		if (sprite == null) return;

		LeagueMaster master = new LeagueMaster();
		// The uint id is cast to int to match the master's key type. An id missing from the master
		// falls back to "league_0".
		if (Worker.WorkerMasterData.instance.leagueMaster.TryGetValue((int)league_id, out master))
		{
			sprite.spriteName = master.sprite_name;
		}
		else
		{
			sprite.spriteName = "league_0";
		}
	}
	public static void SetLeagueIcon(GameObject container, string childName, uint league_id)
	{
		UISprite leagueSprite = container.FindComponentAll<UISprite>(childName);
		SetLeagueIcon(leagueSprite, league_id);
	}
	
	/// <summary>
	/// Returns without changing anything when go is null, the equipment master id is unknown, or
	/// the atlas cannot be found. Without a cache, the atlas prefab is loaded from
	/// "Atlas/Equipments/" plus the master's atlas name.
	/// </summary>
	public static void SetEquipButtonSprite(GameObject go, int equipMasterId, UIAtlasCache atlasCache=null)
	{
		if(go == null) {
			return;
		}
		
		EquipmentDescMaster master = Worker.WorkerMasterData.instance.GetEquipmentInfo(equipMasterId);
		if(master==null) {
			return;
		}
		string atlasName = master.atlas_name;
		string spriteName = master.sprite_name;
		
		UIAtlas atlas = null;
		if( atlasCache == null ) {
			GameObject prefab = AssetsManager.instance.LoadResourceFromCache( "Atlas/Equipments/" + atlasName ) as GameObject;
			if( prefab == null ) {
				return;
			}
			atlas = prefab.GetComponent<UIAtlas>();
		}
		else {
			// With a cache, the atlas is looked up by name and no resource is loaded here.
			atlas = atlasCache.Search( atlasName );
		}
		
		if(atlas != null){
			SetButtonSprite(go, atlas, spriteName);
		}
	}
	
	/// <summary>
	/// Finds the child with TALDAREN.Utility.FindChild; a missing child returns null, and the
	/// overload above then exits early.
	/// </summary>
	public static void SetEquipButtonSprite(GameObject parent, string childName, int equipMasterId, UIAtlasCache atlasCache=null)
	{
		GameObject go = TALDAREN.Utility.FindChild(parent, childName);
		SetEquipButtonSprite(go, equipMasterId, atlasCache);
	}
	
	/// <summary>
	/// go must be non-null, since GetComponent is called on it directly. It sets
	/// UIButton.normalSprite as well, so the button shows the same sprite when it goes back to its
	/// normal state after hover or press.
	/// </summary>
	public static void SetButtonSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		UISprite sprite = go.GetComponent<UISprite>();
		UIButton button = go.GetComponent<UIButton>();
		
		if(sprite != null) {
			sprite.atlas = atlas;
			sprite.spriteName = spriteName;
		}
		if(button != null) {
			button.normalSprite = spriteName;
		}
	}
	
	public static void SetEquipLvLabel(GameObject parent, string childName, BrisanixEquipmentCategoryType categoryType, int lv, int maxLv, bool detail)
	{
		TALDAREN.NGUIBridge.ChangeLabel(parent, childName, GetEquipLvLocalizedText(categoryType, lv, maxLv, detail));
	}
	
	/// <summary>
	/// Accessories get an empty string. When detail is true, the key Equip_Lv_003 gets two
	/// parameters, level then max level (for example 5 and 20). Otherwise Equip_Lv_001 gets only
	/// the level.
	/// </summary>
	public static string GetEquipLvLocalizedText(BrisanixEquipmentCategoryType categoryType, int lv, int maxLv, bool detail)
	{
		if (categoryType == BrisanixEquipmentCategoryType.ACCESSORY)
		{
			return string.Empty;
		}
		else
		{
			if (detail)
			{
				string key = "Equip_Lv_003";
				ArrayList paramList = new ArrayList();
				paramList.Add(lv);
				paramList.Add(maxLv);
				return TALDAREN.LocalizeManager.Get(key, paramList);
			}
			else
			{
				return TALDAREN.LocalizeManager.Get("Equip_Lv_001", lv);
			}
		}
	}
	
	/// <summary>
	/// Does nothing when either argument is null. Loads the atlas from "Atlas/Skill/" when no cache
	/// is given, and otherwise searches the cache. The sprite is left unchanged if no atlas is
	/// found.
	/// </summary>
	public static void SetSkillIcon(UISprite compSprite, SkillMaster masterInfo, UIAtlasCache atlasCache=null)
	{
		if(compSprite != null && masterInfo != null) {
			
			UIAtlas atlas = null;
			if( atlasCache == null ) {
				GameObject prefab = AssetsManager.instance.LoadResourceFromCache( "Atlas/Skill/" + masterInfo.atlas_name ) as GameObject;
				if( prefab == null ) {
					return;
				}
				atlas = prefab.GetComponent<UIAtlas>();
			}
			else {
				atlas = atlasCache.Search(masterInfo.atlas_name);
			}
			
			if(atlas != null)
			{
				compSprite.atlas = atlas;
				compSprite.spriteName = masterInfo.sprite_name;
			}
		}
	}
	
	public static void SetSkillIcon(GameObject container, string name, SkillMaster masterInfo, UIAtlasCache atlasCache=null)
	{
		UISprite compSprite = container.FindComponentAll<UISprite>(name);
		SetSkillIcon(compSprite, masterInfo, atlasCache);
	}
	
	/// <summary>
	/// Finds the sprite by child name and defers to the UISprite overload.
	/// </summary>
	public static void SetPresentSprite(GameObject container, string name, CommonDefine.PresentType presentType, uint eachId)
	{
		UISprite compSprite = container.FindComponentAll<UISprite>(name);
		SetPresentSprite(compSprite, presentType, eachId);
	}
	
	/// <summary>
	/// CommonDefine derives the atlas path and the sprite name from the present type and its id. A
	/// null or empty path leaves the sprite unchanged.
	/// </summary>
	public static void SetPresentSprite(UISprite sprite, CommonDefine.PresentType presentType, uint eachId)
	{
		if(sprite != null) {
			string path = CommonDefine.PresentIconAtlasPath(presentType, eachId);
			if(string.IsNullOrEmpty(path)) {
				return;
			}
			// The loaded prefab is checked for null before GetComponent, as in the equipment and
			// skill loaders.
			GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(path);
			if(prefab == null) {
				return;
			}
			UIAtlas atlas= prefab.GetComponent<UIAtlas>();
			if(atlas != null)
			{
				sprite.atlas = atlas;
				sprite.spriteName = CommonDefine.PresentIconSpriteName(presentType, eachId);
			}
		}
	}

	/// <summary>
	/// The small and large raid boss icons load the same atlas, "Atlas/" plus icon_atlas_name, and
	/// differ only in which sprite name from the skin master they apply.
	/// </summary>
	public static void SetRaidBossSmallIcon(GameObject container, string name, RaidBossSkinMaster skinMaster)
	{
		UISprite compSprite = container.FindComponentAll<UISprite>(name);
		SetRaidBossSmallIcon(compSprite, skinMaster);
	}

	public static void SetRaidBossSmallIcon(UISprite sprite, RaidBossSkinMaster skinMaster)
	{
		if (sprite != null)
		{
			// skinMaster is dereferenced without a check, so the caller must pass a non-null skin.
			GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Atlas/" + skinMaster.icon_atlas_name);
			if (prefab == null)
			{
				return;
			}
			UIAtlas atlas = prefab.GetComponent<UIAtlas>();
			if (atlas != null)
			{
				sprite.atlas = atlas;
				sprite.spriteName = skinMaster.small_icon_sprite_name;
			}
		}
	}

	public static void SetRaidBossLargeIcon(GameObject container, string name, RaidBossSkinMaster skinMaster)
	{
		UISprite compSprite = container.FindComponentAll<UISprite>(name);
		SetRaidBossLargeIcon(compSprite, skinMaster);
	}

	public static void SetRaidBossLargeIcon(UISprite sprite, RaidBossSkinMaster skinMaster)
	{
		if (sprite != null)
		{
			GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Atlas/" + skinMaster.icon_atlas_name);
			if (prefab == null)
			{
				return;
			}
			UIAtlas atlas = prefab.GetComponent<UIAtlas>();
			if (atlas != null)
			{
				sprite.atlas = atlas;
				sprite.spriteName = skinMaster.large_icon_sprite_name;
			}
		}
	}

	/// <summary>
	/// Run as a coroutine. It yields until the yes/no dialog completes, then reports true only if
	/// the pressed button was named "OKButton"; any other button gives false. The callback is
	/// optional and runs once, after the dialog closes.
	/// </summary>
	public static IEnumerator ShieldConfirmDialog(Action<bool> callback)
	{
		string title    = TALDAREN.LocalizeManager.Get("BattleMenu_Dialog_001_001");
		string body     = TALDAREN.LocalizeManager.Get("BattleMenu_Dialog_001_002");
		TALDAREN.DialogManager.DialogBase dialog = new BrisanixYesNoDialogS(title, body);
		bool isOk = false;
		yield return TALDAREN.DialogManager.instance.StartCoroutine(TALDAREN.DialogManager.instance.Exec(dialog, false, (buttonName) => {
			if(buttonName == "OKButton") {
				isOk = true;
			}
		}));
		if(callback != null){
			callback(isOk);
		}
	}
	
	/// <summary>
	/// Shows a single-button confirm dialog and yields until it is dismissed; the button handler is
	/// empty, so no result is reported.
	/// </summary>
	public static IEnumerator NotEnoughOrbDialog()
	{
		string title    = TALDAREN.LocalizeManager.Get("Magic_Stone_Empty_001_001");
		string body     = TALDAREN.LocalizeManager.Get("Magic_Stone_Empty_001_002");
		TALDAREN.DialogManager.DialogBase dialog = new BrisanixConfirmDialog(title, body, null);
		yield return TALDAREN.DialogManager.instance.StartCoroutine(TALDAREN.DialogManager.instance.Exec(dialog, false, (buttonName) => {
		}));
	}
	
	/// <summary>
	/// Unlike ShieldConfirmDialog, the callback runs inside the button handler whichever button was
	/// pressed, so callers should not expect a yes/no answer.
	/// </summary>
	public static IEnumerator RoomCreateErrorConfirmDialog(Action callback)
	{
		string title    = TALDAREN.LocalizeManager.Get("BattleMenu_Dialog_011_001");
		string body     = TALDAREN.LocalizeManager.Get("BattleMenu_Dialog_011_002");
		var dialog = new BrisanixConfirmDialogS(title, body, null);
		yield return TALDAREN.DialogManager.instance.StartCoroutine(TALDAREN.DialogManager.instance.Exec(dialog, false, (buttonName) => {
			if (callback != null)
			{
				callback();
			}
		}));
	}
	
	/// <summary>
	/// Same pattern as RoomCreateErrorConfirmDialog, with its own localization keys.
	/// </summary>
	public static IEnumerator RoomInErrorConfirmDialog(Action callback)
	{
		string title    = TALDAREN.LocalizeManager.Get("BattleMenu_Dialog_003_001");
		string body     = TALDAREN.LocalizeManager.Get("BattleMenu_Dialog_003_002");
		var dialog = new BrisanixConfirmDialogS(title, body, null);
		yield return TALDAREN.DialogManager.instance.StartCoroutine(TALDAREN.DialogManager.instance.Exec(dialog, false, (buttonName) => {
			if (callback != null)
			{
				callback();
			}
		}));
	}
	
	// 適当なオブジェクトにアタッチすると面倒なので、static クラスで BGM などを制御します
	public static void PlayBattleMenuBGM()
	{
		// Returns early when the battle menu track is already playing, so calling this again does
		// not restart the music. Otherwise it stops the current BGM, loops the battle menu cue,
		// and stops sound effect ID_258, which RestoreDefalutBGM plays again.
		if (BrisanixSoundManager.bgm.IsPlayingCueID(Brisanix.BGM.BG03_BattleMenu)) return;

		BrisanixSoundManager.bgm.Stop();
		BrisanixSoundManager.bgm.PlayLoop(Brisanix.BGM.BG03_BattleMenu);
		BrisanixSoundManager.se.StopCueID( Brisanix.SE.ID_258 );
	}

	public static void RestoreDefalutBGM()
	{
		// The mirror of PlayBattleMenuBGM. It skips everything if the basic BGM is already
		// playing, and otherwise plays that BGM once through Play rather than PlayLoop and
		// restarts sound effect ID_258.
		if (BrisanixSoundManager.bgm.IsPlayingCueID(Brisanix.BGM.BG02_Basic)) return;

		BrisanixSoundManager.bgm.Stop();
		BrisanixSoundManager.bgm.Play(Brisanix.BGM.BG02_Basic);
		BrisanixSoundManager.se.Play( Brisanix.SE.ID_258 );
	}

	/// <summary>
	/// Call on entering the battle menu and pair it with OnCloseBattleMenu. It sets the server
	/// routine's updateInterrupt flag, which OnCloseBattleMenu clears again, then switches the BGM,
	/// closes the active menu, hides the 3D icons and hides the room edit UI.
	/// </summary>
	public static void OnOpenBattleMenu()
	{
		BrisanixServerRoutineSubscription.instance.updateInterrupt = true;
		PlayBattleMenuBGM();

		// 戦闘メニュー移行時にメニューを閉じる
		BrisanixActiveMenuManager.instance.Close (false);
		
		// The game system manager and the edit room scene may not exist at this point, so each is
		// checked first; the active menu manager and the subscription instance are used without a
		// check.
		if(BrisanixGameSystemManager.instance != null) {
			BrisanixGameSystemManager.instance.Hide3DIcons();
		}
		
		if( TALDAREN.EditRoomSceneManager.isInstanciated ) {
			TALDAREN.EditRoomSceneManager.instance.ShowRoomEditUI( false );
		}
	}
	
	/// <summary>
	/// Undoes OnOpenBattleMenu in reverse order: it restores the scene UI first, then clears
	/// updateInterrupt, then restores the default BGM.
	/// </summary>
	public static void OnCloseBattleMenu()
	{
		if( TALDAREN.EditRoomSceneManager.isInstanciated ) {
			TALDAREN.EditRoomSceneManager.instance.ShowRoomEditUI( true );
		}
		
		if(BrisanixGameSystemManager.instance != null) {
			BrisanixGameSystemManager.instance.Show3DIcons();
		}

		BrisanixServerRoutineSubscription.instance.updateInterrupt = false;
		RestoreDefalutBGM();
	}

	/// <summary>
	/// The text parameter is not passed on; the spinner is started with a fixed flag, and this
	/// method is the one path used by both loading-icon classes.
	/// </summary>
	public static void StartLoadingIcon(string text)
	{
		BrisanixGameSystemManager.instance.StartLoadSpinner(true);
	}

	public static void StopLoadingIcon()
	{
		BrisanixGameSystemManager.instance.StopLoadSpinner();
	}
	
	/// <summary>
	/// A default-constructed value has zero grade point and zero monsters, which is what the
	/// null-input paths return.
	/// </summary>
	public struct CastleDifficulty
	{
		public uint monsterNum;
		public uint gradePoint;
	};
	
	/// <summary>
	/// Builds a CastleInfo from the local town. Units with a builder at work are skipped. Each
	/// stocked monster's level comes from BrisanixMonsterManager. The NPC boss is made from the
	/// given deck and level.
	/// </summary>
	public static CastleDifficulty CalcCastleDifficultyMySelf(int level, LogicPlayerData.TmpBrisanixDecks deck, LogicPlayerData.TmpBrisanixEquipments equipment)
	{
		// マスターデータ作る
		CastleInfo castleInfo = new CastleInfo();
		{
			// 自分の街情報詰めます
			List<LogicUnit> logicUnitList = LogicDataBase.instance.GetAllUnit();
			foreach(LogicUnit unit in logicUnitList)
			{
				// Units under construction add nothing: no building points, no monsters, no guild
				// boss.
				if(unit.isBuilderWorking) continue;
				
				CastleInfo.UnitInfo unitInfo = new CastleInfo.UnitInfo();
				unitInfo.unitType = unit.unitType;
				unitInfo.lv       = unit.level;
				castleInfo.units.Add(unitInfo);
				
				List<LogicUnit.MonsterDesc> monsterList = unit.GetStockedMonsters();
				
				if(monsterList != null){
					foreach(LogicUnit.MonsterDesc monster in monsterList)
					{
						CastleInfo.MonsterInfo monsterInfo = new CastleInfo.MonsterInfo();
						monsterInfo.id  = monster.monster_id;
						// The level is read from the monster manager's info for this id, not from
						// the stocked entry.
						monsterInfo.lv  = BrisanixMonsterManager.instance.GetMonsterInfo(monster.monster_id).level;
						monsterInfo.num = monster.num;
						castleInfo.monsters.Add(monsterInfo);
					}
				}
				
				CommonResponse.TARGET_PLAYER_STATUS summonPlayerStatus = unit.GetSummonPlayerStatus();
				if(summonPlayerStatus!=null)
				{
					// Any unit with a summoned player replaces the guild boss, so if several units
					// have one, only the last unit in the list counts.
					castleInfo.guildBoss = new CastleInfo.PlayerInfo();
					castleInfo.guildBoss.equips = new List<int>{	summonPlayerStatus.equipments.wpn_info.id,
																	summonPlayerStatus.equipments.hlm_info.id,
																	summonPlayerStatus.equipments.bda_info.id,
																	summonPlayerStatus.equipments.glv_info.id,
																	summonPlayerStatus.equipments.bts_info.id,
																	summonPlayerStatus.equipments.acs_info.id
					};
					castleInfo.guildBoss.lv = summonPlayerStatus.status.lv;
				}
			}

			// NPCの情報詰めます
			castleInfo.npcBoss = new CastleInfo.PlayerInfo();
			// The six equipment slots are always listed in the order weapon, helm, body, glove,
			// boots, accessory. GetMasterID turns the deck's user item ids into master ids, and
			// CalcPlayerDifficulty later treats a master id of 0 as an empty slot.
			castleInfo.npcBoss.equips = new List<int>{	equipment.GetMasterID( deck.user_weapon_id ),
														equipment.GetMasterID( deck.hlm_user_armor_id ),
														equipment.GetMasterID( deck.bda_user_armor_id ),
														equipment.GetMasterID( deck.glv_user_armor_id ),
														equipment.GetMasterID( deck.bts_user_armor_id ),
														equipment.GetMasterID( deck.user_accessory_id) };
			castleInfo.npcBoss.lv = level;
		}
		
		return CalcCastleDifficulty(castleInfo);
	}
	
	/// <summary>
	/// The same construction as CalcCastleDifficultyMySelf, taken from another player's unit list.
	/// Monster levels are taken from a separate status array.
	/// </summary>
	public static CastleDifficulty CalcCastleDifficultyOthers(int level, LogicPlayerData.TmpBrisanixDecks deck, LogicPlayerData.TmpBrisanixEquipments equipment, UserUnitsList.Response currentUnitsList, PlayersStatus.Response.Monster[] monsterLvInfo)
	{
		// マスターデータ作る
		CastleInfo castleInfo = new CastleInfo();
		{
			// 他人の街情報詰めます
			foreach(UserUnitsList.Unit unit in currentUnitsList.unit_list)
			{
				// Only units whose status is 0 are counted; any other status is skipped entirely.
				if(unit.status != 0)	continue;
				
				CastleInfo.UnitInfo unitInfo = new CastleInfo.UnitInfo();
				unitInfo.unitType = unit.building_id;
				unitInfo.lv       = unit.level;
				castleInfo.units.Add(unitInfo);
				
				var monsters = unit.monsters;
				if(monsters != null){
					foreach(UserUnitsList.Monsters.Stocked monster in monsters.stocked)
					{
						CastleInfo.MonsterInfo monsterInfo = new CastleInfo.MonsterInfo();
						monsterInfo.id  = monster.monster_id;
						// Linear search for the monster's level. If the id is absent, lv stays 0:
						// the monster's count still goes into monsterNum, but
						// CalcMonsterDifficulty adds 0 GP for it.
						foreach(PlayersStatus.Response.Monster lvInfo in monsterLvInfo){
							if(lvInfo.monster_id == monster.monster_id){
								monsterInfo.lv = lvInfo.lv;
								break;
							}
						}
						monsterInfo.num = monster.num;
						castleInfo.monsters.Add(monsterInfo);
					}
				}
				
				var summonPlayerStatus = unit.summon_player_status;
				if(summonPlayerStatus!=null)
				{
					castleInfo.guildBoss = new CastleInfo.PlayerInfo();
					castleInfo.guildBoss.equips = new List<int>{	summonPlayerStatus.equipments.wpn_info.id,
																	summonPlayerStatus.equipments.hlm_info.id,
																	summonPlayerStatus.equipments.bda_info.id,
																	summonPlayerStatus.equipments.glv_info.id,
																	summonPlayerStatus.equipments.bts_info.id,
																	summonPlayerStatus.equipments.acs_info.id
					};
					castleInfo.guildBoss.lv = summonPlayerStatus.status.lv;
				}
			}
			
			// NPCの情報詰めます
			castleInfo.npcBoss = new CastleInfo.PlayerInfo();
			castleInfo.npcBoss.equips = new List<int>{	equipment.GetMasterID( deck.user_weapon_id ),
														equipment.GetMasterID( deck.hlm_user_armor_id ),
														equipment.GetMasterID( deck.bda_user_armor_id ),
														equipment.GetMasterID( deck.glv_user_armor_id ),
														equipment.GetMasterID( deck.bts_user_armor_id ),
														equipment.GetMasterID( deck.user_accessory_id) };
			castleInfo.npcBoss.lv = level;
		}
		
		return CalcCastleDifficulty(castleInfo);
	}

	/// <summary>
	/// A null userInfo gives zero difficulty. Otherwise only finished buildings (is_build_end) are
	/// counted, monster levels come straight from the response, and the NPC boss is built from the
	/// player's own equipment and level.
	/// </summary>
	public static CastleDifficulty CalcCastleDifficulty(CommonResponse.MATCHING_USER_INFO userInfo)
	{
		if (userInfo == null)
		{
			return new CastleDifficulty();
		}
		
		// マスターデータ作る
		CastleInfo castleInfo = new CastleInfo();
		{
			// 街情報詰めます
			foreach(CommonResponse.SubDescription.UnitInfo unit in userInfo.unit_list)
			{
				if(!unit.is_build_end)	continue;
				
				CastleInfo.UnitInfo unitInfo = new CastleInfo.UnitInfo();
				unitInfo.unitType = unit.building_id;
				unitInfo.lv       = unit.level;
				castleInfo.units.Add(unitInfo);
				
				CommonResponse.SubDescription.Monster[] monsterList = unit.monsters;
				if(monsterList != null){
					foreach(CommonResponse.SubDescription.Monster monster in monsterList)
					{
						CastleInfo.MonsterInfo monsterInfo = new CastleInfo.MonsterInfo();
						monsterInfo.id  = monster.monster_id;
						monsterInfo.lv  = monster.lv;
						monsterInfo.num = monster.num;
						castleInfo.monsters.Add(monsterInfo);
					}
				}
				
				CommonResponse.TARGET_PLAYER_STATUS summonPlayerStatus = unit.summon_player_status;
				if(summonPlayerStatus!=null)
				{
					castleInfo.guildBoss = new CastleInfo.PlayerInfo();
					castleInfo.guildBoss.equips = new List<int>{	summonPlayerStatus.equipments.wpn_info.id,
																	summonPlayerStatus.equipments.hlm_info.id,
																	summonPlayerStatus.equipments.bda_info.id,
																	summonPlayerStatus.equipments.glv_info.id,
																	summonPlayerStatus.equipments.bts_info.id,
																	summonPlayerStatus.equipments.acs_info.id
					};
					castleInfo.guildBoss.lv = summonPlayerStatus.status.lv;
				}
			}
			
			// NPCの情報詰めます
			castleInfo.npcBoss = new CastleInfo.PlayerInfo();
			// Here the ids come from the response's equipment info and are used as master ids
			// directly, with no GetMasterID conversion; the slot order matches the other builders.
			castleInfo.npcBoss.equips = new List<int>{	userInfo.player_status.equipments.wpn_info.id,
														userInfo.player_status.equipments.hlm_info.id,
														userInfo.player_status.equipments.bda_info.id,
														userInfo.player_status.equipments.glv_info.id,
														userInfo.player_status.equipments.bts_info.id,
														userInfo.player_status.equipments.acs_info.id };
			castleInfo.npcBoss.lv = userInfo.player_status.status.lv;
		}

		return CalcCastleDifficulty(castleInfo);
	}
	
	/// <summary>
	/// Each of the three SetCastleDifficulty* methods pairs one CastleInfo builder with
	/// SetCastleDifficultyLabel; either label may be null.
	/// </summary>
	public static void SetCastleDifficultySpriteMySelf(UILabel rankLabel, UILabel monsterNumLabel, int level, LogicPlayerData.TmpBrisanixDecks deck, LogicPlayerData.TmpBrisanixEquipments equipment)
	{
		CastleDifficulty difficulty = CalcCastleDifficultyMySelf(level, deck, equipment);
		SetCastleDifficultyLabel(rankLabel, monsterNumLabel, difficulty);
	}
	
	public static void SetCastleDifficultySpriteOthers(UILabel rankLabel, UILabel monsterNumLabel, int level, LogicPlayerData.TmpBrisanixDecks deck, LogicPlayerData.TmpBrisanixEquipments equipment, UserUnitsList.Response unitsList, PlayersStatus.Response.Monster[] monsterLvInfo)
	{
		CastleDifficulty difficulty = CalcCastleDifficultyOthers(level, deck, equipment, unitsList, monsterLvInfo);
		SetCastleDifficultyLabel(rankLabel, monsterNumLabel, difficulty);
	}
	
	public static void SetCastleDifficultySprite(UILabel rankLabel, UILabel monsterNumLabel, CommonResponse.MATCHING_USER_INFO userInfo)
	{
		CastleDifficulty difficulty = CalcCastleDifficulty(userInfo);
		SetCastleDifficultyLabel(rankLabel, monsterNumLabel, difficulty);
	}

	/// <summary>
	/// The rank label is updated only if the rank id maps to an entry in the castle difficulty
	/// master. Otherwise it keeps its old text. The monster label shows the raw count.
	/// </summary>
	static void SetCastleDifficultyLabel(UILabel rankLabel, UILabel monsterNumLabel, CastleDifficulty difficulty)
	{
		int rankID = ConvertGradePointToRankID(difficulty.gradePoint);
		if(rankLabel!=null && Worker.WorkerMasterData.instance.castleDifficulty.ContainsKey(rankID)){
			rankLabel.text = TALDAREN.LocalizeManager.Get(Worker.WorkerMasterData.instance.castleDifficulty[rankID].text);
		}
		if(monsterNumLabel!=null){
			monsterNumLabel.text = difficulty.monsterNum.ToString();
		}
	}
	
	#region Calc Castle Difficulty
	
	/// <summary>
	/// The input to the difficulty calculation. Both lists start empty, so an empty town sums to
	/// zero. Either boss may stay null, and a null boss adds no points.
	/// </summary>
	public class CastleInfo {
		public List<MonsterInfo> monsters = new List<MonsterInfo>();
		public PlayerInfo guildBoss;
		public PlayerInfo npcBoss;
		public List<UnitInfo> units = new List<UnitInfo>();
		
		// 街内の各情報
		public class MonsterInfo {
			public int id;
			public int lv;
			public int num;
		}
		public class UnitInfo {
			public int unitType;
			public int lv;
		}
		public class PlayerInfo {
			public List<int> equips;
			public int lv;
		}
	}
	
	/// <summary>
	/// The grade point is the sum of the building points, the monster points, the scaled guild boss
	/// points and the NPC boss points. Example: buildings 120, monsters 36, guild boss 200 with a
	/// rate of 0.5 gives 100, NPC boss 60, for a total of 316. monsterNum sums the num of each
	/// stocked entry, whether or not it scored any points.
	/// </summary>
	public static CastleDifficulty CalcCastleDifficulty(CastleInfo castleInfo)
	{
		if(castleInfo == null) return new CastleDifficulty();
		
		uint bulidingGP = 0;
		foreach(CastleInfo.UnitInfo unit in castleInfo.units)
		{
			bulidingGP += CalcUnitDifficulty(unit);
		}
		
		uint monsterGP = 0;
		uint monsterNum = 0;
		foreach(CastleInfo.MonsterInfo monster in castleInfo.monsters)
		{
			monsterGP  += CalcMonsterDifficulty(monster);
			monsterNum += (uint)monster.num;
		}
		
		uint guildBossGP = CalcPlayerDifficulty(castleInfo.guildBoss);
		// The guild boss score is multiplied by a float rate from the constants master and
		// truncated toward zero by the uint cast; the NPC boss score is not scaled.
		guildBossGP = (uint)((float)guildBossGP * Worker.WorkerMasterData.instance.constants.summon_player_grade_point_rate);
		
		uint npcBossGP = CalcPlayerDifficulty(castleInfo.npcBoss);
		
		CastleDifficulty result = new CastleDifficulty();
		result.gradePoint = bulidingGP + monsterGP + guildBossGP + npcBossGP;
		result.monsterNum = monsterNum;
		
		return result;
	}
	
	/// <summary>
	/// Returns the highest rank id whose threshold the grade point reaches. The result does not
	/// depend on the dictionary's order. Example: thresholds id1 = 0, id2 = 100 and id3 = 300 with
	/// a grade point of 150 give 2. If no threshold is reached, it returns 0.
	/// </summary>
	static int ConvertGradePointToRankID(uint gradePoint)
	{
		int rankID = 0;
		foreach(global::CastleDifficulty info in Worker.WorkerMasterData.instance.castleDifficulty.Values)
		{
			if(gradePoint >= info.grade_point && rankID < info.id) rankID = info.id;
		}
		return rankID;
	}
	
	/// <summary>
	/// A player's score is their level plus one tier bonus per equipped item. Null entries and
	/// tiers missing from the tier table are skipped, and an equipment type outside the six
	/// categories adds nothing. Example: level 30 with a weapon worth 20 and a helm worth 10 gives
	/// 60.
	/// </summary>
	static uint ConvertFromParamToGP(int level, List<EquipmentDescMaster> equipList)
	{
		uint tierGPTotal = 0;
		foreach(EquipmentDescMaster equip in equipList)
		{
			if(equip == null || !Worker.WorkerMasterData.instance.tierCastleDifficulty.ContainsKey(equip.tier)) continue;

			TierCastleDifficulty tierGP = Worker.WorkerMasterData.instance.tierCastleDifficulty[equip.tier];

			switch(equip.equipment_type)
			{
			case (int)CommonDefine.EquipCategory.WEAPON:
				tierGPTotal += tierGP.wpn_gp; break;
			case (int)CommonDefine.EquipCategory.HELM:
				tierGPTotal += tierGP.hlm_gp; break;
			case (int)CommonDefine.EquipCategory.BODY_ARMOR:
				tierGPTotal += tierGP.bda_gp; break;
			case (int)CommonDefine.EquipCategory.GLOVE_ARMOR:
				tierGPTotal += tierGP.glv_gp; break;
			case (int)CommonDefine.EquipCategory.BOOTS_ARMOR:
				tierGPTotal += tierGP.bts_gp; break;
			case (int)CommonDefine.EquipCategory.ACCESSORY:
				tierGPTotal += tierGP.acs_gp; break;
			}
		}

		// int plus uint is computed as long in C#, and the cast converts the sum back to uint.
		return (uint)(level + tierGPTotal);
	}
	
	/// <summary>
	/// Reads the grade point for the building type at its level from the building master. An
	/// unknown type or level adds 0.
	/// </summary>
	static uint CalcUnitDifficulty(CastleInfo.UnitInfo unit)
	{
		uint bulidingGP = 0;
		
		BuildingMaster buildingMaster = null;
		if(Worker.WorkerMasterData.instance.buildingMaster.TryGetValue( unit.unitType, out buildingMaster )){
			BuildingLevelInfo levelInfo   = buildingMaster.GetLevelInfo((uint)unit.lv);
			if(levelInfo!=null){
				bulidingGP += levelInfo.grade_point;
			}
		}		
		return bulidingGP;
	}

	static uint CalcMonsterDifficulty(CastleInfo.MonsterInfo monster)
	{
		uint monsterGP = 0;

		MonsterMaster master = null;
		if(Worker.WorkerMasterData.instance.monsterMaster.TryGetValue( monster.id, out master )){
			// Levels are treated as 1-based: level 1 reads entry 0, and any level at or past the
			// table length is clamped to the last entry. Example: with 5 entries, lv 7 reads index
			// 4 and lv 3 reads index 2. A level of 0 or below gives a negative index, which the
			// check after this line excludes.
			int levelInfoIndex = (monster.lv >= master.level_info.Length) ? master.level_info.Length-1 : monster.lv-1;
			if(levelInfoIndex >= 0 && master.level_info.Length > levelInfoIndex){
				// The per-level grade point is multiplied by the stock count. For example, 12
				// points with num 3 gives 36.
				monsterGP  += master.level_info[levelInfoIndex].grade_point * (uint)monster.num;
			}
		}		
		return monsterGP;
	}
	
	/// <summary>
	/// Returns 0 for a null player. player.equips must be non-null; ConvertAll keeps the list
	/// order.
	/// </summary>
	static uint CalcPlayerDifficulty(CastleInfo.PlayerInfo player)
	{
		uint playerGP = 0;
		if(player!=null)
		{
			var equipDescList = player.equips.ConvertAll( delegate(int masterID) {
				// A master id of 0 becomes null without a master lookup, and ConvertFromParamToGP
				// skips null entries.
				return (masterID != 0) ? Worker.WorkerMasterData.instance.GetEquipmentInfo(masterID) : null;
			});
			
			playerGP = ConvertFromParamToGP(player.lv, equipDescList);
		}
		return playerGP;
	}

	#endregion
	
	#region Raid Time

	/// <summary>
	/// Returns the seconds left until the current raid event ends, or 0 when no event is current.
	/// </summary>
	public static long CalcRaidTimeLimit()
	{
		RaidEventMaster raidEvent = Worker.WorkerMasterData.instance.GetCurrentRaidEvent();
		if (raidEvent != null)
		{
			// DateTime ticks are 100 ns each, so dividing by 10,000,000 turns both the end time
			// and the device time into whole seconds.
			const long DecreaseTicks = 10000000;
			long endTime = (raidEvent.end_at.Ticks) / DecreaseTicks;
			long clock = TALDAREN.Clock.instance.GetTime();			// offset値取得
			// The device clock in seconds is corrected by the offset from TALDAREN.Clock, so the
			// difference is measured against that corrected time.
			long deviceTime = (DateTime.Now.Ticks) / DecreaseTicks - clock;	// 端末の時刻取得
			return endTime - deviceTime;
		}
		return 0;
	}

	/// <summary>
	/// Shows the ended text when the remaining time is zero or less. Otherwise the remaining time
	/// is formatted by the clock's shield formatter and passed as the parameter of Raid_003_001. A
	/// null label does nothing.
	/// </summary>
	public static void SetRaidTimeLimitText(UILabel label, long timeLimit)
	{
		// timeLimit is compared with TALDAREN.Clock time, so it must be on the same scale as GetTime. A
		// value of zero or less shows the ended text.
		long remainTime = timeLimit - TALDAREN.Clock.instance.GetTime();
		if (label != null)
		{
			if (remainTime <= 0)
			{
				label.text = TALDAREN.LocalizeManager.Get("Raid_003_002");
			}
			else
			{
				label.text = TALDAREN.LocalizeManager.Get("Raid_003_001", TALDAREN.Clock.instance.ConvertShieldFormatText(remainTime));
			}
		}
	}
	
	#endregion

	#region ListItemHelperComponent

	/// <summary>
	/// A generic MonoBehaviour for list entries. It keeps the item bound by Setup and fades the
	/// object's color in or out with a single TweenColor.
	/// </summary>
	public class ListItemHelperComponent<DATA> : MonoBehaviour
	{
		TweenColor tween;

		/// <summary>
		/// Only Setup assigns this; until it is called it holds default(DATA).
		/// </summary>
		public DATA data { get; private set; }

		public void Setup(DATA data)
		{
			this.data = data;
		}

		/// <summary>
		/// Fades from clear to white over duration seconds; TweenDisappear runs the reverse.
		/// </summary>
		public void TweenAppear(float duration)
		{
			PlayTweenColor(Color.clear, Color.white, duration);
		}

		public void TweenDisappear(float duration)
		{
			PlayTweenColor(Color.white, Color.clear, duration);
		}

		/// <summary>
		/// The TweenColor is added on the first call and reused afterwards, so repeated calls do
		/// not stack tween components.
		/// </summary>
		void PlayTweenColor(Color from, Color to, float duration)
		{
			if (tween == null)
			{
				tween = gameObject.AddComponent<TweenColor>();
			}
			tween.from = from;
			tween.to = to;
			tween.duration = duration;
			// The tween is reset before it plays, so a call made while a fade is still running
			// restarts from the new from color instead of continuing the old tween.
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}

	#endregion
}
