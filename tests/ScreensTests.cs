/*
 * Builds a forge base page whose container holds a close button, then opens the page. Clicking the
 * button leaves the page open while isClickButtonLocked is set, and closes it and deactivates the
 * container once the lock is cleared.
 */
using TALDAREN;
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

			// Each click is checked both against the page's isOpen flag and against the container
			// object's active state.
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
	}
}
