/*
 * Runs the challenge-stage menu, where the player picks a castle and attacks it. On the first Open
 * it builds a sorted list of stage ids from master data and reads the player's stage records. The
 * nested PageView then builds one castle button per stage in the same ascending order, so
 * stageObjects[i] pairs with stageIds[i]. Clicking a castle selects its stage: that highlights it,
 * shows the gold and mana still left to earn, and enables the attack button. The attack button
 * passes the selected id to the matching controller, and the view pages the castle row with left
 * and right arrows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using static GameServer.Protocol.PlayersStatus;
using static GameServer.Protocol.PlayersStatus.Response;
using TALDAREN;

public class BattleMenuChallengeController : PageControllerBase<BattleMenuChallengeController> 
{
	/// <summary>
	/// Zero means nothing is selected; DeselectStage resets it to zero, and AttackStage ignores it.
	/// </summary>
	public uint currentStageID = 0;
	PageView view = new PageView();

	/// <summary>
	/// Castle buttons built once by PageView.MakeStages; index i is the castle for stageIds[i].
	/// </summary>
	List<GameObject> stageObjects;
	// An id list of all challenge stages.
	List<uint> stageIds;
	// Stage records indicating whether a stage is cleared or not & how many stars are acquired 
	// for a certain stage.
	Dictionary<string, ChallengeStageRecord> stageRecords;

	/// <summary>
	/// Clears the old highlight first, so an id missing from master data leaves nothing selected
	/// and currentStageID at 0.
	/// </summary>
	void SelectStage(uint stageID)
	{
		DeselectStage();

		ChallengeStageMaster challengeStage = null;
		if (!Worker.WorkerMasterData.instance.challengeStageMaster.TryGetValue((int)stageID, out challengeStage))
		{
			return;
		}

		this.currentStageID = stageID;

		ChallengeStageRecord stageRecord = null;
		// Records are keyed by the id's decimal string, so stage 7 is looked up as "7".
		stageRecords.TryGetValue(stageID.ToString(), out stageRecord);
		if (stageRecord == null)
		{
			// If a player didn't clear the stage then use an empty record.
			stageRecord = new ChallengeStageRecord();
		}

		this.view.SelectStage(this.currentStageID, challengeStage, stageRecord);
	}

	void DeselectStage()
	{
		this.view.DeselectStage();
		this.currentStageID = 0;
	}

	void AttackStage(uint stageID)
	{
		if (stageID == 0)
		{
			return;
		}

		BattleMenuChallengeMatchingController.instance.OpenStage(stageID);
	}

    #region IPageController

    /// <summary>
    /// Makes this the active battle menu, then resets the selection and scroll position on every
    /// open.
    /// </summary>
    public override void Open()
    {
		BattleMenuManager.SetActiveBattleMenu(this);

        base.Open();

		currentStageID = 0;
		view.Init(this);

		// Built only on the first open and kept for later opens, so its order must keep matching
		// the castles MakeStages builds.
		if (stageIds == null)
		{
			stageIds = new List<uint>();
			foreach (var stage in Worker.WorkerMasterData.instance.challengeStageMaster.Values)
			{
				stageIds.Add((uint)stage.id);
			}
			// Keep the stage ids in ascending order.
			stageIds.Sort();
		}

		// Records are read and castles built only on the first open; later opens reuse the same
		// buttons.
		if (stageRecords == null)
		{
			var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
			stageRecords = playerData.challengeStageRecords;
			stageObjects = view.MakeStages(stageRecords);
		}

		view.ResetPosition();
		DeselectStage();
		
		// Handlers are rebound on each open; EventDelegate.Set replaces the click list rather than
		// adding to it, so handlers do not stack up.
		for (int i = 0; i < stageObjects.Count; ++i)
		{
			// The copy gives each lambda its own index; capturing i would leave every button using
			// the loop's final value.
			int idx = i;
			var stageObject = stageObjects[i];
			var uiButton = Utility.FindComponentAll<UIButton>(stageObject);
			EventDelegate.Set(uiButton.onClick, () => {
				SelectStage(stageIds[idx]);
			});
		}
	}

    protected override void CloseCommon()
    {
        base.CloseCommon();
    }

	public override void OnBackPage()
    {
		BattleMenuManager.SetActiveBattleMenu(this);

        base.OnBackPage();
    }

    /// <summary>
    /// Buttons are told apart by their GameObject name.
    /// </summary>
    public override void ClickButton(UIButton uiButton)
    {
        switch (uiButton.name)
        {
            case "CloseButton":
                Close();
                break;
			case "BackButton":
				Back();
				break;
			case "BgSprite":
				DeselectStage();
				break;
			// The attack button; with no stage selected, AttackStage gets 0 and does nothing.
			case "ButtonSprite":
				AttackStage(currentStageID);
				break;

			case "ChallengeButton_L_Container":
				view.MovePrevPage();
				break;
			case "ChallengeButton_R_Container":
				view.MoveNextPage();
				break;

            default:
                break;
        }
    }
    #endregion
    /// <summary>
    /// Owns the scroll view, castle grid, reward panel and attack panel for the controller above.
    /// </summary>
    public class PageView : PageViewBase
	{
		private bool isInitialized = false;

		private  GameObject centerContainer;
		private  GameObject rewardContainer;
		private  GameObject attackContainer;
		private  GameObject scrollButtonL;
		private  GameObject scrollButtonR;

		private UIScrollView compScroll = null;
		private UIGrid compGrid = null;
		private UICenterOnChild compCenterOn = null;

		/// <summary>
		/// Init replaces this with floor(panel width / cell width), e.g. 900 / 160 gives 5.
		/// </summary>
		private int stagesPerPage = 5;  // The number of visible stages in the scroll view at the same time.
		/// <summary>
		/// Set to -1 so that MovePosition moves even when the target index equals the last one.
		/// </summary>
		private int currentItemIndex = -1;  // Current position of the grid child index
		private int lastOpenItemIndex = 0;  // The last open stage index in the grid child index

		/// <summary>
		/// MakeCastleButton picks the prefab by stageID % 2, which gives castles alternating
		/// shapes.
		/// </summary>
		private GameObject oddCastlePrefab = null;  // Prefab for odd ids
		private GameObject evenCastlePrefab = null;  // Prefab for even ids


		public override void Init(IPageController pageController)
		{
			// The scene lookups and the onCenter hookup happen only once per view.
			if (!this.isInitialized)
			{
				this.isInitialized = true;

				GameObject pageContainer = pageController.pageContainer;

				centerContainer = pageContainer.FindChild("ChallengeContainer_C");
				rewardContainer = pageContainer.FindChild("ChallengeContainer_L");
				attackContainer = pageContainer.FindChild("ChallengeContainer_R");
				scrollButtonL= pageContainer.FindChild("ChallengeButton_L_Container");
				scrollButtonR = pageContainer.FindChild("ChallengeButton_R_Container");

				compScroll = pageContainer.FindComponentAll<UIScrollView>("ChallengeCastleScroll View");
				compGrid = compScroll.gameObject.FindComponentAll<UIGrid>();
				compCenterOn = compGrid.TaldarenGetOrAddComponent<UICenterOnChild>();

				// After each centering the scroll is kept within bounds and the arrows are set by
				// offset; with 5 per page, 100-wide cells and 10 castles, left shows past 250 and
				// right below 650.
				compCenterOn.onCenter = (GameObject centeredObject) =>
				{
					compScroll.RestrictWithinBounds(true);
					this.SetActiveScrollButton(-compScroll.transform.localPosition.x > (stagesPerPage * 0.5f * compGrid.cellWidth), -compScroll.transform.localPosition.x < (compGrid.transform.childCount - 1 - stagesPerPage * 0.5f) * compGrid.cellWidth);
					this.currentItemIndex = -1;  // Reset so that we can re-enter MovePosition
				};

				// Determine the number of stages per page dynamically based on the UIScrollView (panel) width.
				float panelWidth = compScroll.panel.GetViewSize().x;
				this.stagesPerPage = Mathf.FloorToInt(panelWidth / compGrid.cellWidth);
			}

			// The prefabs are loaded from the asset cache the first time they are needed and again
			// if they are null.
			if (this.oddCastlePrefab == null)
			{
				oddCastlePrefab = AssetsManager.instance.LoadResourceFromCache("Prefabs/UI/BattleMenu/ChallengeCastleUpperSprite") as GameObject;
			}

			if (this.evenCastlePrefab == null)
			{
				evenCastlePrefab = AssetsManager.instance.LoadResourceFromCache("Prefabs/UI/BattleMenu/ChallengeCastleLowerSprite") as GameObject;
			}
		}

		/// <summary>
		/// Returns null if NGUI fails to add the child, and then leaves the castle without labels,
		/// stars or colors.
		/// </summary>
		GameObject MakeCastleButton(uint stageID, bool isOpen, bool isCleared, int starNum, UIGrid grid)
		{
			GameObject prefab = (stageID % 2 == 1) ? oddCastlePrefab : evenCastlePrefab;
			GameObject obj = NGUITools.AddChild(grid.gameObject, prefab);
			if (obj == null)
			{
				return null;
			}

			// The indexer needs the id to exist; MakeStages only passes ids taken from this same
			// master table.
			ChallengeStageMaster stageMaster = Worker.WorkerMasterData.instance.challengeStageMaster[(int)stageID];

			obj.SetActive(true);
			obj.ChangeLabel("ChallengeLabel", LocalizeManager.Get("CharangeStage_001_001", LocalizeManager.Get(stageMaster.stage_name)));

			// Star k shows when starNum is at least k; starNum 2 shows StarSprite1 and StarSprite2
			// and hides StarSprite3.
			for (int i = 0; i < 3; ++i)
			{
				obj.ChangeActive("StarSprite" + (i + 1), (starNum >= i + 1));
			}

			obj.ChangeActive("ChallengeSprite", isOpen);
			obj.ChangeActive("Castle_GlowSprite", false);
			obj.ChangeActive("ClearedSprite", isCleared);

			UIButton uiButton = obj.FindComponentAll<UIButton>("Castle_Button");
			if (uiButton != null)
			{
				// A closed castle's button is disabled, so it can't be selected.
				uiButton.enabled = isOpen;
			}

			UISprite uiSprite = obj.FindComponentAll<UISprite>("Castle_Sprite");
			UISprite uiCoverSprite = obj.FindComponentAll<UISprite>("Castle_CoverSpriteSprite");

			GameObject glowContainer = obj.FindChild("GlowContainer");
			UISprite uiSpriteGlow = glowContainer.FindComponentAll<UISprite>("Castle_Sprite");
			UISprite uiCoverSpriteGlow = glowContainer.FindComponentAll<UISprite>("Castle_CoverSpriteSprite");

			if (uiSprite != null && uiCoverSprite != null)
			{
				// Open castles use the master RGB scaled from 0–255 to 0–1; closed castles all get
				// one fixed gray.
				Color color = isOpen ? new Color(stageMaster.colorR / 255.0f, stageMaster.colorG / 255.0f, stageMaster.colorB / 255.0f, 1.0f) : new Color(62 / 255.0f, 62 / 255.0f, 62 / 255.0f, 1.0f);
				uiSprite.color = color;

				if (!string.IsNullOrEmpty(stageMaster.sprite_name))
				{
					uiSprite.spriteName = stageMaster.sprite_name;
					uiSpriteGlow.spriteName = stageMaster.sprite_name;
				}

				if (!string.IsNullOrEmpty(stageMaster.cover_sprite_name))
				{
					uiCoverSprite.spriteName = stageMaster.cover_sprite_name;
					uiCoverSprite.enabled = isOpen;
					uiCoverSpriteGlow.spriteName = stageMaster.cover_sprite_name;
				}

				// Play the tween animation randomly
				float randValue = UnityEngine.Random.Range(0.0f, 1.0f);
				var tweeners = uiSprite.GetComponents<UITweener>();
				foreach (var t in tweeners)
				{
					t.tweenFactor = randValue;
					t.enabled = true;
				}
			}


			return obj;
		}

		void ShowOpenStageCount(int openNum, int totalStageNum)
		{
			centerContainer.ChangeLabel("GetWinLabel", LocalizeManager.Get("CharangeStage_001_006", new ArrayList { openNum, totalStageNum }));
		}

		/// <summary>
		/// Tweens restart only when an arrow goes from hidden to shown, so an arrow that stays
		/// visible keeps playing.
		/// </summary>
		void SetActiveScrollButton(bool L, bool R)
		{
			if (L && !scrollButtonL.activeSelf)
			{
				foreach (var tween in scrollButtonL.GetComponentsInChildren<UITweener>(true))
				{
					tween.ResetToBeginning();
				}
			}
			if (R && !scrollButtonR.activeSelf)
			{
				foreach (var tween in scrollButtonR.GetComponentsInChildren<UITweener>(true))
				{
					tween.ResetToBeginning();
				}
			}
			scrollButtonL.SetActive(L);
			scrollButtonR.SetActive(R);
		}

		/// <summary>
		/// A first pass works out the open and cleared state of each stage; a second pass builds
		/// castles in ascending id order.
		/// </summary>
		public List<GameObject> MakeStages(Dictionary<string, ChallengeStageRecord> stageRecords)
		{
			var prerequisites = new Dictionary<string, bool>();
			var isCleared = new Dictionary<string, bool>();
			int openNum = 0;

			foreach (var stage in Worker.WorkerMasterData.instance.challengeStageMaster.Values)
			{
				ChallengeStageRecord record = new ChallengeStageRecord();

				// A stage is open when it has no required stage (need_stage_id 0) or the required
				// stage's record is cleared.
				bool isOpen = stage.need_stage_id == 0 || (stageRecords.TryGetValue(stage.need_stage_id.ToString(), out record) && record.is_clear);
				prerequisites[stage.id.ToString()] = isOpen;

				bool isStageCleared = stageRecords.TryGetValue(stage.id.ToString(), out record) && record.is_clear;
				isCleared[stage.id.ToString()] = isStageCleared;

				if (isOpen)
				{
					openNum++;
				}
			}

			// Make an id list and keep them in the ascending order.
			var stageIds = new List<uint>();
			foreach (var stage in Worker.WorkerMasterData.instance.challengeStageMaster.Values)
			{
				stageIds.Add((uint)stage.id);
			}
			stageIds.Sort();

			ShowOpenStageCount(openNum, Worker.WorkerMasterData.instance.challengeStageMaster.Count);

			GameObject lastObj = null;
			var ret = new List<GameObject>();
			// Because ids ascend, lastOpenItemIndex ends at the highest index of an open stage; if
			// no stage is open it keeps its old value.
			for (int i = 0; i < stageIds.Count; ++i)
			{
				uint stageId = stageIds[i];

				int starNum = 0;
				ChallengeStageRecord record = new ChallengeStageRecord();
				if (stageRecords.TryGetValue(stageId.ToString(), out record))
				{
					starNum = record.star_num;
				}

				bool isOpen = false;
				prerequisites.TryGetValue(stageId.ToString(), out isOpen);

				bool isStageCleared = false;
				isCleared.TryGetValue(stageId.ToString(), out isStageCleared);

				lastObj = MakeCastleButton(stageId, isOpen, isStageCleared, starNum, compGrid);
				ret.Add(lastObj);

				if (isOpen)
				{
					this.lastOpenItemIndex = i;
				}
			}

			// Hides the connecting line on the last castle, which has nothing after it.
			if (lastObj != null)
			{
				lastObj.ChangeActive("LineSprite", false);
			}

			return ret;
		}

		/// <summary>
		/// Once the grid is reset, centers on the furthest open castle; with 5 per page, index 3 or
		/// higher scrolls and index 2 stays at the start.
		/// </summary>
		public void ResetPosition()
		{
			if (compScroll != null && compCenterOn != null)
			{
				compScroll.ResetPositionPlus(compGrid, "ScrollContainer", () =>
				{
					if (this.lastOpenItemIndex >= stagesPerPage/2 + 1)
					{
						MovePosition(ClampGridChildIndex(this.lastOpenItemIndex));
					}
					else
					{
						this.SetActiveScrollButton(false, true);
					}

					this.currentItemIndex = this.lastOpenItemIndex;
				});
			}
		}

		/// <summary>
		/// Does nothing if idx is already centered; the left arrow shows when idx &gt; half a page,
		/// and the right arrow when idx is below childCount − half − 1.
		/// </summary>
		private void MovePosition(int idx)
		{
			if (this.currentItemIndex != idx)
			{
				var centerOn = compGrid.transform.GetChild(idx);
				if (compCenterOn != null && centerOn != null)
				{
					compCenterOn.CenterOn(centerOn);

					this.SetActiveScrollButton(idx > stagesPerPage / 2, idx < compGrid.transform.childCount - stagesPerPage / 2 - 1);
				}

				this.currentItemIndex = idx;
			}
		}

		/// <summary>
		/// Keeps a full page on screen; with 5 per page and 12 castles the index is held to 2–9.
		/// </summary>
		private int ClampGridChildIndex(int idx)
		{
			return Mathf.Clamp(idx, stagesPerPage / 2, compGrid.transform.childCount - (stagesPerPage / 2 + 1));
		}

		/// <summary>
		/// The clip offset divided by cell width, rounded, gives a child index, and one page is
		/// added; offset 400 with 100-wide cells gives 4 + 5 = 9, which is then clamped.
		/// </summary>
		public void MoveNextPage()
		{
			if (compScroll != null && compGrid != null)
			{
				var panelPos = compScroll.panel.clipOffset;
				var centerOnIdx = ClampGridChildIndex(Mathf.RoundToInt(panelPos.x / compGrid.cellWidth) + stagesPerPage);
				MovePosition(centerOnIdx);
			}
		}

		public void MovePrevPage()
		{
			if (compScroll != null && compGrid != null)
			{
				var panelPos = compScroll.panel.clipOffset;
				var centerOnIdx = ClampGridChildIndex(Mathf.RoundToInt(panelPos.x / compGrid.cellWidth) - stagesPerPage);
				MovePosition(centerOnIdx);
			}
		}

		public void SelectStage(uint stageID, ChallengeStageMaster stage, ChallengeStageRecord stageRecord)
		{
			var stageContainer = FindStageContainer(stageID);
			ShowStageReward(stage, stageRecord);
			ShowStageSelectButton(true);
			ShowStageSelectEffect(stageContainer, true);
		}

		/// <summary>
		/// Removes the glow from every castle, hides the reward panel and turns off the attack
		/// button.
		/// </summary>
		public void DeselectStage()
		{
			for (int i = 0; i < compGrid.transform.childCount; ++i)
			{
				var child = compGrid.transform.GetChild(i);
				ShowStageSelectEffect(child.gameObject, false);
			}
			ShowStageReward(null, null);
			ShowStageSelectButton(false);
		}

		private void ShowStageReward(ChallengeStageMaster stage, ChallengeStageRecord stageRecord)
		{
			GameObject obj = rewardContainer;

			if (stage != null && stageRecord != null)
			{
				obj.SetActive(true);
				// Shows what is still left to earn: with master gold 500 and 300 earned it shows
				// 200, and with 600 earned it shows 0.
				obj.ChangeLabel("GetLabel2", LocalizeManager.Get("CharangeStage_001_003", Mathf.Max(0, stage.gold - stageRecord.gold)));
				obj.ChangeLabel("GetLabel3", LocalizeManager.Get("CharangeStage_001_004", Mathf.Max(0, stage.mana - stageRecord.mana)));
			}
			else
			{
				obj.SetActive(false);
			}
		}

		private void ShowStageSelectEffect(GameObject container, bool isSelected)
		{
			container.ChangeActive("GlowContainer", isSelected);
			container.ChangeActive("Castle_GlowSprite", isSelected);
		}

		private void ShowStageSelectButton(bool isSelected)
		{
			GameObject obj = attackContainer;
			obj.ChangeDisabled("ButtonSprite", isSelected);

			GameObject flashLightContainer = obj.FindChild("FlashLightContainer");
			if (flashLightContainer != null)
			{
				// The flash tweens restart from the beginning on each selection.
				flashLightContainer.SetActive(isSelected);
				if (isSelected)
				{
					var tweeners = flashLightContainer.GetComponentsInChildren<UITweener>(true);
					foreach (var tweener in tweeners)
					{
						tweener.ResetToBeginning();
						tweener.PlayForward();
					}
				}
			}
		}

		private GameObject FindStageContainer(uint stageID)
		{
			// Uses child index stageID − 1, which matches grid order when ids run 1, 2, 3 with no
			// gaps; an index past the end gives null.
			var idx = (int)stageID - 1;
			return (idx < compGrid.transform.childCount) ? compGrid.transform.GetChild(idx).gameObject : null;

		}
	}
}
