using System.IO;
using Newtonsoft.Json;
using TALDAREN;
using Worker;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class ScreensTests
	{
		public ScreensTests()
		{
			Engine.Reset();
		}

		[Fact]
		public void ForgeCloseButtonClosesTheForgingPagesUnlessLocked()
		{
			GameObject folder = new GameObject("scene_singleton");
			new GameObject("BrisanixForge_ForgingBasePage").transform.parent = folder.transform;
			GameObject forgeRoot = new GameObject("ForgeRoot");
			GameObject baseContainer = new GameObject("ForgingBasePage");
			baseContainer.transform.parent = forgeRoot.transform;
			GameObject closeButton = new GameObject("ForgingCloseButton");
			closeButton.transform.parent = baseContainer.transform;
			closeButton.AddComponent<UISprite>();
			closeButton.AddComponent<UIButton>();
			baseContainer.AddComponent<BrisanixForge_ForgingBasePage_Container>();
			BrisanixForge_ForgingBasePage basePage = SingletonMonoBehaviour<BrisanixForge_ForgingBasePage>.instance;

			basePage.Open();
			basePage.isClickButtonLocked = true;
			UICamera.Click(closeButton);
			Assert.True(basePage.isOpen);
			Assert.True(baseContainer.activeSelf);

			basePage.isClickButtonLocked = false;
			UICamera.Click(closeButton);
			Assert.False(basePage.isOpen);
			Assert.False(baseContainer.activeSelf);
		}

		[Fact]
		public void ShopRefusesAGemPurchaseWhenTheStoreCannotTakePayments()
		{
			GameObject folder = new GameObject("scene_singleton");
			foreach (string name in new[] { "BrisanixShopManager", "InGameStoreProcess" })
			{
				new GameObject(name).transform.parent = folder.transform;
			}
			new GameObject("services").AddComponent<BrisanixServiceManager>();
			new GameObject("master").AddComponent<WorkerMasterData>().Setup(
				JsonConvert.DeserializeObject<MasterDataResponse>(File.ReadAllText(Path.Combine(Application.dataPath, "masterdata.json"))));
			BrisanixShopManager shop = BrisanixShopManager.instance;
			shop.Initialize();
			Engine.Step();
			InGameStore.Protocol.RequestProductData.Response.Product product = new InGameStore.Protocol.RequestProductData.Response.Product();
			product.productIdentifier = "gem_500";
			InGameStoreServiceAndroid.SetPaidForTest(false, product);

			InGameStoreProcess.Result opened = null;
			InGameStoreProcess.instance.OnShopOpened(result => opened = result);
			Assert.Equal(InGameStoreProcess.ErrorCode.Error_RefusePayment, opened.code);
			Assert.False(shop.canMakePayment);

			InGameStoreProcess.Result bought = null;
			InGameStoreProcess.instance.Buy(3, "gem_500", result => bought = result);
			Assert.Equal(InGameStoreProcess.ErrorCode.Error_Process_Working, bought.code);
		}
	}
}
