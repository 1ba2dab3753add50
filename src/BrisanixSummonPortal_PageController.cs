/*
 * Runs the summon portal page: it builds the tiles, keeps them updated while the page is open, and
 * handles the create and quick-finish actions. Open resets the create guard and then calls
 * PageView.Init, which finds widgets under the normal or legendary container and loads the
 * creature list. Setup then makes one Create tile per creature that the current unit type can
 * make. A coroutine calls RefreshView every 0.1 seconds while isOpen is set, reading capacity,
 * refining entries, quick finish cost and remaining time from the manager's current unit. A create
 * click pays the cost first and then sends the refine command, with a guard flag blocking
 * overlapping attempts. Close clears the flags and destroys the grid tiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using GameServer.Protocol;
using Defines = CommonDefine;

public class BrisanixSummonPortal_PageController : PageControllerBase<BrisanixSummonPortal_PageController> {
	/// <summary>
	/// Holds the page's widget references; Init must run before Setup, and Setup before
	/// RefreshView.
	/// </summary>
	public class PageView : PageViewBase {
		#region public
		public UIGrid compMonsterTypelGrid;
		public UIScrollView compMonsterTypeScrollview;
		public BrisanixSummonPortal_MonsterButton[] compCreateMonsterButtons;
		/// <summary>
		/// Four fixed slots found in the page (RefiningMonster1 to 4), not created at runtime.
		/// </summary>
		public BrisanixSummonPortal_MonsterButton[] compRefiningButtons = new BrisanixSummonPortal_MonsterButton[4];
		public List<BrisanixLogicMonsterInfo> monsterList;
		#endregion

		#region private
		private UIWidget compSummonPortalContainer;
		private UIWidget compSummonContainer;
		private UIWidget compLegendarySummonContainer;
		private UISprite compLegendaryBgClSprite;
		private UILabel compHeader2Label;
		private UILabel compSummon1Label;
		private UILabel compSummon2Label;
		private UIButton compQuickFinishButton;
		private UIWidget compRifiningContainer;
		private UILabel compGemLabel;
		private UILabel compCountLabel;
		private BrisanixSummonPortal_LegendaryMonsterPageButton compLegendaryMonster;
		private UILabel compLegendaryProcessLabel;
		#endregion

		/// <summary>
		/// isLegendary is read once and picks the container that the label, button and scroll view
		/// lookups search; this runs again on every Open.
		/// </summary>
		public override void Init(IPageController pageController) {
			GameObject pageObj = pageController.pageContainer;
			string targetName = string.Empty;

			bool isLegendary = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.isLegendaryPortal;

			compSummonPortalContainer = Utility.GetComponentDeep<UIWidget>(pageObj, "SummonPortalContainer");
			compSummonContainer = Utility.GetComponentDeep<UIWidget>(pageObj, "SummonContainer");
			compLegendarySummonContainer = Utility.GetComponentDeep<UIWidget>(pageObj, "LegendaryContainer");

			GameObject targetObj = isLegendary ? compLegendarySummonContainer.gameObject : compSummonContainer.gameObject;
			targetName = isLegendary ? "Legendary1Label" : "Summon1Label";
			compSummon1Label = Utility.GetComponentDeep<UILabel>(targetObj, targetName);
			targetName = isLegendary ? "LegendaryLabel" : "Summon2Label";
			compSummon2Label = Utility.GetComponentDeep<UILabel>(targetObj, targetName);
			compHeader2Label = Utility.GetComponentDeep<UILabel>(targetObj, "Header2Label");
			compRifiningContainer = Utility.GetComponentDeep<UIWidget>(targetObj, "RifiningContainer");
			compCountLabel = Utility.GetComponentDeep<UILabel>(targetObj, "CountLabel");
			compQuickFinishButton = Utility.GetComponentDeep<UIButton>(targetObj, "QuickFinishButton");
			// GemLabel is searched under the quick finish button, not the whole container.
			compGemLabel = Utility.GetComponentDeep<UILabel>(compQuickFinishButton.gameObject, "GemLabel");

			targetName = isLegendary ? "+10_LegendaryTypeScroll View" : "+10_MosterTypeScroll View";
			compMonsterTypeScrollview = Utility.GetComponentDeep<UIScrollView>(pageObj, targetName);
			// The tile grid is the "Grid" child of the chosen scroll view.
			compMonsterTypelGrid = Utility.FindChild(compMonsterTypeScrollview.gameObject, "Grid").GetComponent<UIGrid>();

			compLegendaryProcessLabel = Utility.GetComponentDeep<UILabel>(pageObj, "LegendaryProcessLabel");
			compLegendaryBgClSprite = Utility.GetComponentDeep<UISprite>(pageObj, "LegendaryBgClSprite");
			compLegendaryMonster = Utility.GetComponentDeep<BrisanixSummonPortal_LegendaryMonsterPageButton>(pageObj, "LegendaryMonster");
			compRefiningButtons[0] = Utility.GetComponentDeep<BrisanixSummonPortal_MonsterButton>(pageObj, "RefiningMonster1");
			compRefiningButtons[1] = Utility.GetComponentDeep<BrisanixSummonPortal_MonsterButton>(pageObj, "RefiningMonster2");
			compRefiningButtons[2] = Utility.GetComponentDeep<BrisanixSummonPortal_MonsterButton>(pageObj, "RefiningMonster3");
			compRefiningButtons[3] = Utility.GetComponentDeep<BrisanixSummonPortal_MonsterButton>(pageObj, "RefiningMonster4");

			monsterList = MonsterDataHelper.FindAll(Defines.EnemyCategory.Enemy);
			// Ascending disp_order by subtraction: for a = 5 and b = 2 the result is 3, so b comes
			// first.
			monsterList.Sort(delegate(BrisanixLogicMonsterInfo a, BrisanixLogicMonsterInfo b) {
				return a.disp_order - b.disp_order;
			});
		}

		public void Setup() {
			compSummonPortalContainer.gameObject.SetActive(false);
			compSummonContainer.gameObject.SetActive(!SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.isLegendaryPortal);
			compLegendarySummonContainer.gameObject.SetActive(SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.isLegendaryPortal);
			compLegendaryBgClSprite.gameObject.SetActive(SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.isLegendaryPortal);

			if(SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.isLegendaryPortal) {
				compMonsterTypeScrollview.contentPivot = UIWidget.Pivot.Center;
				SetLegendaryUIActive(true);
				compLegendaryMonster.Initialize();
			} else {
				compMonsterTypeScrollview.contentPivot = UIWidget.Pivot.Left;
				SetLegendaryUIActive(false);
			}

			// refining button 초기화
			for (int i = 0; i < compRefiningButtons.Length; ++i) {
				// Slots only get their widgets wired here; their data arrives through Refresh in
				// RefreshView, and in a legendary portal all four stay hidden.
				compRefiningButtons[i].Initialize();

				if (SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.isLegendaryPortal) {
					compRefiningButtons[i].gameObject.SetActive(false);
				}
			}

			// monster type button 초기화
			foreach (BrisanixLogicMonsterInfo info in monsterList) {
				// A tile is built only for creatures that CanCreateByUnitType accepts for the
				// current unit, using the legendary prefab when the portal is legendary.
				if(info.CanCreateByUnitType(SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.unitType)) {
					BrisanixSummonPortal_MonsterButton.Create(info.monsterID, compMonsterTypelGrid.gameObject, BrisanixSummonPortal_MonsterButton.Type.Create, SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.isLegendaryPortal);
				}
			}
			// Collected after creation so that RefreshView can refresh every tile.
			compCreateMonsterButtons = compMonsterTypelGrid.GetComponentsInChildren<BrisanixSummonPortal_MonsterButton>();

			// The pivot is set again after the grid is filled, before the scroll position is
			// reset.
			if(SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.isLegendaryPortal) {
				compMonsterTypeScrollview.contentPivot = UIWidget.Pivot.Center;
			} else {
				compMonsterTypeScrollview.contentPivot = UIWidget.Pivot.Left;
			}
			compMonsterTypeScrollview.ResetPositionPlus(compMonsterTypelGrid, "BGDragContainer");
		}

		public void RefreshView() {
			string targetKey = string.Empty;
			string targetName = string.Empty;
			bool isFull = false;

			// 용량 관련정보 갱신
			int currentRefine, currentStock;
			SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.GetCurrentUnitCapacity(out currentRefine, out currentStock);
			targetKey = LocalizeManager.Get("Defenses_Summon_001_001");
			// The text from the first lookup is used as the key for a second lookup, formatted
			// with the two capacity counts.
			compHeader2Label.text = LocalizeManager.Get(targetKey, new System.Collections.ArrayList() { currentRefine, currentStock });

			// 소환중 문구
			if(currentRefine >= currentStock) {
				targetName = LocalizeManager.Get("Defenses_Summon_001_010");
				isFull = true;
			} else {
				targetName = LocalizeManager.Get("Defenses_Summon_001_008");
			}
			compSummon1Label.text = targetName;

			// 개발 중인 몬스터 정보
			float totalLeftTime = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.GetTotalRefiningLeftTime();
			if (SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.isLegendaryPortal) {
				// 유저의 용량이 가득하지 않을 때만 전설의 소환진에 소환중인 몬스터 표시
				if (isFull) {
					SetLegendaryUIActive(false);
				}
				else {
					SetLegendaryUIActive(true);
					LogicUnit.MonsterDesc legendaryDesc = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.GetMonsterForLegendarySummonPortal();

					compLegendaryMonster.Refresh(legendaryDesc);
					// The process label key is empty with no entry, 012 while the unit is in the
					// Rifining state, and 013 otherwise.
					if (legendaryDesc == null) {
						targetName = string.Empty;
					} else if (SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.state == LogicUMonsterCamp.State.Rifining) {
						targetName = "Defenses_Summon_001_012";
					} else {
						targetName = "Defenses_Summon_001_013";
					}
					compLegendaryProcessLabel.text = LocalizeManager.Get(targetName);
				}
			}
			else{
				List<LogicUnit.MonsterDesc> refineDescList = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.GetRefiningMonsters();
				compLegendaryMonster.gameObject.SetActive(false);

				for(int i = 0; i < compRefiningButtons.Length; ++i) {
					// Slot i is hidden when there is no i-th refining entry or no time is left:
					// with 2 entries, slots 0 and 1 show and slots 2 and 3 hide. Hidden slots have
					// isInitialized cleared so they redraw when reused.
					if(i >= refineDescList.Count || totalLeftTime <= 0f) {
						compRefiningButtons[i].gameObject.SetActive(false);
						compRefiningButtons[i].isInitialized = false;
					} else {
						compRefiningButtons[i].gameObject.SetActive(true);
						compRefiningButtons[i].Refresh(refineDescList[i]);
					}
				}
			}
			// 바로 완료 버튼
			QuickFinishState state = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.GetQuickFinishState(Clock.instance.GetTime());
			// The button shows for OK and NotEnoughGem; a cost of 0 shows localized text in place
			// of a number.
			switch(state) {
			case QuickFinishState.OK:
			case QuickFinishState.NotEnoughGem:
				TALDAREN.Cost cost = SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit.GetQuickFinishCost(Clock.instance.GetTime());
				compQuickFinishButton.gameObject.SetActive(true);
				compGemLabel.text = (cost.value != 0) ? cost.value.ToString() : LocalizeManager.Get("Tutorial1_99_001_004");
				break;
			default:
				compQuickFinishButton.gameObject.SetActive(false);
				break;
			}

			// 개발 갯수 관련 문구
			if(totalLeftTime > 0f) {
				// The remaining time is truncated to an int before formatting.
				targetName = Clock.instance.ConvertShieldFormatText((int)totalLeftTime);
			} else {
				targetName = string.Empty;
			}
			compCountLabel.text = LocalizeManager.Get("Defenses_Summon_001_002", targetName);

			// While time remains, the summon labels hide and the refining container shows, and the
			// reverse otherwise; each is null-checked because the chosen container may lack it.
			if(totalLeftTime > 0f) {
				if(compSummon1Label != null) {
					compSummon1Label.gameObject.SetActive(false);
				}
				if(compSummon2Label != null) {
					compSummon2Label.gameObject.SetActive(false);
				}
				if(compRifiningContainer != null) {
					compRifiningContainer.gameObject.SetActive(true);
				}
			} else {
				if(compSummon1Label != null) {
					compSummon1Label.gameObject.SetActive(true);
				}
				if(compSummon2Label != null) {
					compSummon2Label.gameObject.SetActive(true);
				}
				if(compRifiningContainer != null) {
					compRifiningContainer.gameObject.SetActive(false);
				}
			}

			// 모든 몬스터 버튼 갱신
			foreach(BrisanixSummonPortal_MonsterButton btn in compCreateMonsterButtons) {
				// Each tile recomputes whether it can be created, so cost colours and disabled
				// states follow resource changes within one tick.
				btn.Refresh();
			}
		}

		public void SetLegendaryUIActive(bool isActive) {
			compLegendaryMonster.gameObject.SetActive(isActive);
			compLegendaryProcessLabel.gameObject.SetActive(isActive);
		}

		/// <summary>
		/// Removes every tile under the grid so that the next Setup starts empty.
		/// </summary>
		public void DestoryMonsterTypeButton() {
			foreach(Transform trans in compMonsterTypelGrid.gameObject.transform) {
				UnityEngine.Object.Destroy(trans.gameObject);
			}
		}
	}

	#region private
	private PageView view = new PageView();

	/// <summary>
	/// Blocks overlapping create flows; it is cleared on open, on close, on cost failure and in the
	/// refine callback.
	/// </summary>
	private bool createMonsterButtonSemaphore = false;
	#endregion

	#region public
	public override void Open() {
		base.Open();
		isOpen = true;
		// Init, Setup and the refresh loop follow in that order; the loop needs the widgets and
		// tiles that the first two create.
		createMonsterButtonSemaphore = false;
		view.Init(this);
		view.Setup();
		StartCoroutine(UpdateList());
	}

	protected override void CloseCommon() {
		isOpen = false;
		createMonsterButtonSemaphore = false;
		view.DestoryMonsterTypeButton();
	}

	private IEnumerator UpdateList() {
		// The loop ends on the first check after CloseCommon clears isOpen.
		while(isOpen) {
			RefreshView();
			yield return new WaitForSeconds(0.1f);
		}
	}

	/// <summary>
	/// The steps run in sequence: guard, cost payment, refine command, then release of the guard.
	/// </summary>
	public IEnumerator OnCreateMonsterButtonClicked(int monsterID) {
		if(createMonsterButtonSemaphore) yield break;
		createMonsterButtonSemaphore = true;
		
		bool isCostProcessSuccess = false;
		BrisanixLogicMonsterInfo info = MonsterDataHelper.GetMonsterInfo(monsterID);
		// The cost comes from the creature's refine cost type and amount, and only a Success
		// result lets the flow continue.
		yield return StartCoroutine(BrisanixResourceCostProcess.Create().Exec(new TALDAREN.Cost(info.refine_cost_type, info.refine_cost), (resResult) => {
			if (resResult == BrisanixResourceCostProcess.Result.Success) {
				isCostProcessSuccess = true;
			}
		}));
		// On failure the guard is released and no refine command is sent.
		if(!isCostProcessSuccess) {
			createMonsterButtonSemaphore = false;
			yield break;
		}
		
		yield return StartCoroutine(BrisanixCommandManager.instance.RefineMonster(SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.currentUnit, monsterID, (isSuccess) => {
			// The guard is released and the view redrawn whether or not the command succeeded.
			createMonsterButtonSemaphore = false;
			RefreshView();
		}));
	}
	
	public void RefreshView() {
		view.RefreshView();
	}
	
	public override void ClickButton(UIButton uiButton) {
		// Buttons are routed by their GameObject name.
		switch (uiButton.name) {
		case "CloseButton":
			Close();
			break;
		case "QuickFinishButton":
			// Started on the manager, so the coroutine does not depend on this page staying open.
			SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.StartCoroutine(SingletonMonoBehaviour<BrisanixSummonPortalManager>.instance.QuickFinish());
			break;
		}
	}
	#endregion
}
