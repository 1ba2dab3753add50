/*
 * Tests for the dialog manager, localization and in-game store code, run on Engine's simulated
 * frames. Each test gets a fresh Engine and a temp data root from the constructor. Async work is
 * awaited with Engine.StepUntil and a frame limit, and its result is asserted, so a hang fails the
 * test instead of blocking. The store test starts GameServerStandIn and restores the payment state
 * and stops the server in finally.
 */
using System.IO;
using InGameStore.Protocol;
using Newtonsoft.Json;
using TALDAREN;
using TALDAREN.Logic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class CoreJobsTests
	{
		public CoreJobsTests()
		{
			// xUnit builds a new instance for each test, so this reset runs before every test and
			// clears objects and singletons left by the previous one.
			Engine.Reset();
			Application.SetDataRoot(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "game-tests-corejobs"));
		}

		[Fact]
		public void DialogManagerExecHandsBackThePressedButton()
		{
			Program.SetArtPlaceholders();
			Program.StartScene("Test", null);
			// Parents an object with the name NGUIBridge looks for under WipeCtrl's object before
			// CacheMainPanel runs.
			new GameObject(NGUIBridge.WipeFadePanelName).transform.parent = WipeCtrl.instance.transform;
			NGUIBridge.CacheMainPanel();
			BrisanixYesNoDialogS dialog = new BrisanixYesNoDialogS("title", "message");
			string pressed = null;
			GameObject runner = new GameObject("runner");
			// Exec is a coroutine, so a MonoBehaviour must run it; the callback records the name
			// of the pressed button.
			runner.AddComponent<CoroutineRunner>().StartCoroutine(DialogManager.instance.Exec(dialog, false, button => pressed = button));
			// Waits up to 60 frames for the dialog to open; the extra 0.1 s step then shows that
			// no result is reported before any button is pressed.
			Assert.True(Engine.StepUntil(() => DialogManager.instance.isActive, 60));
			Engine.Step(0.1f);
			Assert.Null(pressed);

			// The callback comes on a later frame, not inside OnClick, so the test steps up to 10
			// frames for it.
			dialog.OnClick("CancelButton");
			Assert.True(Engine.StepUntil(() => pressed != null, 10));

			Assert.Equal("CancelButton", pressed);
			Assert.False(DialogManager.instance.isActive);
		}

		[Fact]
		public void LocalizeManagerFillsInArgumentsAndGivesBackAMissingKey()
		{
			// Arguments 3 and 7 fill the key's two placeholders in order; an unknown key comes
			// back unchanged, and its argument is ignored.
			LocalizeManager.language = "English";

			Assert.Equal("Downloading data (3/7)...", LocalizeManager.Get("Loading_Conf_002", 3, 7));
			Assert.Equal("No_Such_Key_001", LocalizeManager.Get("No_Such_Key_001", 3));
		}

		[Fact]
		public void StoreRefusesThePurchaseUntilPaymentsOpenThenCreditsTheGemsAndFinishesIt()
		{
			// Master data is read from masterdata.json and handed to WorkerMasterData before the
			// shop manager initializes.
			Program.StartScene("Test", GameServerStandIn.Start(Application.dataPath));
			new GameObject("WorkerMasterData").AddComponent<Worker.WorkerMasterData>().Setup(
				JsonConvert.DeserializeObject<MasterDataResponse>(File.ReadAllText(Path.Combine(Application.dataPath, "masterdata.json"))));
			BrisanixShopManager.instance.Initialize();
			BrisanixLogicPlayerData player = new BrisanixLogicPlayerData();
			// Starting from 30 bought gems lets the final 530 show that exactly the 500 of gem_500
			// was credited.
			player.AddGem(GemType.Buy, 30);
			LogicDataBase.instance.SetPlayerData(player);
			RequestProductData.Response.Product product = new RequestProductData.Response.Product();
			product.productIdentifier = "gem_500";
			product.currencyCode = "USD";
			InGameStoreServiceAndroid.SetPaidForTest(false, product);
			Assert.NotNull(BrisanixServiceManager.instance);
			Engine.Step(0.02f);
			InGameStoreProcess.ErrorCode? opened = null;
			InGameStoreProcess.ErrorCode? bought = null;
			try
			{
				// With payments refused, OnShopOpened reports Error_RefusePayment without any
				// stepping, and Buy neither succeeds nor changes the 30 gems.
				InGameStoreProcess.instance.OnShopOpened(result => opened = result.code);
				Assert.Equal(InGameStoreProcess.ErrorCode.Error_RefusePayment, opened);
				InGameStoreProcess.instance.Buy(3, "gem_500", result => bought = result.code);
				Assert.NotEqual(InGameStoreProcess.ErrorCode.Success, bought);
				Assert.Equal(30, player.GetGem());

				// Payments opened by the test's own call: the purchase goes through the server's before, begin and end to the store's finish.
				InGameStoreServiceAndroid.SetPaidForTest(true, product);
				// Clears both results so the next asserts only see callbacks from the second
				// round.
				opened = bought = null;
				InGameStoreProcess.instance.OnShopOpened(result => opened = result.code);
				Assert.True(Engine.StepUntil(() => opened.HasValue, 600));
				Assert.Equal(InGameStoreProcess.ErrorCode.Success, opened);
				InGameStoreProcess.instance.Buy(3, "gem_500", result => bought = result.code);
				// A second buy of another item while the first runs is turned away, and the first still credits its own item.
				InGameStoreProcess.ErrorCode? second = null;
				InGameStoreProcess.instance.Buy(1, "gem_500", result => second = result.code);
				Assert.Equal(InGameStoreProcess.ErrorCode.Error_Process_Working, second);
				// Sleeping 5 ms per frame gives the server's replies real time to arrive within
				// the 600-frame limit.
				Assert.True(Engine.StepUntil(() => { System.Threading.Thread.Sleep(5); return bought.HasValue; }, 600));
				Assert.Equal(InGameStoreProcess.ErrorCode.Success, bought);
				// The body posted to /stores/end must carry the verification string that the
				// server returned.
				Assert.Contains("standin-verify-1", GameServerStandIn.LastPosted("/stores/end"));
				// 30 + 500 = 530. The refused second buy added nothing.
				Assert.Equal(530, player.GetGem());
			}
			finally
			{
				// Leaves payments closed and the server stopped, so later tests don't inherit
				// them.
				InGameStoreServiceAndroid.SetPaidForTest(false);
				GameServerStandIn.Stop();
			}
		}
	}
}
