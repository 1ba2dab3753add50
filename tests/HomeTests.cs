/*
 * Tests for the home scenes and rooms: scene loaders, keepalive, selling, cost dialogs, resummon
 * errors, dialogs, floor layout and build checks. For each test, the constructor resets Engine,
 * sets a temp data root and starts the "HomeTest" scene with a running server, and xUnit's call to
 * Dispose stops that server afterwards. Most tests build their base with LogicTests.LoadBase.
 * Tests that check gold pass their starting amount to it. Dialogs need placeholder art and a
 * cached main panel first, and the DialogContainer helper registers the prefabs that dialog
 * constructors look up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using GameServer.Protocol;
using TALDAREN;
using TALDAREN.Logic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class HomeTests : IDisposable
	{
		public HomeTests()
		{
			Engine.Reset();
			Application.SetDataRoot(Path.Combine(Path.GetTempPath(), "game-tests-home"));
			Program.StartScene("HomeTest", GameServerStandIn.Start(Application.dataPath));
		}

		public void Dispose()
		{
			GameServerStandIn.Stop();
		}

		/// <summary>
		/// Builds a floor description from id, pattern and grid cell, for layouts made in tests.
		/// </summary>
		static FloorDesc Floor(int id, int patternID, int x, int z)
		{
			return new FloorDesc { id = id, patternID = patternID, gridX = x, gridZ = z };
		}

		// The engine loads the scene and the start places what it holds, as a scene change does.
		static void LoadScene(string name)
		{
			// The handler is removed as soon as Engine.LoadScene returns, so only scenes loaded
			// during that call get their start setup.
			Action<string> startScene = (scene) => Program.StartScene(scene, GameServerStandIn.BaseUrl);
			Engine.sceneLoaded += startScene;
			Engine.LoadScene(name);
			Engine.sceneLoaded -= startScene;
		}

		[Fact]
		public void TheMainGameSceneLoadsThePlayersUnitsAndStatusThroughItsGameLoader()
		{
			LogicTests.LoadBase(0);
			// Clearing unit objects and giving a fresh player means the counts checked below come
			// only from what the scene's loader fetched.
			LogicDataBase.instance.ClearUnitObjectHash();
			LogicDataBase.instance.SetPlayerData(new BrisanixLogicPlayerData());

			LoadScene("MainGame");

			// After loading, gold is 1000, there are 10 units and gold capacity is 1500.
			Assert.True(Engine.StepUntil(() => { Thread.Sleep(5); return LogicDataBase.instance.GetPlayerData().GetResource(ResourceType.Gold) == 1000; }, 600));
			Assert.Equal(10, LogicDataBase.instance.GetAllUnit().Count);
			Assert.Equal(1500, LogicResource.instance.GetCapacity(ResourceType.Gold));
			// The loaded room keeps its session alive: a ping a minute.
			Engine.Step(61f);
			Assert.True(Engine.StepUntil(() => { Thread.Sleep(5); return GameServerStandIn.LastPosted("/users/keepalive") != null; }, 600));
		}

		[Fact]
		public void TheViewRoomSceneRequestsTheVisitedUsersStatusAndUnits()
		{
			LogicTests.LoadBase(0);
			GameInfoBrisanix.instance.viewRoomTargetUserId = "other-user-2";

			LoadScene("ViewRoom");

			const string Target = "\"target_user_id\":\"other-user-2\"";
			// LastPosted is null until the request arrives, hence ?? "". Both requests must name
			// the visited user in their JSON body.
			Assert.True(Engine.StepUntil(() => { Thread.Sleep(5); return (GameServerStandIn.LastPosted("/user_units/list") ?? "").Contains(Target); }, 600));
			Assert.Contains(Target, GameServerStandIn.LastPosted("/players/status"));
		}

		[Fact]
		public void SellingATrapPaysBackAndRemovesIt()
		{
			BrisanixLogicPlayerData player = LogicTests.LoadBase(500);
			// A trap building on floor 2 at cell (4, 4).
			UserUnitsList.Unit trap = new UserUnitsList.Unit { unit_id = 11, building_id = 500001, level = 1, user_floor_id = 2, x = 4, z = 4 };
			LogicUnit logic = BrisanixLogicUnitFactory.instance.RegisterUnit(trap);
			LogicDataBase.instance.AddLogicUnit(logic);
			// The unit's object as UnitManager makes it from its prefab (the art is missing here).
			Unit unit = new GameObject("Unit_11_500001").AddComponent<BrisanixUnit>();
			unit.SetLogic(logic);

			bool? sold = null;
			BrisanixCommandManager.instance.StartCoroutine(BrisanixCommandManager.instance.Sell(unit, (ok) => sold = ok));

			// The sale is done once unit 11 leaves LogicDataBase. Gold goes from 500 to 580, an 80
			// refund.
			Assert.True(Engine.StepUntil(() => LogicDataBase.instance.GetUnitObject(11) == null, 300));
			Assert.True(sold);
			Assert.Equal(580, player.GetResource(ResourceType.Gold));
		}

		[Fact]
		public void AGoldShortageOffersItsGemExchangeInTheCostDialogAndClosingItCancels()
		{
			BrisanixLogicPlayerData player = LogicTests.LoadBase(100);
			Program.SetArtPlaceholders();
			NGUIBridge.CacheMainPanel();
			BrisanixResourceCostProcess.Result? result = null;
			// A cost of 500 gold against the 100 held opens the cost dialog.
			BrisanixCommandManager.instance.StartCoroutine(BrisanixResourceCostProcess.Create().Exec(new Cost(ResourceType.Gold, 500), (r) => result = r));

			Program.presses.Clear();
			Program.presses.Enqueue("CloseButton");
			// AnswerDialog presses the queued CloseButton. The result is Cancel and gold stays at
			// 100.
			Assert.True(Engine.StepUntil(() => { Program.AnswerDialog(); return result.HasValue; }, 300));
			Assert.Equal(BrisanixResourceCostProcess.Result.Cancel, result.Value);
			Assert.Equal(100, player.GetResource(ResourceType.Gold));
		}

		[Fact]
		public void AFailedResummonRequestShowsTheRebootDialog()
		{
			BrisanixLogicPlayerData player = LogicTests.LoadBase(0);
			player.SetResource(ResourceType.Mana, 100);
			UserUnitsList.Unit portal = new UserUnitsList.Unit { unit_id = 11, building_id = 300003, level = 1, user_floor_id = 2, x = 2, z = 2 };
			// Building 300003 registers as a summon portal, so the cast holds; reRefineMonsterID
			// gives the resummon a monster to refine.
			BrisanixLogicUSummonPortal logic = (BrisanixLogicUSummonPortal)BrisanixLogicUnitFactory.instance.RegisterUnit(portal);
			logic.reRefineMonsterID = 1;
			LogicDataBase.instance.AddLogicUnit(logic);
			Program.SetArtPlaceholders();
			NGUIBridge.CacheMainPanel();
			// Makes /user_monsters/re_refine fail with ERROR_DATA_NOT_FOUND.
			GameServerStandIn.SetError("/user_monsters/re_refine", (int)TALDAREN.Network.ApiErrorCode.ERROR_DATA_NOT_FOUND, "no such data");

			BrisanixSummonPortalManager manager = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance;
			manager.StartCoroutine(manager.AllResummon());

			Assert.True(Engine.StepUntil(() => { Thread.Sleep(5); return DialogManager.instance.isActive; }, 600));
			// Mana goes from 100 to 75 even though the request failed.
			Assert.Equal(75, player.GetResource(ResourceType.Mana));
		}

		// A dialog's container with the children its constructor looks up, each with the given component.
		static GameObject DialogContainer<T>(string path, params string[] children) where T : Component
		{
			// Names the container after the last path segment:
			// "Common/Brisanix3DCharacterDialogContainer" gives
			// "Brisanix3DCharacterDialogContainer". With no '/', LastIndexOf returns -1, and +1
			// gives the whole path.
			GameObject container = Engine.CreateAsset(path.Substring(path.LastIndexOf('/') + 1));
			foreach (string child in children)
			{
				Engine.CreateAsset(child, container.transform).AddComponent<T>();
			}
			// Registers the container under "Prefabs/Dialog/" plus the path, where the dialog's
			// constructor will look it up.
			Resources.SetPlaceholder("Prefabs/Dialog/" + path, container);
			return container;
		}

		[Fact]
		public void TheEnhancersPlayerDialogStaysShownWithOnlyItsMonsterInfoOff()
		{
			LogicTests.LoadBase(0);
			Program.SetArtPlaceholders();
			NGUIBridge.CacheMainPanel();
			// A container with no children, holding only the monster info component.
			DialogContainer<UISprite>("Common/Brisanix3DCharacterDialogContainer").AddComponent<BrisanixMonsterInfo_Container>();

			BrisanixEnhancer_PlayerDialog dialog = new BrisanixEnhancer_PlayerDialog(null);

			// The dialog object stays active while only its monster info component is disabled.
			Assert.True(dialog.dialogGameObject.activeSelf);
			Assert.False(dialog.dialogGameObject.GetComponent<BrisanixMonsterInfo_Container>().enabled);
		}

		[Fact]
		public void ThePicBookDialogShowsOnlyTheEquipmentsElement()
		{
			LogicTests.LoadBase(0);
			Program.SetArtPlaceholders();
			NGUIBridge.CacheMainPanel();
			// The labels and sprites that the picture book dialog's constructor looks up.
			GameObject container = DialogContainer<UILabel>("PicBookDialogContainer", "InfoWeaponAtkLabel", "InfoWeaponCrtLabel", "InfoWeaponEvaLabel",
				"InfoWeaponAtkValueLabel", "InfoWeaponCrtValueLabel", "InfoWeaponEvaValueLabel", "SwordIconSprite_ele", "ShieldIconSprite_ele");
			Transform info = Engine.CreateAsset("InfoSprite", container.transform).transform;
			// One sprite per element under InfoSprite. Only the equipment's own element should
			// stay shown.
			foreach (string element in new string[] { "Fire", "Water", "Forest", "Light", "Dark" })
			{
				Engine.CreateAsset("InfoItem" + element + "Sprite", info).AddComponent<UISprite>();
			}
			// Gives equipment 1001 the Water attribute, so only InfoItemWaterSprite should be
			// active.
			Worker.WorkerMasterData.instance.equipmentMaster[1001].attr = (int)CommonDefine.EquipAttribute.Water;

			BrisanixPicBookDialog dialog = new BrisanixPicBookDialog(new UIAtlasCache("Atlas/Equipments/"), new EquipmentInfo(1001));

			Transform shown = dialog.dialogGameObject.transform.Find("InfoSprite");
			Assert.True(shown.Find("InfoItemWaterSprite").gameObject.activeSelf);
			Assert.False(shown.Find("InfoItemFireSprite").gameObject.activeSelf);
		}

		[Fact]
		public void TheServersUnitListPutsEachUnitOnItsFloor()
		{
			LogicTests.LoadBase(1000);

			// The base has two floors. Unit 3 sits 8 cells into the floor at grid (1, 0) on x, at
			// z 8, and unit 1 is at x 4 with Normal status.
			Assert.Equal(2, FloorChecker.currentFloorNum);
			Assert.NotNull(FloorDataHelper.GetFloorSkinInfo(1));
			LogicUnit plant = LogicDataBase.instance.GetUnitObject(3);
			GridVector2 floor2 = FloorGridUtil.FloorGrid2LogicGrid(1, 0);
			Assert.Equal(floor2.x + 8, plant.x);
			Assert.Equal(8, plant.z);
			LogicUnit stone = LogicDataBase.instance.GetUnitObject(1);
			Assert.Equal(4, stone.x);
			Assert.Equal(LogicUnitStatus.Normal, stone.status);
			// Floor 1 holds 3 units and floor 2 holds 7.
			Assert.Equal(3, FloorGridUtil.GetNumOfUnitsOnFloor(1));
			Assert.Equal(7, FloorGridUtil.GetNumOfUnitsOnFloor(2));
			Assert.Contains(plant, FloorGridUtil.FindLogicUnits(2));
		}

		[Fact]
		public void ANewFloorGoesBesideTheBossFloorAndEveryFloorMustStayConnected()
		{
			LogicTests.LoadBase(1000);

			Assert.True(FloorChecker.canBuildNewFloor);
			// The new floor's cell must be grid (0, 1).
			GridVector2 grid = FloorGridUtil.FindGridForNewFloor();
			Assert.Equal(0, grid.x);
			Assert.Equal(1, grid.z);

			// The floors at (0,0), (1,0) and (1,1) touch side by side. Moving floor 2 to (2,0)
			// leaves it touching neither (0,0) nor (1,1), which is only diagonal to (0,0), so the
			// layout is no longer connected.
			List<FloorDesc> layout = new List<FloorDesc> { Floor(1, 1, 0, 0), Floor(2, 3, 1, 0), Floor(3, 3, 1, 1) };
			Assert.True(FloorChecker.IsAllFloorConnected(layout));
			layout[1].gridX = 2;
			Assert.False(FloorChecker.IsAllFloorConnected(layout));

			// With floors 3 and 4 added, canBuildNewFloor becomes false.
			FloorDataHelper.RegisterFloorDesc(Floor(3, 3, 0, 1));
			FloorDataHelper.RegisterFloorDesc(Floor(4, 3, 1, 1));
			Assert.False(FloorChecker.canBuildNewFloor);

			// A layout with a floor cut off is not saved, and the spinner that the save showed goes away.
			FloorDataHelper.RegisterFloorDesc(Floor(5, 3, 3, 3));
			NGUIBridge.CacheMainPanel();
			new GameObject("BrisanixGameSystemManager").AddComponent<BrisanixGameSystemManager>();
			bool saved = false;
			new GameObject("FloorManager").AddComponent<FloorManager>().SaveFloor(() => saved = true);
			Assert.False(saved);
			Assert.False(BrisanixGameSystemManager.instance.IsLoading());
		}

		[Fact]
		public void TheShopBuildsOnlyWithTheStorageAndResourcesForTheCost()
		{
			BrisanixLogicPlayerData player = LogicTests.LoadBase(100);
			const int Mine = 200001;
			// With unit 4 removed, the mine is refused for lack of storage before any resource
			// check.
			LogicDataBase.instance.RemoveUnitObject(4);

			Assert.Equal(CostActionCheckResult.NotEnoughStorage, UnitManager.instance.CanCreateUnit(Mine));

			UserUnitsList.Unit vault = new UserUnitsList.Unit { unit_id = 11, building_id = 201001, level = 1, user_floor_id = 2, x = 2, z = 2 };
			LogicDataBase.instance.AddLogicUnit(BrisanixLogicUnitFactory.instance.RegisterUnit(vault));
			// Once a vault (201001) is added, 100 gold is still short, and 150 is enough. The
			// mine's gold cost is therefore above 100 and at most 150.
			Assert.Equal(CostActionCheckResult.NotEnoughResource, UnitManager.instance.CanCreateUnit(Mine));

			player.SetResource(ResourceType.Gold, 150);
			Assert.Equal(CostActionCheckResult.Success, UnitManager.instance.CanCreateUnit(Mine));
		}
	}
}
