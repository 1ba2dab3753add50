/*
 * Checks that UIButtonsAsTab makes buttons act as tabs: clicking one selects it and shows its
 * pressed sprite, while the other shows its normal one.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class NguiTests
	{
		public NguiTests()
		{
			Engine.Reset();
		}

		/// <summary>
		/// The sprite name shows the tab's state: name_off when released, name_on when selected.
		/// </summary>
		static UIButton MakeTab(string name)
		{
			GameObject go = new GameObject(name);
			go.AddComponent<UISprite>();
			UIButton button = go.AddComponent<UIButton>();
			button.normalSprite = name + "_off";
			button.pressedSprite = name + "_on";
			return button;
		}

		[Fact]
		public void PressingATabButtonSelectsItAndReleasesTheOthers()
		{
			UIButton first = MakeTab("first");
			UIButton second = MakeTab("second");
			UIButtonsAsTab tabs = new UIButtonsAsTab();
			tabs.Setup(new List<UIButton> { first, second });
			foreach (UIButton button in new[] { first, second })
			{
				EventDelegate.Add(button.onClick, () => tabs.SelectTab(UIButton.current));
			}
			Assert.Same(first, tabs.GetSelected());

			UICamera.Click(second.gameObject);

			Assert.Same(second, tabs.GetSelected());
			// A released tab stays enabled so that it can be clicked again.
			Assert.True(first.enabled);
			Assert.Equal("second_on", second.GetComponent<UISprite>().spriteName);
			Assert.Equal("first_off", first.GetComponent<UISprite>().spriteName);
		}
	}
}
