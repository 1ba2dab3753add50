/*
 * Sets up a battle scene for debug checking without a real match. Start runs as a coroutine: it
 * waits for the game-server connection, puts Photon into offline mode with a local room, loads
 * game data if needed, and switches the battle UI to solo view. It then builds floors from master
 * data by calling non-public BattleSceneCtrl methods through reflection, hides chosen UI, and
 * feeds a placeholder player status. SetupScene and SetupInspector are editor context-menu actions
 * that fill the serialized fields by looking up objects by hierarchy path, so that Start finds its
 * references; Start skips any that are null.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class DebugBattleCheckInitializer : MonoBehaviour {
	[SerializeField]
	BrisanixGameLoad			m_BrisanixGameLoad;
	[SerializeField]
	GameObject				m_FloorRoot;
	[SerializeField]
	BattleUIContainer		m_BattleUIContainer;
	[SerializeField]
	PadInputController		m_PadInputController;
	[SerializeField]
	GameObject[]			m_HideUIObjects;
	bool					m_IsInitialized = false;

	public bool isInitialized {
		get { return this.m_IsInitialized; }
		private set { this.m_IsInitialized = value; }
	}

	/// <summary>
	/// The loading overlay shown here stays up until the last line, after every setup step has
	/// finished.
	/// </summary>
	IEnumerator Start() {
		if (this.isInitialized) {
			yield break;
		}
		BrisanixGameSystemManager.instance.loadingWaitCtrl.Show(true, true);

		// Polls once per frame; nothing below runs until the connection object exists.
		while(BrisanixServiceManager.service.gsConnection == null) {
			yield return null;
		}

		// Offline mode is switched on before CreateRoom, so Photon creates the room locally
		// instead of contacting a server.
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom("Motion Viewer Test Room");

		if (null != this.m_BrisanixGameLoad) {
			if (this.m_BrisanixGameLoad.isDone == false) {
				yield return this.StartCoroutine(this.m_BrisanixGameLoad.Load());
			}
		}
		BrisanixSoundManager.instance.SetupAssetBundle();

		if (null != this.m_BattleUIContainer) {
			this.m_BattleUIContainer.SetViewState(BattleUIContainer.ViewMode.IN_BATTLE_SOLO);
			this.m_BattleUIContainer.enabled = true;
			// Gives the newly enabled container one frame before the controller's Setup runs.
			yield return null;
			BattleUIControler.instance.Setup();
		}

		if (null != this.m_PadInputController) {
			this.m_PadInputController.SetViewState(BattleUIContainer.ViewMode.IN_BATTLE_SOLO);
		}

		this.SetupFloor();


		if (this.m_HideUIObjects != null) {
			foreach (var obj in this.m_HideUIObjects) {
				if (null != obj) {
					obj.SetActive(false);
				}
			}
		}


		// Placeholder status whose equipment holds a zero-length mgc array.
		var dummyPlayerStatus = new GameServer.Protocol.PlayersTargetStatus.Response() {
			equipments = new TALDAREN.Network.CommonResponse.SubDescription.Equipments() {
				mgc = new TALDAREN.Network.CommonResponse.SubDescription.Magics[0],
			},
		};
		BattlePlayerStatus.instance.Setup(dummyPlayerStatus);

		// The property is set through reflection so its setter can be non-public; if no such
		// property is found, the step is skipped.
		var propertyInfo = typeof(BattleSceneCtrl).GetProperty(
			"battleSceneStart",
			BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty
		);
		if (null != propertyInfo) {
			propertyInfo.SetValue(BattleSceneCtrl.instance, true, null);
		}

		// Set only after every step has run, so a later Start call exits at the check at the top.
		this.isInitialized = true;

		BrisanixGameSystemManager.instance.loadingWaitCtrl.Hide();
	}

	/// <summary>
	/// フロアの配置
	/// </summary>
	void SetupFloor() {
		var instance = BattleSceneCtrl.instance;
		var floorMap = instance.floorMap;

		// If anything below throws, the remaining floor steps are skipped without notice, and
		// Start still goes on.
		try { 
			// Adds one empty grid per floor index, keyed by the index as a string.
			for (int i = 0; i < DevelopFloorCreater.FloorMaxNum; i++) {
				floorMap.floorGrid.Add(i.ToString(), new int[FloorConfig.FloorObjectSizeX, FloorConfig.FloorObjectSizeZ]);
			}

			var userInfo = new TALDAREN.Network.CommonResponse.MATCHING_USER_INFO();
			userInfo.unit_list = new List<TALDAREN.Network.CommonResponse.SubDescription.UnitInfo>();
			userInfo.floor_list = new List<TALDAREN.Network.CommonResponse.SubDescription.Floor>();

			// Each master entry becomes one floor, and its id serves as both the user and the
			// master id.
			foreach (var item in Worker.WorkerMasterData.instance.floorMaster.list) {
				var floor = new TALDAREN.Network.CommonResponse.SubDescription.Floor();
				floor.user_floor_id = item.id;
				floor.mst_floor_id = item.id;
				floor.rotation = 0;
				// Floors fill rows of five in list order; for example, the seventh floor (Count 6)
				// gets x = 6 % 5 = 1 and z = 6 / 5 = 1.
				floor.x = userInfo.floor_list.Count % 5;
				floor.z = userInfo.floor_list.Count / 5;
				userInfo.floor_list.Add(floor);
			}

			{
				var methodInfo = typeof(BattleSceneCtrl).GetMethod(
					"SetupFloor",
					BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly
				);
				// Only non-public methods declared on BattleSceneCtrl itself are searched.
				methodInfo.Invoke(BattleSceneCtrl.instance, new object[] { userInfo.floor_list } );
			}
			{
				// The parameter type list picks the SetupFloorGrid overload that takes a
				// MATCHING_USER_INFO.
				var methodInfo = typeof(BattleSceneCtrl).GetMethod(
					"SetupFloorGrid",
					BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
					null,
					new System.Type[] { typeof(TALDAREN.Network.CommonResponse.MATCHING_USER_INFO) },
					null
				);
				methodInfo.Invoke(BattleSceneCtrl.instance, new object[] { userInfo } );
			}

			FloorManager.instance.Load(-1);

			// Registers the same grid position and id used above for each floor.
			foreach (var userFloor in userInfo.floor_list) {
				FloorDataHelper.RegisterFloorDesc(new FloorDesc() {
					gridX	= userFloor.x,
					gridZ	= userFloor.z,
					id		= userFloor.user_floor_id,
				});
			}

			// Camera targeting and reparenting happen only when an operator instance exists.
			if (null != DebugBattleCheckOperator.instance) {
				foreach (var item in floorMap.battleFloorInfo) {
					// フロア配置の設定
					var moveGo = item.Value.obj;
					if (item.Key == 2) {	// 中心配置はgridX:0, gridZ:0　固定
						DebugBattleCheckOperator.instance.qvc.SetLookTarget(moveGo.transform);
						DebugBattleCheckOperator.instance.generatePosition = moveGo.transform.localPosition;
					}
					if (null != this.m_FloorRoot) {
						// Moves each floor object under the configured root so the floors sit in
						// one hierarchy.
						moveGo.transform.parent = this.m_FloorRoot.transform;
					}
				}
			}
		} catch (System.Exception) {
			// ここまで実行されていれば画像を表示する準備ができている筈
		}
	}

	/// <summary>
	/// シーンのセットアップ.
	/// </summary>
	[ContextMenu("Setup DebugBattleCheck Scene")]
	void SetupScene() {
		// Fills this component's fields first, then runs the non-public SetupInspector of the
		// sibling operator and GUI components on the same GameObject.
		this.SetupInspector();

		var operatorObject = base.GetComponent<DebugBattleCheckOperator>();
		var operatorSetupMethodInfo = typeof(DebugBattleCheckOperator).GetMethod(
			"SetupInspector",
			BindingFlags.Instance | BindingFlags.NonPublic
		);
		operatorSetupMethodInfo.Invoke(operatorObject, null);

		var guiObject = base.GetComponent<DebugBattleCheckGUI>();
		var guiSetupMethodInfo = typeof(DebugBattleCheckGUI).GetMethod(
			"SetupInspector",
			BindingFlags.Instance | BindingFlags.NonPublic
		);
		guiSetupMethodInfo.Invoke(guiObject, null);
	}

	/// <summary>
	/// インスペクタの設定.
	/// </summary>
	[ContextMenu("Setup Inspector")]
	void SetupInspector() {
		// Roots are found by absolute hierarchy path.
		GameObject uiRootGameObject = GameObject.Find("/UI Root (2D)");
		GameObject systemGameObject = GameObject.Find("/System");
		GameObject worldGo = GameObject.Find("/World");

		// コンポーネント取得
		m_BrisanixGameLoad = TALDAREN.Utility.GetComponentDeep<BrisanixGameLoad>(systemGameObject, "BattleGameSceneManagers");

		// Reuses an existing World/Floors object or creates one, and then parents it under World
		// in either case.
		var floorRootGo = GameObject.Find("/World/Floors") ?? new GameObject("Floors");
		m_FloorRoot = floorRootGo;
		floorRootGo.transform.SetParent(worldGo.transform);

		var battleComponent = TALDAREN.Utility.GetComponentDeep<Transform>(uiRootGameObject, "BattleComponent");
		m_BattleUIContainer = battleComponent.GetComponent<BattleUIContainer>();
		m_PadInputController = battleComponent.GetComponent<PadInputController>();
		// Left disabled in the scene; Start sets the view state and then enables it.
		m_BattleUIContainer.enabled = false;

		var characterSmallCameraCamera = TALDAREN.Utility.GetComponentDeep<Camera>(worldGo, "ResultCharaCamera");
		characterSmallCameraCamera.gameObject.SetActive(false);

		var battleSceneCtrl = TALDAREN.Utility.GetComponentDeep<BattleSceneCtrl>(systemGameObject, "BattleGameSceneManagers");
		battleSceneCtrl.enabled = false;
		
		BrisanixGameSystemManager systemManager = TALDAREN.Utility.GetComponentDeep<BrisanixGameSystemManager>(systemGameObject, "BrisanixSystemManagers");
		// Wires up the loading overlay that Start shows and hides.
		systemManager.loadingWaitCtrl = TALDAREN.Utility.GetComponentDeep<LoadingWait>(uiRootGameObject, "LoadingContainer");

		GameObject canvasGameObject = GameObject.Find("/Canvas");
		{
			var miniMap = TALDAREN.Utility.GetComponentDeep<Transform>(canvasGameObject, "MiniMap2");
			miniMap.gameObject.SetActive(false);
		}

		// These two UI groups are the ones Start deactivates.
		this.m_HideUIObjects = new GameObject[] {
			TALDAREN.Utility.GetComponentDeep<Transform>(battleComponent.gameObject, "BattleCommonUI").gameObject,
			TALDAREN.Utility.GetComponentDeep<Transform>(battleComponent.gameObject, "BattleNormalUI").gameObject,
		};
	}
}
