/*
 * Keeps the player's forging-material stock and routes forge-building UI actions to the matching
 * pages and server calls. Initialize fills the material table from master data and server counts,
 * fixes the order used for the "forgable" balloon, and registers one EquipmentInfo per equipment
 * master entry. It must run before the other members are used. Each count change in
 * ForgingMaterialDesc sets ballonRefreshFlg, and Update rescans on the next frame. The unit
 * members are set by the click and animation handlers, and the forging, quick-finish and breakdown
 * calls read them.
 */
using TALDAREN;
using GameServer;
using GameServer.Protocol;
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;
using Worker;
using TALDAREN.Logic;

/// <summary>
/// Scene-wide singleton. currentUnit must be set, by OnForgingButtonClicked or
/// OnForgingAnimationFinished, before any member that reads it.
/// </summary>
public class BrisanixForgeManager : SingletonMonoBehaviour<BrisanixForgeManager> {
	// 素材の所持可能上限
	public static readonly int MaterialCapacity = 99;

    public readonly Dictionary<MyPageDeckController.EquipmentSortType, string> sortLabelTable = new Dictionary<MyPageDeckController.EquipmentSortType, string>
    {
        { MyPageDeckController.EquipmentSortType.None, string.Empty },
        { MyPageDeckController.EquipmentSortType.Kind, "AboutUser_004_003" },
        { MyPageDeckController.EquipmentSortType.Date, "AboutUser_004_004" },
        { MyPageDeckController.EquipmentSortType.Atk, "AboutUser_004_009" },
        { MyPageDeckController.EquipmentSortType.Def, "AboutUser_004_011" },
        { MyPageDeckController.EquipmentSortType.Attribute, "AboutUser_004_005" },
        { MyPageDeckController.EquipmentSortType.Favorite, "AboutUser_004_006" },
        { MyPageDeckController.EquipmentSortType.Rarelity, "AboutUser_004_007" },
        { MyPageDeckController.EquipmentSortType.EquipCost, "AboutUser_004_013" },
        { MyPageDeckController.EquipmentSortType.HasBonus, "AboutUser_004_015" },
        { MyPageDeckController.EquipmentSortType.EquipLV, "Enhancing_005_002" }
    };

	// ユニットID
	public int currentUnitID { get { return currentUnit.unitID; } }

	// 現在作業中のユニット
	public BrisanixLogicUForge currentUnit;
	public TALDAREN.Unit currentGoUnit;
	/// <summary>
	/// Looks up the material for the unit's current forging item, so that item's materialID must be
	/// a key loaded by Initialize.
	/// </summary>
	public ForgingMaterialDesc currentForgingDesc {
		get { return materials [currentUnit.currentForgingItem.materialID]; }
	}
	public int currentForgedEquipmentID {
		get { return currentUnit.currentForgingItem.equipmentID; }
	}

	public bool semaphore;
	// ====================
	// 素材データ
	// ====================
	public Dictionary<int, ForgingMaterialDesc> materials = new Dictionary<int, ForgingMaterialDesc> ();

	// 素材選択中
	public ForgingMaterialDesc selectedMaterialDesc;

	// バルーンソート用
	List<int> ballonSortList = new List<int>();
	/// <summary>
	/// Holds the first forgable material in ballonSortList order, or -1 when none can be forged.
	/// </summary>
	public int ballonMaterialKey = -1;

	[HideInInspector]
	public bool ballonRefreshFlg = false;
	/// <summary>
	/// Count changes only raise a flag, so several changes in one frame cost a single rescan here
	/// rather than one scan each.
	/// </summary>
	void Update(){
		if (ballonRefreshFlg) {
			UpdateForgableBallon ();
			ballonRefreshFlg = false;
		}
	}

	/// <summary>
	/// Rebuilds the table on each call, starting every entry at the default count, then applies
	/// server counts. A server material_id that is missing from the master table throws
	/// KeyNotFoundException.
	/// </summary>
	public void Initialize (PlayersStatus.Response.Materials[] mat) {
		ballonRefreshFlg = false;
		materials = new Dictionary<int, ForgingMaterialDesc> ();

		foreach (var data in WorkerMasterData.instance.forgingMaterialMaster.Values) {
			ForgingMaterialDesc work = new ForgingMaterialDesc ();

			work.material_id = data.id;
			materials.Add (work.material_id, work);
		}
		if (mat != null) {
			foreach(var m in mat) {
				materials [m.material_id].SetNum (m.num);
			}
		}
		// バルーンソートリスト
		var sortlist = new List<ForgingMaterialDesc> (materials.Values);

		// Orders by tier, highest first, then by material_type, lowest first. With tiers 3 and 1,
		// tier 3 comes first. Within one tier, type 12 comes before type 22.
		sortlist.Sort ((a, b) => {
			if (a.tier > b.tier) {
				return -1;
			}else if (a.tier == b.tier) {
				return a.material_type - b.material_type;
			} else {
				return 1;
			}
		});
		ballonSortList = new List<int> ();
		foreach (var data in sortlist) {
			ballonSortList.Add (data.material_id);
		}

		// Clears earlier registrations so that a repeat Initialize does not carry over isAcquired
		// flags. SetAcquiredFlag depends on every equipment id being registered here.
		EquipmentDataHelper.Clear ();

		foreach (var equipmentMaster in WorkerMasterData.instance.equipmentMaster.Values) {
			var info = new EquipmentInfo (equipmentMaster.id);
			EquipmentDataHelper.Register (info);
		}
	}

	public void OnForgingButtonClicked(TALDAREN.Unit unit) {
		selectedMaterialDesc = null;
		currentGoUnit = unit;
		// The cast assumes the unit's logic object is a BrisanixLogicUForge. States other than
		// these three open no page.
		currentUnit = (BrisanixLogicUForge) LogicDataBase.instance.GetUnitObject (unit.GetUnitID ());
		switch (currentUnit.state) {
		case BrisanixLogicUForge.State.Waiting:
			SingletonMonoBehaviour<BrisanixForge_ForgingMaterialPage>.instance.OpenForgePage ();
			break;
		case BrisanixLogicUForge.State.Forging:
			SingletonMonoBehaviour<BrisanixForge_ForgingPage>.instance.Open ();
			break;
		case BrisanixLogicUForge.State.ForgingFinished:
			SingletonMonoBehaviour<BrisanixForge_ForgingPage>.instance.Open ();
			break;
		}
	}

	public void OnEnhanceButtonClicked() {
		SingletonMonoBehaviour<BrisanixForge_EnhancePage>.instance.Open ();
	}

	public void OnPicBookButtonClicked(){
		SingletonMonoBehaviour<BrisanixForge_ForgingMaterialPage>.instance.OpenPicBookPage ();
	}

	public void OnForgingMaterialSelected(ForgingMaterialDesc desc) {
		selectedMaterialDesc = desc;
		SingletonMonoBehaviour<BrisanixForge_ForgingMaterialPage>.instance.ShowMaterialInfoDialog ();
	}

	public ForgingItemDesc GetForgingItemDesc () {
		return currentUnit.currentForgingItem;
	}

	/// <summary>
	/// Does nothing when no material is selected. Input and GUI interaction stay disabled until the
	/// server callback returns the same handles. The first callback is ignored, and only a server
	/// success schedules the completion notification.
	/// </summary>
	public void Forging() {
		if (selectedMaterialDesc != null) {
			GameSystemManager.instance.StartLoadSpinner(true);

			int disableInputHandle = BrisanixGameSystemManager.instance.DisableInput();
			int disableGUIInteractionHandle = BrisanixGameSystemManager.instance.DisableGUIInteraction();

			StartCoroutine(BrisanixCommandManager.instance.Forging(currentUnit, selectedMaterialDesc.material_id, (isSuccess) => {
			}, (isServerSuccess) => {
				BrisanixGameSystemManager.instance.EnableInput(disableInputHandle);
				BrisanixGameSystemManager.instance.EnableGUIInteraction(disableGUIInteractionHandle);
				CloseForgingPages();
				GameSystemManager.instance.StopLoadSpinner();

				if (isServerSuccess == true) {
					LocalNotificationEventProcess.instance.NotificateAlchemyCompleted (currentUnit);
				}
			}));
		}
	}

	/// <summary>
	/// Charges the quick-finish cost at the current clock time first. On any result other than
	/// Success it reports false and sends no request.
	/// </summary>
	public IEnumerator QuickFinish (Action<bool> callback) {
		bool isDone = false;
		yield return StartCoroutine (BrisanixResourceCostProcess.Create ().Exec (currentUnit.GetQuickFinishCost (Clock.instance.GetTime ()), (result) => {
			if(result == BrisanixResourceCostProcess.Result.Success) {
				isDone = true;
			}
		}));
		
		if(!isDone) {
			callback (false);
			yield break;
		}

		GameSystemManager.instance.StartLoadSpinner (true);

		// Not yielded, so the coroutine ends before the server replies. The outcome reaches the
		// caller only through the callback.
		StartCoroutine(BrisanixCommandManager.instance.ForgingQuickFinish (currentUnit, (isSuccess) => {
			CloseForgingPages ();
			BrisanixSoundManager.se.Play (Brisanix.SE.ID_202);
			GameSystemManager.instance.StopLoadSpinner ();
			callback (isSuccess);
		}));
	}

	/// <summary>
	/// On success, marks the equipment as acquired, sets the material count from the server unless
	/// isCapacityOver is true, and adds breakdownGem as free gems. On error it only stops the
	/// spinner and never calls callback.
	/// </summary>
	public void BreakdownForgingEquipment (int equipmentID, int materialID, int breakdownGem, bool isCapacityOver, Action callback ) {
		BrisanixGameSystemManager.instance.StartLoadSpinner (true);


		UserForgesApart.Request apartRequest = new UserForgesApart.Request ();
		apartRequest.unit_id = currentUnitID;
		apartRequest.time = (uint)Clock.instance.GetTime ();
		BrisanixServiceManager.service.gsConnection.UserForgesApart (apartRequest, (response, err) => {
			if (err == AsyncRequestError.NONE) {
				SetAcquiredFlag (equipmentID);

				if( isCapacityOver == false ) {
					SingletonMonoBehaviour<BrisanixForgeManager>.instance.materials [response.material_id].SetNum (response.after_material_num);
				}

				LogicPlayerData logicPlayerData = LogicDataBase.instance.GetPlayerData ();
				logicPlayerData.AddGem (GemType.Free, breakdownGem);

				BrisanixGameSystemManager.instance.StopLoadSpinner ();
				callback();
			} else {
				BrisanixGameSystemManager.instance.StopLoadSpinner ();
			}
		});
	}

	public void CloseForgingPages() {
		SingletonMonoBehaviour<BrisanixForge_ForgingBasePage>.instance.CloseForgingPages ();
	}

	public void OnForgingFinished() {
		currentUnit.OnForgingFinished ();
		CloseForgingPages ();
	}

	/// <summary>
	/// Takes the unit from the animating object instead of from the last button click.
	/// </summary>
	public void OnForgingAnimationFinished(TALDAREN.Unit unit){
		currentUnit = (BrisanixLogicUForge)unit.logic;

		if (currentUnit.currentForgingItem.isNew == true) {
			UserForgesDownNewFlag.Request req = new UserForgesDownNewFlag.Request ();
			req.unit_id = unit.GetUnitID ();
			req.time = (uint)Clock.instance.GetTime ();
			// Sent without waiting, and the reply is ignored.
			BrisanixServiceManager.service.gsConnection.UserForgesDownNewFlag (req, (response, err) => {});
		}
		currentUnit.OnForgingAnimationFinished ();
		// Assigned before Open so that closing the animation page releases the unit's selection
		// semaphore.
		SingletonMonoBehaviour<BrisanixForge_ForgingAnimationPage>.instance.closeCallback = () => {
			unit.isSelectActionSemaphore = false;
		};
		SingletonMonoBehaviour<BrisanixForge_ForgingAnimationPage>.instance.Open();
	}


	// 所持素材のリストを作成する
	public List<ForgingMaterialDesc> GetMaterialList(ForgingMaterialSort sortType = ForgingMaterialSort.All ) {
		List<ForgingMaterialDesc> list = new List<ForgingMaterialDesc> ();
		foreach (ForgingMaterialDesc desc in materials.Values) {
			list.Add (desc);
		}
		return list;
	}

	/// <summary>
	/// Returns the id of the last material whose type and tier match the equipment, or 0 when none
	/// match.
	/// </summary>
	public int GetMaterialID (int equipmentID) {
		int materialID = 0;
		EquipmentDescMaster equipment =  WorkerMasterData.instance.GetEquipmentInfo (equipmentID);
		foreach (ForgingMaterialDesc desc in materials.Values) {
			if (desc.Check (equipment.material_type, equipment.tier)) {
				materialID = desc.material_id;
			}
		}
		return materialID;
	}

	/// <summary>
	/// Counts are capped at MaterialCapacity by ForgingMaterialDesc.Add.
	/// </summary>
	public void AddMaterial(int materialID, int num) {
		materials [materialID].Add (num);
	}


	public void UpdateForgableBallon() {
		ballonMaterialKey = -1;
		// Relies on Initialize having filled ballonSortList with keys that exist in materials.
		foreach (var key in ballonSortList) {
			if (materials [key].isForgable == true) {
				ballonMaterialKey = key;
				break;
			}
		}
	}

	/// <summary>
	/// The response handler only records the outcome. The loop then checks once per frame and calls
	/// callback after the reply arrives.
	/// </summary>
	public IEnumerator InitializeAcquiredList(Action<bool> callback) {
		bool? result = null;
		UserForgesAcquiredList.Request request = new UserForgesAcquiredList.Request ();
		BrisanixServiceManager.service.gsConnection.UserForgesAcquiredList (request, (response, err) => {
			if (err == AsyncRequestError.NONE) {
				if (response.list != null) {
					for(int i = 0; i < response.list.Length; i++) {
						SetAcquiredFlag(response.list[i]);
					}
				}
				result = true;
			} else {
				result = false;
			}
		});

		while (result == null) {
			yield return null;
		}
		callback ((bool)result);
	}

	/// <summary>
	/// Throws if the equipment was not registered by Initialize.
	/// </summary>
	public void SetAcquiredFlag (int equipmentID) {
		var info = EquipmentDataHelper.GetEquipmentInfo (equipmentID);
		info.isAcquired = true;
	}
}

/// <summary>
/// Tracks, per equipment id, whether the player has obtained it. It is registered through
/// EquipmentDataHelper.
/// </summary>
public class EquipmentInfo {
	public int equipmentID;
	public bool isAcquired;

	public EquipmentInfo (int equipmentID) {
		this.equipmentID = equipmentID;
	}

	/// <summary>
	/// Read from the master table on each access, so the id must exist there.
	/// </summary>
	public EquipmentDescMaster master { get { return WorkerMasterData.instance.equipmentMaster [equipmentID]; } }

	public bool IsMatch (ForgingMaterialSort sortType) {
		return master.IsMatch (sortType);
	}
}

/// <summary>
/// One material entry: the held count plus read-through access to its master row.
/// </summary>
public class ForgingMaterialDesc {
	public int material_id;
	int _num;

	public int num {
		get { return _num; }
		protected set { _num = value; }
	}
	/// <summary>
	/// True when the held count reaches the master's required amount. For example, a requirement of
	/// 3 is met by a count of 3 or more.
	/// </summary>
	public bool isForgable {
		get {
			if (training_required_num > num) {
				return false;
			}
			if( training_required_num > num) {
				return false;
			}
			return true;
		}
	}

	public ForgingMaterials master { get { return WorkerMasterData.instance.forgingMaterialMaster [material_id]; } }

	public int material_type { get { return master.material_type; } }
	public int tier { get { return master.tier; } }
	public string sprite_name { get { return master.sprite_name; } }
	public int training_time { get { return master.training_time; } }
	public int training_cost_type { get { return master.training_cost_type; } }
	public int training_cost { get { return master.training_cost; } }
	public int training_required_num { get { return master.training_required_num; } }

	public bool isWeapon () {
		// Types 11 to 20 count as weapons, 21 to 30 as armor, and 31 and above as accessories.
		// Values below 11 fall in none of these.
		if(material_type >= 11 && material_type < 21) {
			return true;
		}
		return false;
	}

	public bool isArmor () {
		if( material_type >= 21 && material_type < 31) {
			return true;
		}
		return false;
	}

	public bool isAccessory () {
		if( material_type >= 31 ) {
			return true;
		}
		return false;
	}

	public bool checkMaterialSort (int sortType) {
		if (material_type == sortType) {
			return true;
		} else {
			return false;
		}
	}

	public bool Check (int materialType, int tier) {
		if (this.material_type == materialType && this.tier == tier) {
			return true;
		}
		return false;
	}

	public string localizeName { get { return LocalizeManager.Get (master.material_type_label); } }
	/// <summary>
	/// Names and descriptions are keyed by material_id, while localizeName is keyed by the type
	/// label.
	/// </summary>
	public string localizeNameAndTier { get{ return LocalizeManager.Get ("Material_Name_" + material_id); } }
	public string localizeDescription { get { return LocalizeManager.Get ("Material_Info_" + material_id); } }

	/// <summary>
	/// Overwrites the count without the capacity cap that Add applies.
	/// </summary>
	public void SetNum (int num) {
		this.num = num;
		BrisanixForgeManager.instance.ballonRefreshFlg = true;
	}

	// 素材を必要数使用する
	public bool Use () {
		// The flag is raised even when there are too few to use.
		BrisanixForgeManager.instance.ballonRefreshFlg = true;
		// For example, with a requirement of 3, a count of 5 becomes 2 and returns true. A count
		// of 2 stays at 2 and returns false.
		if( training_required_num > num ) {
			return false;
		}
		num -= training_required_num;
		return true;
	}

	// 指定した数値を加算
	public void Add(int value) {
		num += value;
		// Clamps at 99. For example, 95 plus 10 becomes 99, and the excess is dropped.
		if (num > BrisanixForgeManager.MaterialCapacity) {
			num = BrisanixForgeManager.MaterialCapacity;
		}
		BrisanixForgeManager.instance.ballonRefreshFlg = true;
	}
}
