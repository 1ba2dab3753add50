/*
 * Tests battle code by stepping the game frame by frame through Engine. xUnit builds a new
 * instance for each test, so the constructor and Dispose run around every test. The constructor
 * resets the engine, joins room "room1" through PhotonNetwork and registers an RPCManager with
 * view 1. It also places an archer at (1, 0, 2) whose Launcher fires an arrow prefab with
 * Projectile speed 3, then steps once. Tests that need the menu call EnterMenu, which starts the
 * game server that Dispose stops. Coroutine calls to the server go through Run, which steps frames
 * until the routine ends.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using TALDAREN.Network.CommonResponse;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class BattleTests : IDisposable
	{
		/// <summary>
		/// The archer's view, with an allocated ID; the RPC tests address the Launcher and
		/// ActorCtrl on the archer through it.
		/// </summary>
		readonly PhotonView launcherView;

		public BattleTests()
		{
			// Comes before anything else, so every object this constructor and the test make
			// exists only after the reset.
			Engine.Reset();
			GameObject info = new GameObject("GameInfo");
			info.AddComponent<GameInfoBrisanix>().roomID = "room1";
			// The room name matches the roomID just set on GameInfoBrisanix.
			PhotonNetwork.ConnectToBestCloudServer(GameInfoBrisanix.PhotonVersion);
			PhotonNetwork.CreateRoom("room1");
			// The manager's view ID is set by hand to 1, while the other views below take theirs
			// from AllocateViewID.
			new GameObject("RPCManager").AddComponent<RPCManager>().photonView.viewID = 1;

			GameObject arrowPrefab = Engine.CreateAsset("arrow");
			// Speed 3 is what the flight test checks: two half-second steps move the arrow 3
			// units, from z 2 to z 5.
			arrowPrefab.AddComponent<Projectile>().speed = 3f;
			GameObject archer = new GameObject("archer");
			archer.transform.position = new Vector3(1f, 0f, 2f);
			launcherView = archer.AddComponent<PhotonView>();
			launcherView.viewID = PhotonNetwork.AllocateViewID();
			Launcher launcher = archer.AddComponent<Launcher>();
			launcher.projectilePrefab = arrowPrefab;
			// The launch point is the archer itself, so a fired arrow appears at (1, 0, 2), the
			// position the flight test asserts before stepping.
			launcher.launchPoint = archer.transform;
			Engine.Step();
		}

		public void Dispose()
		{
			PhotonNetwork.Disconnect();
			// The step between lets one frame run after the disconnect and before the game server
			// is stopped.
			Engine.Step();
			GameServerStandIn.Stop();
		}

		// The battle menu as the main scene holds it, for a player whose base the game server sent.
		static BattleMenuManager EnterMenu()
		{
			// A fixed folder under the system temp path; Application.dataPath then points there,
			// and the game server is started on it.
			Application.SetDataRoot(Path.Combine(Path.GetTempPath(), "game-tests-battle"));
			string url = GameServerStandIn.Start(Application.dataPath);
			// Order matters: the "BattleTest" scene comes first, then the player's base and the
			// two managers, and only then the "MainGame" scene with its menu.
			Program.StartScene("BattleTest", url);
			LogicTests.LoadBase(1000);
			new GameObject("BrisanixGameSystemManager").AddComponent<BrisanixGameSystemManager>();
			new GameObject("TALDARENConfig").AddComponent<TALDAREN.TALDARENConfig>();
			// The menu that the start places in the main scene, with the view it gives it.
			Program.StartScene("MainGame", url);
			// Looked up right after the main scene starts, then one more step runs before the menu
			// is handed back.
			BattleMenuManager manager = UnityEngine.Object.FindObjectOfType<BattleMenuManager>();
			Engine.Step();
			return manager;
		}

		/// <summary>
		/// Sleeping 5 ms on each check gives the server's asynchronous replies time to arrive; 600
		/// checks allow at least 3 seconds of sleeping, and the assertion fails if the routine
		/// hasn't ended by then.
		/// </summary>
		static void Run(MonoBehaviour owner, IEnumerator routine)
		{
			bool done = false;
			owner.StartCoroutine(RunThen(routine, () => done = true));
			Assert.True(Engine.StepUntil(() => { Thread.Sleep(5); return done; }, 600));
		}

		/// <summary>
		/// The flag is set only after the yielded routine has finished, because done runs after the
		/// yield returns.
		/// </summary>
		static IEnumerator RunThen(IEnumerator routine, Action done)
		{
			yield return routine;
			done();
		}

		/// <summary>
		/// The matching info fetched from the server supplies both the floors and the defender's
		/// units to place.
		/// </summary>
		[Fact]
		public void AChallengeBattlePlacesTheDefendersUnitsFromTheMatchedList()
		{
			BattleMenuManager menu = EnterMenu();
			Run(menu, menu.RequestGetChallengeStageUserInfo(1, null));
			MATCHING_USER_INFO matching = GameInfoBrisanix.instance.matchingInfo;
			// What the battle scene holds for the placing: its floor map with the matched floors' corners, and the units' folder.
			GameObject scene = new GameObject("BattleSceneCtrl");
			BattleFloorMap floorMap = new GameObject("FloorMap").AddComponent<BattleFloorMap>();
			floorMap.transform.parent = scene.transform;
			new GameObject("PlayerSettings", typeof(BattlePlayerSettings)).transform.parent = scene.transform;
			scene.AddComponent<BattleSceneCtrl>();
			foreach (TALDAREN.Network.CommonResponse.SubDescription.Floor floor in matching.floor_list)
			{
				// Each floor's corner is its grid x and z times 24 units, so a floor at grid (1,
				// 0) has its corner at (24, 0, 0).
				floorMap.battleFloorInfo[floor.user_floor_id] = new BattleFloorInfo { floorID = floor.user_floor_id, pos = new Vector3(floor.x * 24f, 0f, floor.z * 24f) };
			}
			// The same tag on the manager and on "Units" makes that object the folder the placed
			// units go under, which the child count checks.
			RPCManager.instance.unitFolderTag = "Unit Folder";
			GameObject units = new GameObject("Units");
			units.tag = "Unit Folder";

			BattleGardenLoader.instance.SetStorageUnitList(matching);
			Engine.Step();
			Engine.Step();

			// Two placed units; the mine's world position must come out as the asserted value
			// after the two steps.
			Assert.Equal(2, units.transform.childCount);
			Assert.Equal(new Vector3(37f, 0f, 13f), GameObject.Find("Unit_2_SlowMine_Battle").transform.position);
		}

		[Fact]
		public void RpcToAllRunsTheLaunchersFireClientSideAndItsProjectileFlies()
		{
			// Sent to All, the call also runs on this client at once: the arrow is found without a
			// step.
			RPCManager.RPC(launcherView, "FireClientSide", PhotonTargets.All, 0, 1);

			GameObject arrow = GameObject.Find("arrow(Clone)");
			Assert.NotNull(arrow);
			Assert.Equal(new Vector3(1f, 0f, 2f), arrow.transform.position);
			// Two steps of 0.5 s make one second, so speed 3 carries the arrow from z 2 to z 5.
			Engine.Step(0.5f);
			Engine.Step(0.5f);
			Assert.Equal(new Vector3(1f, 0f, 5f), arrow.transform.position);
		}

		[Fact]
		public void RpcToOthersRunsNothingOnThisClient()
		{
			// Others leaves out this client, so no arrow may appear even after the two steps.
			RPCManager.RPC(launcherView, "FireClientSide", PhotonTargets.Others, 0, 1);
			Engine.Step();
			Engine.Step();

			Assert.Null(GameObject.Find("arrow(Clone)"));
		}

		[Fact]
		public void PositionSyncRpcCarriesItsVectorAndRotationToThisClient()
		{
			launcherView.gameObject.AddComponent<CharacterStatus>();
			ActorCtrl actor = launcherView.gameObject.AddComponent<ActorCtrl>();

			// First addressed to this player, then below to All; both apply without a step.
			RPCManager.RPC(launcherView, "SyncPositionClientSide", PhotonNetwork.player, new Vector3(9f, 0f, 2f), Quaternion.Euler(0f, 90f, 0f));
			Assert.Equal(new Vector3(9f, 0f, 2f), actor.transform.position);
			// The angle comes back through a quaternion, so it is compared to two decimal places
			// only.
			Assert.Equal(90f, actor.transform.eulerAngles.y, 2);

			RPCManager.RPC(launcherView, "SyncPositionClientSide", PhotonTargets.All, new Vector3(1f, 0f, 2f), Quaternion.identity);
			Assert.Equal(new Vector3(1f, 0f, 2f), actor.transform.position);
			Assert.Equal(0f, actor.transform.eulerAngles.y, 2);
		}

		/// <summary>
		/// Covers the coop path from creating a room on the room worker to the battle scene and
		/// back out.
		/// </summary>
		[Fact]
		public void MatchingThroughTheRoomWorkerReachesTheSceneChange()
		{
			BattleMenuManager menu = EnterMenu();
			bool created = false;
			Run(menu, menu.CreateCoopPlayRoom(null, ok => created = ok));
			Assert.True(created);
			Assert.True(BattleMenuManager.IsConnectToWorker());
			Assert.True(BattleMenuManager.IsLeader());

			Run(menu, menu.RequestMatchingForMasterSide());
			Run(menu, menu.RequestGetMatchingUserInfo(null));
			// Cleared so that the 1 asserted after the wait can only come from the wait itself.
			GameInfoBrisanix.instance.numberOfPlayerInStart = 0;
			Run(menu, menu.WaitForOtherPlayers(1, 0));

			Assert.Equal(1, GameInfoBrisanix.instance.numberOfPlayerInStart);

			// The start loads the battle scene with the messages held, and the kept menu runs them again once it is in.
			menu.CoopBattleStart();
			// Up to 100 frames for the scene change, then up to 10 more for the message queue to
			// run again.
			Assert.True(Engine.StepUntil(() => Engine.activeSceneName == "BattleGame_Hakoniwa", 100));
			Assert.True(Engine.StepUntil(() => PhotonNetwork.isMessageQueueRunning, 10));

			// Leaving asks the master client through the menu's view and waits for its echo.
			Run(menu, menu.DisconnectPhoton());
			Assert.False(PhotonNetwork.connected);
		}

		/// <summary>
		/// The only check is Run's own: both waits must end within its step limit though the
		/// connection is gone.
		/// </summary>
		[Fact]
		public void MatchingWaitsEndWhenTheConnectionToTheRoomWorkerIsLost()
		{
			BattleMenuManager menu = EnterMenu();
			Run(menu, menu.CreateCoopPlayRoom(null, ok => { }));
			// Dropped after the room is made, so the matching request and the wait run without a
			// connection.
			PhotonNetwork.Disconnect();

			Run(menu, menu.RequestMatchingForMasterSide());
			Run(menu, menu.WaitForOtherPlayers(1, 0));
		}

		[Fact]
		public void ARaidGoesThroughTheRoomWorkerToTheBattleAndItsBossComesOnceAtThePortalThatAsks()
		{
			BattleMenuManager menu = EnterMenu();
			bool joined = false;
			// The callback's second argument, a status, isn't checked; only the success flag is.
			Run(menu, menu.JoinRaidBoss("standin-raid-boss-1", (ok, status) => joined = ok));
			Assert.True(joined);
			// As the raid menu's JoinRaidAndGoRoom marks it once joined.
			GameInfoBrisanix.instance.isRaid = true;
			Run(menu, menu.RaidRequestGetMatchingUserInfo(null));
			GameInfoBrisanix.instance.numberOfPlayerInStart = 0;
			Run(menu, menu.WaitForOtherPlayers(1, 0));
			Assert.Equal(1, GameInfoBrisanix.instance.numberOfPlayerInStart);

			// The boss prefab's layout isn't here: a placeholder with the view that takes the data.
			Resources.Load<GameObject>("Prefabs/RaidBoss_1").AddComponent<PhotonView>();
			GameObject portal = new GameObject("Unit_2_RaidSummoningPortal");
			portal.transform.position = new Vector3(28f, 0f, 4f);
			PhotonView portalView = portal.AddComponent<PhotonView>();
			portalView.viewID = PhotonNetwork.AllocateViewID();
			// Each player who enters before the boss comes asks again, as RaidBossPortalCtrl.OnTriggerEnter does.
			RPCManager.RPC(portalView, "RaidBossGenerateOwnerSide", PhotonTargets.MasterClient, 1, 2);
			// The same request is sent twice, yet Assert.Single below requires exactly one boss
			// clone.
			RPCManager.RPC(portalView, "RaidBossGenerateOwnerSide", PhotonTargets.MasterClient, 1, 2);

			PhotonView boss = Assert.Single(UnityEngine.Object.FindObjectsOfType<PhotonView>(), v => v.name == "RaidBoss_1(Clone)");
			Assert.Equal(portal.transform.position, boss.transform.position);
			// The boss's instantiation data must equal this array entry by entry.
			Assert.Equal(new object[] { 1, 2, 1, 5000, 5000, 1, 4200, 5000, 0, 0 }, boss.instantiationData);

			// The leader's start goes on to the battle scene.
			menu.CoopBattleStart();
			Assert.True(Engine.StepUntil(() => Engine.activeSceneName == "BattleGame_Hakoniwa", 100));
		}

		[Fact]
		public void TheRaidMemberListOpenedWithoutAListShowsItEmpty()
		{
			EnterMenu();
			// The page's layout as far as the list looks into it.
			GameObject page = new GameObject("BattleRaidListPage");
			Func<string, GameObject> child = name => { GameObject go = new GameObject(name); go.transform.parent = page.transform; return go; };
			GameObject empty = child("AttSubstituteBgSprite");
			// Hidden first, so its being active after Open shows that the empty list turned it on.
			empty.SetActive(false);
			UILabel count = child("RaidListCountLabel").AddComponent<UILabel>();
			child("RaidListLoginButtonLabel").AddComponent<UILabel>();
			GameObject scroll = child("+100_Scroll View_login");
			scroll.AddComponent<UIScrollView>();
			new GameObject("Grid").AddComponent<UIGrid>().transform.parent = scroll.transform;
			page.AddComponent<BattleRaidListView_Container>();

			BattleRaidListViewController.instance.Open();

			Assert.True(empty.activeSelf);
			// The count label shows the localized "Raid_017_002" text.
			Assert.Equal(TALDAREN.LocalizeManager.Get("Raid_017_002", 0, 0u), count.text);
		}

		[Fact]
		public void TheDefenceTutorialsReplayLogIsReadToItsResultWithNoServerData()
		{
			Application.SetDataRoot(Path.Combine(Path.GetTempPath(), "game-tests-battle"));
			// Added to the manager's object, so the reader runs its coroutine on an object the
			// constructor already made.
			ReplayLogReader reader = RPCManager.instance.gameObject.AddComponent<ReplayLogReader>();

			// Read from the resources under "Tutorial", with no game server started in this test.
			Run(reader, reader.LoadfromResources("Tutorial/tutorial_defence"));

			Assert.True(reader.isReady);
			Assert.True(reader.IsReplayableLog());
			// From the count's start to the result, whose server data is null, on the last line.
			Assert.Equal(14, reader.inGameTime);
		}

		/// <summary>
		/// A Player unit with power 100, defence 10 and 4000 of 5000 HP; the one attribute and
		/// value go to both weapon and body.
		/// </summary>
		static CharacterStatus MakeFighter(string name, CommonDefine.EquipAttribute attribute, int attributeValue)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<PhotonView>().viewID = PhotonNetwork.AllocateViewID();
			CharacterStatus status = go.AddComponent<CharacterStatus>();
			status.isType = CommonDefine.UnitType.Player;
			status._Power = 100;
			status._defence = 10;
			status._MaxHP = 5000;
			status._HP = 4000;
			status.weaponAttribute = attribute;
			status.bodyAttribute = attribute;
			status.weaponAttributeValue = attributeValue;
			status.armorAttributeValue = attributeValue;
			return status;
		}

		[Fact]
		public void DamageFollowsTheElementCycleLessTheTargetsDefence()
		{
			new GameObject("glow").AddComponent<GlowSymbolTrapManager>();
			CharacterStatus fire = MakeFighter("fire", CommonDefine.EquipAttribute.Fire, 2);
			AttackInfo attack = new AttackInfo();

			// The same fire attacker hits three targets that differ only in attribute and
			// attribute value.
			int neutral = DamageUtil.CalcDamage(attack, fire, MakeFighter("plain", CommonDefine.EquipAttribute.NORMAL, 0)).damage;
			int strong = DamageUtil.CalcDamage(attack, fire, MakeFighter("forest", CommonDefine.EquipAttribute.Forest, 3)).damage;
			int weak = DamageUtil.CalcDamage(attack, fire, MakeFighter("water", CommonDefine.EquipAttribute.Water, 3)).damage;

			// Neutral lands near power less defence, 100 - 10 = 90; each range allows two points
			// above its low end.
			Assert.InRange(neutral, 90, 92);
			Assert.InRange(strong, 290, 292);
			Assert.InRange(weak, 60, 62);
		}

		// The shipped master data with one passive skill row added.
		static void LoadMasterWithPassive(int skillID, CommonDefine.PassiveSkillType type, float value)
		{
			// Reads masterdata.json from Application.dataPath and sets up the master from it
			// before the skill row is written.
			Worker.WorkerMasterData master = new GameObject("WorkerMasterData").AddComponent<Worker.WorkerMasterData>();
			master.Setup(Newtonsoft.Json.JsonConvert.DeserializeObject<MasterDataResponse>(File.ReadAllText(Path.Combine(Application.dataPath, "masterdata.json"))));
			// The indexer adds the row, or replaces one already under that ID, so the given skill
			// ID always resolves to this passive.
			master.skillMaster[skillID] = new SkillMaster { id = skillID, passive_skill = new SkillMaster.PassiveSkill { type = (int)type, value = value } };
		}

		[Fact]
		public void AWeakHitOnATargetWithTheDyingGuardTakesOnlyItsOwnDamage()
		{
			new GameObject("glow").AddComponent<GlowSymbolTrapManager>();
			LoadMasterWithPassive(99, CommonDefine.PassiveSkillType.DyingDamageGuard, 0.5f);
			CharacterStatus attacker = MakeFighter("attacker", CommonDefine.EquipAttribute.NORMAL, 0);
			attacker._Power = 5000;
			CharacterStatus guarded = MakeFighter("guarded", CommonDefine.EquipAttribute.NORMAL, 0);
			guarded._defence = 4990;
			// Ties the guard row with ID 99 written above to this target.
			guarded.SetupPassiveSkill(new[] { new TALDAREN.Network.CommonResponse.SubDescription.Skills { id = 99 } }, false);

			// 5000 power less 4990 defence: the hit is small, so the guard's HP-1 does not apply.
			Assert.InRange(DamageUtil.CalcDamage(new AttackInfo(), attacker, guarded).damage, 10, 12);
		}

		[Fact]
		public void FightersSharingSkillParamsEachAddOnlyTheirOwnPassiveHits()
		{
			LoadMasterWithPassive(98, CommonDefine.PassiveSkillType.IncreaseHitCount, 1f);
			new GameObject("SkillParamManager").AddComponent<SkillParamManager>();
			// A fighter prefab that shares its skill 1 params under one key.
			GameObject prefab = Engine.CreateAsset("fighter");
			// The prefab carries a CharacterStatus because each clone's passive is set up through
			// it below.
			prefab.AddComponent<CharacterStatus>();
			SkillBase skill = prefab.AddComponent<SkillBase>();
			skill.skills = new[] { new SkillBase.SkillKind { id = 1, level = new[] { new SkillBase.SkillParam() } } };
			// Both flags are set and the key is fixed, so every clone of this prefab shares its
			// skill params under "fighter".
			skill.shareSkillParams = skill.useShareSkillParams = true;
			skill.skillParamsKey = "fighter";

			// Two clones of the one prefab, each with the skill list the prefab holds.
			SkillBase[] fighters = { UnityEngine.Object.Instantiate(prefab).GetComponent<SkillBase>(), UnityEngine.Object.Instantiate(prefab).GetComponent<SkillBase>() };
			foreach (SkillBase fighter in fighters)
			{
				fighter.GetComponent<CharacterStatus>().SetupPassiveSkill(new[] { new TALDAREN.Network.CommonResponse.SubDescription.Skills { id = 98 } }, false);
			}
			// One step runs after both passives are set up and before the hit counts are read.
			Engine.Step();

			// One hit of the skill and one of each fighter's own passive.
			Assert.All(fighters, fighter => Assert.Equal(2, fighter.skills[0].level[0].hitNum));
		}
	}
}
