/*
 * Drives the raid menu page. A nested view class owns every widget lookup and builds three panels:
 * the top announcement panel, the raid boss list and the paged reward list. The outer controller
 * fetches data from the game server, caches it and wires list items and buttons to actions. Each
 * server call is wrapped in a coroutine that yields every frame until its response callback fires,
 * so a caller can yield on it and then read whatever the callback stored. The boss-list and
 * reward-page caches also act as rebuild flags: replacing a cache clears the stored list item
 * holders, so the next open rebuilds the list instead of just showing it. The panel last shown is
 * stored as 0, 1 or 2 in a shared game-info field, and Open restores that panel.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using TALDAREN.Network;
using GameServer.Protocol;

/// <summary>
/// Button clicks reach ClickButton by widget name, and each action runs as a coroutine started on
/// this controller. All widget changes go through the single PageView instance, whose Init must run
/// before any other view call because it fills every widget field.
/// </summary>
public class BattleMenuRaidController : PageControllerBase<BattleMenuRaidController>
{
    /// <summary>
    /// The numeric values do double duty. They are the stored lastRaidMenuState numbers (Top 0,
    /// BossList 1, RewardList 2) and the tab indices selected in the view. (int)RewardList + 1,
    /// which is 3, is also used as the count of top-page icons and as the highest top-page number.
    /// </summary>
    public enum PanelType
    {
        Top,
        BossList,
        RewardList
    }
    
    public class PageView : PageViewBase
    {
        /// <summary>
        /// Counts a boss list item's remaining time down once per second on its "RemainTimeLabel"
        /// child. MakeBossItem adds it and sets remainTime right after AddComponent, which is
        /// before Unity calls Start, so the first display already uses the real value.
        /// </summary>
        private class TimeLabelUpdateBehavior : MonoBehaviour
        {
            private UILabel compLabel;
            private UITweener compTween;
            /// <summary>
            /// Seconds left, computed as boss end time minus the clock's current time; it is
            /// decremented once per tick.
            /// </summary>
            public long remainTime { get; set; }

            void Start()
            {
                // When the item has no such label, nothing is scheduled and the component stays
                // idle.
                compLabel = Utility.FindComponentAll<UILabel>(gameObject, "RemainTimeLabel");
                if (compLabel != null)
                {
                    compTween = compLabel.GetComponent<UITweener>();
                    compTween.enabled = false;
                    UpdateTimeLabel();
                    // Shows the value at once, then repeats every second through InvokeRepeating.
                    // That call finds the method by its string name, so renaming UpdateTimeLabel
                    // would silently stop the countdown.
                    InvokeRepeating("UpdateTimeLabel", 1, 1);
                }
            }

            void UpdateTimeLabel()
            {
                compLabel.text = LocalizeManager.Get("Raid_005_004", Clock.instance.ConvertShieldFormatText(remainTime));

                // Turns the label red and starts its tween the first time fewer than 3600 seconds
                // remain. The enabled check makes this happen only once; for example, the tick
                // that shows 3599 switches it on and later ticks leave it alone.
                if (!compTween.enabled && remainTime < 3600)
                {
                    compLabel.color = Color.red;
                    compTween.enabled = true;
                }

                // The value is decremented after it is displayed. A start of 2 therefore shows 2,
                // 1 and 0, and then drops to -1, which cancels the repeat.
                remainTime--;
                if (remainTime < 0)
                {
                    CancelInvoke("UpdateTimeLabel");
                }
            }
        }

        /// <summary>
        /// Empty subclasses that close the generic list-item helper over the reward and boss
        /// records. They give the grids a concrete component to find on each child, and the reward
        /// sort and diff read the record back through data.
        /// </summary>
        public class ListItemRewardHolder : BattleMenuUtility.ListItemHelperComponent<GameServer.Protocol.RaidRewardsList.Reward> {}
        public class ListItemBossHolder : BattleMenuUtility.ListItemHelperComponent<GameServer.Protocol.RAID_BOSS_INFO> {}

        /// <summary>
        /// Records which panel the view shows. OnBackPage reads it to decide whether the boss list
        /// must be refetched.
        /// </summary>
        public PanelType currentPanelType { get; private set; }

        /// <summary>
        /// Guards the one-time widget lookup, so repeated Init calls only reset the visible state.
        /// </summary>
        private bool isInitialized;

        private GameObject pageContainer;
        private GameObject topContainer;
        private GameObject bossListContainer;
        private GameObject rewardContainer;
        /// <summary>
        /// Tab buttons in the order boss, reward and other. Their indices 0, 1 and 2 match the
        /// SelectTab calls in the three Open methods.
        /// </summary>
        private UIButtonsAsTab topTab = new UIButtonsAsTab();

        private GameObject announceContainer;
        private GameObject noAnnounceContainer;
        private GameObject rewardBadge;
        private GameObject questBadge;
        private UILabel compRaidRemainTimeLabel;
        private GameObject emptyBossLabel;
        private GameObject emptyRewardLabel;

        private UIScrollView compBossScroll;
        private UIGrid compBossGrid;
		private UIButton compBossReloadButton;

        private UIScrollView compRewardScroll;
        private UIGrid compRewardGrid;
		private UIButton compRewardReloadButton;

        /// <summary>
        /// Instantiated announce pictures, one per loaded prefab, in two copies: one in the
        /// incoming container and one in the outgoing container. Pages are 1-based, so page n shows
        /// the object at index n-1.
        /// </summary>
        private List<GameObject> inPictureObjects;
        private List<GameObject> outPictureObjects;

        /// <summary>
        /// Picture slide tweens split by tweenGroup into two direction sets.
        /// WaitRaidTopSendPageEvent plays one set and rewinds the other.
        /// </summary>
        private List<UITweener> rtolPictureTweens;
        private List<UITweener> ltorPictureTweens;

        /// <summary>
        /// One icon per top page, 3 in all. The icon whose index + 1 equals the current page is the
        /// only one enabled.
        /// </summary>
        private List<UISprite> pageIconSprites;

        private GameObject bossPrefab;
        private GameObject rewardEffectPrefab;
        private GameObject rewardPrefab;

        /// <summary>
        /// The first call looks up every container, widget and prefab and sets up sorting, tabs and
        /// tween lists. Every call, the first included, then selects tab 0, hides all three
        /// containers and both badges, and stops both reload animations, so the caller must open a
        /// panel afterwards.
        /// </summary>
        public override void Init(IPageController pageController)
        {
            if (!isInitialized)
            {
                isInitialized = true;
                pageContainer = pageController.pageContainer;
                topContainer = Utility.FindChild(pageContainer, "RaidAnnounceContainer");
                bossListContainer = Utility.FindChild(pageContainer, "RaidBossContainer");
                rewardContainer = Utility.FindChild(pageContainer, "RewardContainer");

                announceContainer = Utility.FindChild(topContainer, "PictureButtonObject");
                noAnnounceContainer = Utility.FindChild(topContainer, "NoRaidPictureContainer");

                // These badges are switched off here and never shown again in this class; the
                // reward count goes to the "OtherButtonBadge" object instead.
                NGUIBridge.ChangeActive(pageContainer, "RewardBadge", false);
                NGUIBridge.ChangeActive(pageContainer, "RaidBossBadge", false);
                rewardBadge = Utility.FindChild(pageContainer, "OtherButtonBadge");
                questBadge = Utility.FindChild(topContainer, "RaidQuestBadge");
                compRaidRemainTimeLabel = Utility.FindComponentAll<UILabel>(topContainer, "ReidEndTimeLabel");
                emptyBossLabel = Utility.FindChild(bossListContainer, "NoraidBossLabel");
                emptyRewardLabel = Utility.FindChild(rewardContainer, "SubstituteBgSprite");

                // The boss and reward grids are searched for under their scroll view's object, so
                // each container must hold a scroll view with a grid inside it.
                compBossScroll = Utility.FindComponentAll<UIScrollView>(bossListContainer);
                compBossGrid = Utility.FindComponentAll<UIGrid>(compBossScroll.gameObject);
                compBossReloadButton = Utility.FindComponentAll<UIButton>(pageContainer, "BossReloadButton");

                compRewardScroll = Utility.FindComponentAll<UIScrollView>(rewardContainer);
                compRewardGrid = Utility.FindComponentAll<UIGrid>(compRewardScroll.gameObject);
                compRewardReloadButton = Utility.FindComponentAll<UIButton>(pageContainer, "RewardReloadButton");
                if (compRewardGrid != null)
                {
                    // Sets a custom sort so that reordering the reward grid after the per-page
                    // diff keeps a fixed order. A child without a holder compares equal to every
                    // other child.
                    compRewardGrid.sorting = UIGrid.Sorting.Custom;
                    compRewardGrid.onCustomSort = (Transform x, Transform y) =>
                    {
                        var xComp = x.GetComponent<ListItemRewardHolder>();
                        var yComp = y.GetComponent<ListItemRewardHolder>();
                        if (xComp == null || yComp == null) { return 0; }
                        // Passes y before x, which gives descending id order: the reward with the
                        // greater id comes first.
                        return yComp.data.id.CompareTo(xComp.data.id);
                    };
                }
                topTab.Setup(
                    new List<UIButton>
                    {
                        Utility.FindComponentAll<UIButton>(pageContainer, "RaidBossButton"),
                        Utility.FindComponentAll<UIButton>(pageContainer, "RewardButton"),
                        Utility.FindComponentAll<UIButton>(pageContainer, "OtherButton"),
                    },
                    null
                );

                rtolPictureTweens = new List<UITweener>();
                ltorPictureTweens = new List<UITweener>();
                // Every tween under "PicTweenContainer" is rewound and stopped. Only the two
                // tweenGroup values tested here sort a tween into a direction list; a tween with
                // any other group stays stopped and is never played.
                GameObject picTweenContainer = Utility.FindChild(pageContainer, "PicTweenContainer");
                foreach (UITweener tween in picTweenContainer.GetComponentsInChildren<UITweener>())
                {
                    tween.ResetToBeginning();
                    tween.enabled = false;
                    if (tween.tweenGroup == 0xF) { rtolPictureTweens.Add(tween); }
                    else if (tween.tweenGroup == 0x12) { ltorPictureTweens.Add(tween); }
                }

                pageIconSprites = new List<UISprite>();
                // The loop bound is (int)RewardList + 1, which is 3, so it looks up "SetSprite1"
                // to "SetSprite3", with only the first enabled to match top page 1.
                for (int i = 0; i < (int)PanelType.RewardList + 1; ++i)
                {
                    var sprite = Utility.FindComponentAll<UISprite>(topContainer, "SetSprite" + (i + 1));
                    sprite.enabled = (i == 0);
                    pageIconSprites.Add(sprite);
                }

                // Each prefab is loaded only while its field is still null, so it is loaded once
                // per view for its lifetime.
                if (bossPrefab == null) { bossPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/BattleMenu/BattleRaidBossItemButton"); }
                if (rewardEffectPrefab == null) { rewardEffectPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/BattleMenu/BattleRaidChestOpEffeContainer"); }
                if (rewardPrefab == null) { rewardPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/BattleMenu/BattleRaidRewardItemButton"); }

                // Passes 0 so the remain-time label starts in its no-limit state until
                // RefreshRemainTimeLabel supplies a real limit.
                UpdateRaidRemainTime(0);
            }

            topTab.SelectTab(0);
            topContainer.SetActive(false);
            bossListContainer.SetActive(false);
            rewardContainer.SetActive(false);
            rewardBadge.SetActive(false);
            questBadge.SetActive(false);
            SetEnableBossReloadButtonAnimation(false);
            SetEnableRewardReloadButtonAnimation(false);
        }

		/// <summary>
		/// The flag is passed straight to the bridge's disable call. ClickButton passes false to
		/// block reloads, and the Invoke callback passes true to allow them again.
		/// </summary>
		public void SetEnableBossReloadButton(bool enable)
        {
            NGUIBridge.ChangeButtonDisabled(compBossReloadButton, enable);
        }

        /// <summary>
        /// Plays or stops the tweens under the reload button. The open coroutines switch this on
        /// while a fetch is running.
        /// </summary>
        public void SetEnableBossReloadButtonAnimation(bool enable)
        {
            if (enable)
            {
                NGUIBridge.PlayChildUITween(compBossReloadButton.gameObject);
            }
            else
            {
                NGUIBridge.StopChildUITween(compBossReloadButton.gameObject);
            }
        }

        public void SetEnableRewardReloadButton(bool enable)
        {
            NGUIBridge.ChangeButtonDisabled(compRewardReloadButton, enable);
        }

        public void SetEnableRewardReloadButtonAnimation(bool enable)
        {
            if (enable)
            {
                NGUIBridge.PlayChildUITween(compRewardReloadButton.gameObject);
            }
            else
            {
                NGUIBridge.StopChildUITween(compRewardReloadButton.gameObject);
            }
        }

        /// <summary>
        /// The badge shows only for a positive count, with the number as its label. Zero or a
        /// negative value hides it and leaves the old label text.
        /// </summary>
        public void SetActiveRewardBadge(int num)
        {
            rewardBadge.SetActive(num > 0);
            if (num > 0)
            {
                NGUIBridge.ChangeLabel(rewardBadge, "Label", num.ToString());
            }
        }

        public void SetActiveQuestBadge(int num)
        {
            questBadge.SetActive(num > 0);
            if (num > 0)
            {
                NGUIBridge.ChangeLabel(questBadge, "NewLabel", num.ToString());
            }
        }

        /// <summary>
        /// Shows the owned bottle count and uses amount &gt; 0 as the bottle button's flag, so a
        /// count of 0 changes the button's state.
        /// </summary>
        public void SetEnergyBottleCount(int amount)
        {
            NGUIBridge.ChangeLabel(bossListContainer, "EnergyBottleCountLabel", LocalizeManager.Get("Raid_004_006", amount));
            NGUIBridge.ChangeButtonDisabled(bossListContainer, "EnergyBottleButton", amount > 0);
        }

        public void SetLargeEnergyBottleCount(int amount)
        {
            NGUIBridge.ChangeLabel(bossListContainer, "EnergyBottleLargeCountLabel", LocalizeManager.Get("Raid_004_007", amount));
            NGUIBridge.ChangeButtonDisabled(bossListContainer, "EnergyBottleLargeButton", amount > 0);
        }

        /// <summary>
        /// Shows the top panel without rebuilding the pictures. The left-to-right tweens are
        /// rewound to their start and the right-to-left ones are sampled at their end, so the
        /// picture containers rest in the positions that match page 1.
        /// </summary>
        public void OpenRaidTop()
        {
            currentPanelType = PanelType.Top;
            topContainer.SetActive(true);
            bossListContainer.SetActive(false);
            rewardContainer.SetActive(false);
            topTab.SelectTab(0);

            foreach (UITweener tween in ltorPictureTweens)
            {
                tween.ResetToBeginning();
                tween.enabled = false;
            }

            foreach (UITweener tween in rtolPictureTweens)
            {
                // Sample(1, true) applies the finished state of the tween at once, without playing
                // it.
                tween.Sample(1, true);
                tween.enabled = false;
            }
        }

        /// <summary>
        /// Rebuilds the top panel for a raid event. A null master hides the announce pictures and
        /// the boss info and shows the no-raid container; a non-null master loads its announce
        /// pictures.
        /// </summary>
        public void OpenRaidTop(RaidEventMaster master)
        {
            OpenRaidTop();
            announceContainer.SetActive(master != null);
            noAnnounceContainer.SetActive(master == null);
            GameObject bossInfoContainer = Utility.FindChild(topContainer, "RaidBossInfoObject");
            bossInfoContainer.SetActive(master != null);

            if (master != null)
            {
                // Up to three picture prefab names, and empty ones are skipped. An event with two
                // names therefore yields two pictures and two top pages with content.
                string[] pictureNames = {
                    master.annouce_picture_prefab1,
                    master.annouce_picture_prefab2,
                    master.annouce_picture_prefab3
                };
                List<GameObject> annoucePictures = new List<GameObject>(pictureNames.Length);
                foreach (string name in pictureNames)
                {
                    if (!string.IsNullOrEmpty(name))
                    {
                        annoucePictures.Add(AssetsManager.instance.LoadResourceFromCache<GameObject>(name));
                    }
                }

                GameObject inPicContainer = Utility.FindChild(topContainer, "DummyInPicContainer");
                GameObject outPicContainer = Utility.FindChild(topContainer, "DummyOutPicContainer");

                // Pictures from an earlier event are destroyed before new ones are added, so
                // reopening for a new event never stacks instances.
                if (inPictureObjects == null) { inPictureObjects = new List<GameObject>(annoucePictures.Count); }
                else
                {
                    foreach (GameObject obj in inPictureObjects) { Destroy(obj); }
                    inPictureObjects.Clear();
                }

                if (outPictureObjects == null) { outPictureObjects = new List<GameObject>(annoucePictures.Count); }
                else
                {
                    foreach (GameObject obj in outPictureObjects) { Destroy(obj); }
                    outPictureObjects.Clear();
                }

                // A prefab that failed to load is skipped without taking a slot. Later pictures
                // then shift down one index in the lists that page numbers select from.
                for (int i = 0; i < annoucePictures.Count; ++i)
                {
                    GameObject pic = annoucePictures[i];
                    if (pic != null)
                    {
                        GameObject picObject1 = NGUITools.AddChild(inPicContainer, pic);
                        picObject1.SetActive(i == 0);
                        inPictureObjects.Add(picObject1);
                        GameObject picObject2 = NGUITools.AddChild(outPicContainer, pic);
                        picObject2.SetActive(i == 0);
                        outPictureObjects.Add(picObject2);
                    }
                }
            }
        }

        public void UpdateRaidRemainTime(long timeLimit)
        {
            BattleMenuUtility.SetRaidTimeLimitText(compRaidRemainTimeLabel, timeLimit);
        }

        /// <summary>
        /// Runs one page slide on the top panel. The incoming copy of the next page and the
        /// outgoing copy of the current page are shown; one direction's tweens are rewound and
        /// stopped, the other's are played, and the page icons are updated after the slowest tween
        /// has finished.
        /// </summary>
        public IEnumerator WaitRaidTopSendPageEvent(int currentPage, int nextPage, bool leftToRight)
        {
            // A slide to the same page does nothing, icons included.
            if (currentPage == nextPage) { yield break; }
            
            for (int i = 0; i < inPictureObjects.Count; ++i)
            {
                // Page numbers are 1-based. With 3 pictures and nextPage 2, only the incoming
                // object at index 1 stays active.
                inPictureObjects[i].SetActive((i + 1) == nextPage);
            }

            for (int i = 0; i < outPictureObjects.Count; ++i)
            {
                outPictureObjects[i].SetActive((i + 1) == currentPage);
            }

            // A left-to-right slide rewinds and stops the ltor set and plays the rtol set; a
            // right-to-left slide does the opposite.
            foreach (UITweener tween in leftToRight ? ltorPictureTweens : rtolPictureTweens)
            {
                tween.ResetToBeginning();
                tween.enabled = false;
            }

            float tweenSeconds = 0;
            foreach (UITweener tween in leftToRight ? rtolPictureTweens : ltorPictureTweens)
            {
                tween.ResetToBeginning();
                tween.PlayForward();
                // The wait is the largest duration plus delay. Tweens of 0.3 s with 0.1 s delay
                // and 0.5 s with no delay give 0.5 s.
                tweenSeconds = Mathf.Max(tweenSeconds, tween.duration + tween.delay);
            }

            yield return new WaitForSeconds(tweenSeconds);

            // The icons change only after the wait, so they flip when the slide ends, not when it
            // starts.
            for (int i = 0; i < pageIconSprites.Count; ++i)
            {
                pageIconSprites[i].enabled = (i + 1) == nextPage;
            }
        }

        /// <summary>
        /// Shows the boss list panel as it stands, without rebuilding its items.
        /// </summary>
        public void OpenRaidBossList()
        {
            currentPanelType = PanelType.BossList;
            topContainer.SetActive(false);
            bossListContainer.SetActive(true);
            rewardContainer.SetActive(false);
            topTab.SelectTab(1);
        }

        /// <summary>
        /// Rebuilds the boss list from a top response: the old items are destroyed, the caller's
        /// own boss comes first when present and is marked with myself = true, and then each listed
        /// boss follows in server order. The new holders are returned so the controller can bind
        /// their buttons.
        /// </summary>
        public List<ListItemBossHolder> OpenRaidBossList(RaidsTop.Response bossInfo)
        {
            OpenRaidBossList();
            RAID_BOSS_INFO owner = bossInfo.owner_boss;
            List<RAID_BOSS_INFO> bosses = bossInfo.boss_list;
            // The empty label shows only when there is neither an owner boss nor any listed boss.
            emptyBossLabel.SetActive(bossInfo.owner_boss == null && bossInfo.boss_list.Count == 0);

            NGUIBridge.DestroyGridChildren(compBossGrid);
            List<ListItemBossHolder> bossHolders = new List<ListItemBossHolder>();
            if (owner != null)
            {
                bossHolders.Add(MakeBossItem(owner, true, compBossGrid));
            }
            for (int i = 0; i < bosses.Count; ++i)
            {
                RAID_BOSS_INFO boss = bosses[i];
                bossHolders.Add(MakeBossItem(boss, false, compBossGrid));
            }
            compBossScroll.ResetPositionPlus(compBossGrid, "ScrollContainer", null);
            return bossHolders;
        }

        public void OpenRewardList()
        {
            currentPanelType = PanelType.RewardList;
            topContainer.SetActive(false);
            bossListContainer.SetActive(false);
            rewardContainer.SetActive(true);
            topTab.SelectTab(2);
        }

        /// <summary>
        /// Updates the reward page in place instead of rebuilding it. Items whose id is still on
        /// the page are kept and their sprite refreshed, items that are gone are destroyed, and
        /// missing ones are created and, when animating, faded in. It returns every kept or created
        /// holder for button binding.
        /// </summary>
        public List<ListItemRewardHolder> OpenRewardList(List<RaidRewardsList.Reward> rewards, int currentPage, int maxPage, bool animateSmoothly)
        {
            OpenRewardList();
            // animateSmoothly decides whether the grid slides items to their new places. Callers
            // pass false on page changes so items jump, and the reposition callback below turns it
            // back on.
            if (compRewardGrid.animateSmoothly != animateSmoothly)
            {
                compRewardGrid.animateSmoothly = animateSmoothly;
            }

            // The page counter gets current and max as two format arguments; for example 2 and 5
            // render page 2 of 5.
            NGUIBridge.ChangeLabel(rewardContainer, "CurrentLabel", LocalizeManager.Get("Raid_008_003", new System.Collections.ArrayList { currentPage, maxPage }));
            // The empty placeholder shows only for an empty list when there is just one page; an
            // empty page inside a longer list shows no placeholder.
            emptyRewardLabel.SetActive(rewards.Count == 0 && maxPage == 1);
            // Previous is enabled from page 2 up and Next below the last page. With currentPage 1
            // and maxPage 1 both are off; "get all" is enabled whenever the page holds rewards.
            NGUIBridge.ChangeButtonDisabled(rewardContainer, "PreviousButton", currentPage > 1);
            NGUIBridge.ChangeButtonDisabled(rewardContainer, "NextButton", currentPage < maxPage);
            NGUIBridge.ChangeButtonDisabled(rewardContainer, "AllGetButton", rewards.Count > 0);

            List<ListItemRewardHolder> rewardHolders = new List<ListItemRewardHolder>();
            List<GameObject> removeObjects = new List<GameObject>();

            // Sorts each current grid child into keep or remove by checking whether its reward id
            // appears in the new list.
            List<ListItemRewardHolder> remainRewardHolders = new List<ListItemRewardHolder>(compRewardGrid.transform.childCount);
            for (int i = 0; i < compRewardGrid.transform.childCount; ++i)
            {
                ListItemRewardHolder comp = compRewardGrid.transform.GetChild(i).GetComponent<ListItemRewardHolder>();
                if (!rewards.Exists((r) => r.id == comp.data.id))
                {
                    removeObjects.Add(comp.gameObject);
                    continue;
                }
                rewardHolders.Add(comp);
                remainRewardHolders.Add(comp);
            }

            foreach (GameObject obj in removeObjects)
            {
                // Unity's Destroy only takes effect at the end of the frame. Reparenting to the
                // front panel first takes the object out of the grid's children at once, so the
                // reposition and child counts below already exclude it.
                obj.transform.SetParent(NGUIBridge.GetPanel(DepthPanel.Front).transform);
                Destroy(obj);
            }

            // Read once before the loop, so every new item in this call uses the same appear
            // setting.
            bool isAnimate = compRewardGrid.animateSmoothly;
            for (int i = 0; i < rewards.Count; ++i)
            {
                RaidRewardsList.Reward reward = rewards[i];
                // Matches by id against the kept holders only, so any id without one gets a new
                // item.
                ListItemRewardHolder rewardHolder = remainRewardHolders.Find((r) => r.data.id == reward.id);
                if (rewardHolder == null)
                {
                    rewardHolder = MakeRewardItem(reward, compRewardGrid);
                    rewardHolders.Add(rewardHolder);
                    if (isAnimate) { rewardHolder.TweenAppear(0.5f); }
                }
                else
                {
                    // A kept item's sprite is refreshed, because its treasure state or amount may
                    // differ in the new data.
                    SetRewardSprite(rewardHolder.gameObject, reward);
                }
            }

            // Asks the grid to reposition, which applies the descending-id sort. Once it is done,
            // smooth animation is switched back on and the scroll view is reset to the start.
            compRewardGrid.repositionNow = true;
            compRewardGrid.onReposition = () =>
            {
                compRewardGrid.animateSmoothly = true;
                compRewardScroll.ResetPosition();
                compRewardScroll.ResetScrollBar(0);
            };

            return rewardHolders;
        }

        /// <summary>
        /// Fades out the grid item whose reward id matches, then waits the same 0.5 seconds. The
        /// wait runs even when no item matched, so callers always pause for the same time.
        /// </summary>
        public IEnumerator ReceiveRewardEvent(GameServer.Protocol.RaidRewardsList.Reward reward)
        {
            float sec = 0.5f;
            for (int i = 0; i < compRewardGrid.transform.childCount; ++i)
            {
                ListItemRewardHolder comp = compRewardGrid.transform.GetChild(i).GetComponent<ListItemRewardHolder>();
                if (comp.data.id == reward.id)
                {
                    comp.TweenDisappear(sec);
                    break;
                }
            }
            yield return new WaitForSeconds(sec);
        }

        /// <summary>
        /// Instantiates one boss item under the grid and fills it from master data. When the boss
        /// master id is not found, only the member icons and the holder are set up, and the item
        /// gets no countdown.
        /// </summary>
        private ListItemBossHolder MakeBossItem(RAID_BOSS_INFO boss, bool myself, UIGrid grid)
        {
            GameObject bossObject = NGUITools.AddChild(grid.gameObject, bossPrefab);

            RaidMaster master;
            if (Worker.WorkerMasterData.instance.raidMaster.TryGetValue(boss.mst_raid_boss_id, out master))
            {
                NGUIBridge.ChangeSprite(bossObject, "RaidBossElementSprite", BrisanixAttributeDesc.attributeSpriteNames[master.attr]);

                RaidBossSkinMaster skin;
                if (Worker.WorkerMasterData.instance.raidSkinMaster.TryGetValue(master.skin_id, out skin))
                {
                    BattleMenuUtility.SetRaidBossSmallIcon(bossObject, "RaidBossSprite", skin);
                }

                NGUIBridge.ChangeLabel(bossObject, "LvValueLabel", LocalizeManager.Get("Raid_005_002", master.lv));
                // The requester name stays blank when the boss belongs to the current user, and
                // shows the owner's name otherwise.
                NGUIBridge.ChangeLabel(bossObject, "RequestNameLabel", UserSetting.userID == boss.owner_user_id ? string.Empty : LocalizeManager.Get("Raid_005_003", boss.owner_user_name));
                NGUIBridge.ChangeLabel(bossObject, "HPLabel", LocalizeManager.Get("Raid_005_005", new System.Collections.ArrayList { boss.hp, boss.max_hp }));
                NGUIBridge.ChangeLabel(bossObject, "OrbLabel", LocalizeManager.Get("Raid_005_008", master.energy));
                NGUIBridge.ChangeActive(bossObject, "MyRaidButtonNormalSprite", myself);

                UIProgressBar progressBar = Utility.FindComponentAll<UIProgressBar>(bossObject);
                if (progressBar != null)
                {
                    // Fills the bar with the HP ratio, using float division so a boss at 2500 of
                    // 10000 HP gives 0.25.
                    progressBar.value = (float)boss.hp / (float)boss.max_hp;
                }

                TimeLabelUpdateBehavior timeLabelUpdater = bossObject.AddComponent<TimeLabelUpdateBehavior>();
                // The countdown starts from the gap between the boss's end time and the clock's
                // current time, in the same units that TimeLabelUpdateBehavior decrements once per
                // second.
                timeLabelUpdater.remainTime = boss.end_at - Clock.instance.GetTime();
            }

            GameObject compMemberObject = Utility.FindChild(bossObject, "MemberObject");
            if (compMemberObject != null)
            {
                // Four fixed member slots. Slot i is shown when i ≤ room_member_num, so 2 members
                // show Member1 and Member2 and hide Member3 and Member4.
                for (int i = 1; i <= 4; ++i)
                {
                    NGUIBridge.ChangeActive(compMemberObject, "Member" + i + "Button", i <= boss.room_member_num);
                }
            }

            ListItemBossHolder holder = bossObject.AddComponent<ListItemBossHolder>();
            holder.Setup(boss);
            return holder;
        }

        /// <summary>
        /// Instantiates one reward item and fills it in. The sprite, boss icon, name and level come
        /// only from a found boss master; the type, requester and timestamp labels are always set.
        /// </summary>
        private ListItemRewardHolder MakeRewardItem(RaidRewardsList.Reward reward, UIGrid grid)
        {
            GameObject rewardObject = NGUITools.AddChild(grid.gameObject, rewardPrefab);

            RaidMaster master;
            if (Worker.WorkerMasterData.instance.raidMaster.TryGetValue(reward.mst_raid_boss_id, out master))
            {
                SetRewardSprite(rewardObject, reward);

                RaidBossSkinMaster skin;
                if (Worker.WorkerMasterData.instance.raidSkinMaster.TryGetValue(master.skin_id, out skin))
                {
                    BattleMenuUtility.SetRaidBossLargeIcon(rewardObject, "RaidBossSprite", skin);
                    NGUIBridge.ChangeLabel(rewardObject, "RaidBossNameLabel", LocalizeManager.Get("Raid_009_005", skin.name));
                }
                NGUIBridge.ChangeLabel(rewardObject, "LvValueLabel", LocalizeManager.Get("Raid_009_001", master.lv));
            }

            // Only DEFEAT_REWARD gets the first text; every other reward type shares the second.
            NGUIBridge.ChangeLabel(rewardObject, "RewardTypeLabel", LocalizeManager.Get(reward.reward_type == RaidBossRewardType.DEFEAT_REWARD ? "Raid_009_007" : "Raid_009_008"));
            NGUIBridge.ChangeLabel(rewardObject, "RequestLabel", reward.is_owner ? string.Empty : LocalizeManager.Get("Raid_009_002", reward.owner_user_name));
            NGUIBridge.ChangeLabel(rewardObject, "TimeStampLabel", Clock.instance.ConvertDateFormatText(reward.created_at));

            ListItemRewardHolder holder = rewardObject.AddComponent<ListItemRewardHolder>();
            holder.Setup(reward);
            return holder;
        }

        /// <summary>
        /// A treasured reward shows only the chest sprite and returns early. Otherwise the item
        /// sprite is shown with an optional amount label.
        /// </summary>
        public void SetRewardSprite(GameObject listItem, RaidRewardsList.Reward reward)
        {
            GameObject treasureChestSprite = Utility.FindChild(listItem, "TreasureChestImageSprite");
            GameObject itemContainer = Utility.FindChild(listItem, "GoldImageSprite");
            treasureChestSprite.SetActive(reward.is_treasured);
            itemContainer.SetActive(!reward.is_treasured);
            if (reward.is_treasured) { return; }

            BattleMenuUtility.SetPresentSprite(itemContainer, "ItemImageSprite", reward.bonus_type, reward.extra_id);
            // The amount is hidden only for a single MATERIAL or EQUIPMENT item. One material
            // hides it, three materials show it, and one of any other type shows it.
            bool isVisibleAmount = reward.amount > 1 || !(reward.bonus_type == CommonDefine.PresentType.MATERIAL || reward.bonus_type == CommonDefine.PresentType.EQUIPMENT);
            NGUIBridge.ChangeLabel(itemContainer, "RequestLabel", isVisibleAmount ? LocalizeManager.Get("Raid_009_004", reward.amount) : string.Empty);
        }

        /// <summary>
        /// Spawns the chest-opening effect on the front panel, plays every tween in it, plays a
        /// sound after 0.5 seconds and destroys the effect once the longest tween, duration plus
        /// delay, should have finished.
        /// </summary>
        public IEnumerator WaitPlayRewardEffect()
        {
            if (rewardEffectPrefab == null) { yield break; }

            GameObject effect = NGUITools.AddChild(NGUIBridge.FrontPanel, rewardEffectPrefab);
            float duration = 0;
            // Passing true includes tweens on inactive children, so their time counts toward the
            // effect's total duration.
            foreach (UITweener tween in effect.GetComponentsInChildren<UITweener>(true))
            {
                tween.ResetToBeginning();
                tween.PlayForward();
                duration = Mathf.Max(duration, tween.duration + tween.delay);
            }

            yield return new WaitForSeconds(0.5f);
            BrisanixSoundManager.se.Play(Brisanix.SE.ID_245);

            // Waits the rest of the longest tween. With a 1.2-second total, the effect is
            // destroyed 0.7 seconds after the sound.
            yield return new WaitForSeconds(duration - 0.5f);
            Destroy(effect);
        }
    }

    /// <summary>
    /// Set again on every Open and OnBackPage from the shared battle menu, and used to join raid
    /// bosses.
    /// </summary>
    private BattleMenuManager battleMenuManager;
    private PageView view = new PageView();

    /// <summary>
    /// Member lists keyed by raid boss id. Nothing in this class removes entries, so each boss's
    /// members are fetched at most once for the controller's lifetime.
    /// </summary>
    private Dictionary<string, RaidsMembers.Response> raidBossMembersCache = new Dictionary<string, RaidsMembers.Response>();
    /// <summary>
    /// Current top-page number, 1 to 3, advanced and wrapped by the arrow buttons.
    /// </summary>
    private int currentRaidTopPageNo = 1;
    /// <summary>
    /// The raid event last used to build the top pictures. WaitOpenTop compares it with the current
    /// event to skip a rebuild when the event has not changed.
    /// </summary>
    private RaidEventMaster currentTopRaidEvent;

    /// <summary>
    /// Last raid top response. Null means it must be fetched again; besides the boss list it
    /// supplies fallback badge counts and the results dialog status.
    /// </summary>
    public RaidsTop.Response bossListCache { get; private set; }
    private List<PageView.ListItemBossHolder> bossListItemHolders;
    /// <summary>
    /// Clearing the holders together with the cache makes the next WaitOpenBossList rebuild the
    /// list from the new data.
    /// </summary>
    public void SetBossListCache(RaidsTop.Response cache)
    {
        bossListCache = cache;
        bossListItemHolders = null;
    }
    private void ResetBossListCache()
    {
        SetBossListCache(null);
    }

    /// <summary>
    /// Last fetched reward page and the raid event that was current when it arrived.
    /// IsInTimeRaidReward compares that event with the current one.
    /// </summary>
    private RaidRewardsList.Response rewardsCache;
    private List<PageView.ListItemRewardHolder> rewardListItemHolders;
    private RaidEventMaster currentRewardsRaidEvent;
    /// <summary>
    /// As with the boss list, clearing the holders forces the next WaitOpenReward to rebuild the
    /// view from the new cache.
    /// </summary>
    private void SetRewardListCache(RaidRewardsList.Response cache, RaidEventMaster currentEvent)
    {
        rewardsCache = cache;
        rewardListItemHolders = null;
        currentRewardsRaidEvent = currentEvent;
    }
    private void ResetRewardListCache()
    {
        SetRewardListCache(null, null);
    }

    /// <summary>
    /// Runs for the whole life of the page, once per second. The limit is looked up only while the
    /// stored value is 0; once the clock passes it, the value drops back to 0 so the next tick
    /// looks it up again and picks up a new raid's limit.
    /// </summary>
    private IEnumerator RefreshRemainTimeLabel()
    {
        long raidTimeLimit = 0;
        while (true)
        {
            if (raidTimeLimit == 0) { raidTimeLimit = BattleMenuUtility.CalcRaidTimeLimit(); }
            if (raidTimeLimit != 0)
            {
                view.UpdateRaidRemainTime(raidTimeLimit);
                if (raidTimeLimit - Clock.instance.GetTime() <= 0)
                {
                    raidTimeLimit = 0;
                }
            }
            yield return new WaitForSeconds(1);
        }
    }

    /// <summary>
    /// Wraps the raids-top request in a coroutine. The flag set in the callback ends the wait, and
    /// the caller's callback runs before the coroutine finishes, so code after a yield on it
    /// already sees what the callback stored. The other request helpers below follow the same
    /// pattern.
    /// </summary>
    private static IEnumerator RequestRaidsTop(AsyncCallback<RaidsTop.Response> callback)
    {
        bool finish = false;
        RaidsTop.Request request = new RaidsTop.Request();
        BrisanixServiceManager.service.gsConnection.RaidsTop(request, (response, err) =>
        {
            finish = true;
            if (callback != null) { callback(response, err); }
        });

        // Polls once per frame. If the connection never calls back, this coroutine and any caller
        // yielding on it wait forever.
        while (!finish) { yield return null; }
    }

    private static IEnumerator RequestRaidsCreateBoss(AsyncCallback<RaidsCreateBoss.Response> callback)
    {
        bool finish = false;
        RaidsCreateBoss.Request request = new RaidsCreateBoss.Request();
        BrisanixServiceManager.service.gsConnection.RaidsCreateBoss(request, (response, err) =>
        {
            finish = true;
            if (callback != null) { callback(response, err); }
        });

        while (!finish) { yield return null; }
    }

    private static IEnumerator RequestRaidsMembers(string raid_boss_id, AsyncCallback<RaidsMembers.Response> callback)
    {
        bool finish = false;
        RaidsMembers.Request request = new RaidsMembers.Request();
        request.raid_boss_id = raid_boss_id;
        BrisanixServiceManager.service.gsConnection.RaidsMembers(request, (response, err) =>
        {
            finish = true;
            if (callback != null) { callback(response, err); }
        });

        while (!finish) { yield return null; }
    }

    private static IEnumerator RequestRewardsList(int page, AsyncCallback<RaidRewardsList.Response> callback)
    {
        bool finish = false;
        RaidRewardsList.Request request = new RaidRewardsList.Request();
        request.page = page;
        BrisanixServiceManager.service.gsConnection.RaidRewardsList(request, (response, err) =>
        {
            finish = true;
            if (callback != null) { callback(response, err); }
        });

        while (!finish) { yield return null; }
    }

    private static IEnumerator RequestRewardsOpen(string id, AsyncCallback<RaidRewardsOpen.Response> callback)
    {
        bool finish = false;
        RaidRewardsOpen.Request request = new RaidRewardsOpen.Request();
        request.id = id;
        BrisanixServiceManager.service.gsConnection.RaidRewardsOpen(request, (response, err) =>
        {
            finish = true;
            if (callback != null) { callback(response, err); }
        });

        while (!finish) { yield return null; }
    }

    private static IEnumerator RequestRewardsGet(string id, AsyncCallback<RaidRewardsGet.Response> callback)
    {
        bool finish = false;
        RaidRewardsGet.Request request = new RaidRewardsGet.Request();
        request.id = id;
        BrisanixServiceManager.service.gsConnection.RaidRewardsGet(request, (response, err) =>
        {
            finish = true;
            if (callback != null) { callback(response, err); }
        });

        while (!finish) { yield return null; }
    }

    private static IEnumerator RequestRewardsGets(List<RaidRewardsList.Reward> rewards, AsyncCallback<RaidRewardsGets.Response> callback)
    {
        bool finish = false;
        RaidRewardsGets.Request request = new RaidRewardsGets.Request();
        // Sends the ids of every reward in the given list, in list order, as one batch request.
        request.ids = rewards.ConvertAll((RaidRewardsList.Reward reward) => reward.id).ToArray();
        BrisanixServiceManager.service.gsConnection.RaidRewardsGets(request, (response, err) =>
        {
            finish = true;
            if (callback != null) { callback(response, err); }
        });

        while (!finish) { yield return null; }
    }

    private static IEnumerator RequestItemConsume(CommonDefine.ItemID itemId, AsyncCallback<GameServer.Protocol.UserItemsConsume.Response> callback)
    {
        bool finish = false;
        GameServer.Protocol.UserItemsConsume.Request request = new GameServer.Protocol.UserItemsConsume.Request();
        request.item_id = itemId;
        // Always consumes exactly one item per request.
        request.amount = 1;
        BrisanixServiceManager.service.gsConnection.UserItemsConsume(request, (response, err) =>
        {
            finish = true;
            if (callback != null) { callback(response, err); }
        });

        while (!finish) { yield return null; }
    }

    /// <summary>
    /// Shows the top panel, rebuilds the announce pictures only when the current raid event differs
    /// from the one last used or is null, and records Top as the last menu state. It then makes
    /// sure the top response is cached so the badges have counts.
    /// </summary>
    private IEnumerator WaitOpenTop()
    {
        RaidEventMaster currentEvent = Worker.WorkerMasterData.instance.GetCurrentRaidEvent();
        // A null current event always goes through the rebuild path, so the no-raid layout is
        // reapplied each time.
        if (currentEvent == null || currentTopRaidEvent != currentEvent)
        {
            currentTopRaidEvent = currentEvent;
            view.OpenRaidTop(currentEvent);
        }
        else
        {
            view.OpenRaidTop();
        }
        GameInfoBrisanix.instance.lastRaidMenuState = 0;

        BrisanixGameSystemManager.instance.StartLoadSpinner();
        // A failed request leaves the cache null, and the badges then fall back to other counts or
        // zero.
        if (bossListCache == null)
        {
            yield return StartCoroutine(RequestRaidsTop((RaidsTop.Response response, AsyncRequestError err) => {
                if (err == AsyncRequestError.None)
                {
                    SetBossListCache(response);
                }
            }));
        }
        BrisanixGameSystemManager.instance.StopLoadSpinner();
        UpdateBadges();
    }

    /// <summary>
    /// Updates the energy bottle counts, fetches the boss list if nothing is cached, then builds or
    /// just shows the list and binds item buttons. The reload animation and spinner run only around
    /// the fetch.
    /// </summary>
    private IEnumerator WaitOpenBossList()
    {
		BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
		view.SetEnergyBottleCount(playerData.GetItemAmount(CommonDefine.ItemID.EnergyDrink));
        view.SetLargeEnergyBottleCount(playerData.GetItemAmount(CommonDefine.ItemID.EnergyDrinkLarge));

		BrisanixGameSystemManager.instance.StartLoadSpinner();
        view.SetEnableBossReloadButtonAnimation(true);
        if (bossListCache == null)
        {
            yield return StartCoroutine(RequestRaidsTop((RaidsTop.Response response, AsyncRequestError err) => {
                if (err == AsyncRequestError.None)
                {
                    SetBossListCache(response);
                }
            }));
        }
        view.SetEnableBossReloadButtonAnimation(false);
        BrisanixGameSystemManager.instance.StopLoadSpinner();

        // The list is rebuilt only when a cache exists but has no holders yet, which is the state
        // right after SetBossListCache. Otherwise the panel is shown as it was last built.
        if (bossListCache != null && bossListItemHolders == null)
        {
            bossListItemHolders = view.OpenRaidBossList(bossListCache);
        }
        else
        {
            view.OpenRaidBossList();
        }
        GameInfoBrisanix.instance.lastRaidMenuState = 1;

        // Buttons are rebound on every open. EventDelegate.Set replaces the existing handlers, so
        // rebinding does not stack handlers.
        if (bossListItemHolders != null)
        {
            for (int i = 0; i < bossListItemHolders.Count; ++i)
            {
                SetRaidListItemButtonEvent(bossListItemHolders[i]);
            }
        }
        UpdateBadges();
    }

    /// <summary>
    /// Each handler captures the boss record at bind time, so a click acts on the data from when
    /// the list was built, even after the cache is replaced.
    /// </summary>
    private void SetRaidListItemButtonEvent(PageView.ListItemBossHolder listItemHolder)
    {
        RAID_BOSS_INFO boss = listItemHolder.data;
        UIButton infoButton = Utility.FindComponentAll<UIButton>(listItemHolder.gameObject, "InfoButton");
        if (infoButton != null)
        {
            EventDelegate.Set(infoButton.onClick, () =>
            {
                StartCoroutine(WaitOpenMembers(boss));
            });
        }

        UIButton joinButton = Utility.FindComponentAll<UIButton>(listItemHolder.gameObject, "JoinRoomButton");
        if (joinButton != null)
        {
            EventDelegate.Set(joinButton.onClick, () =>
            {
                StartCoroutine(JoinRaidAndGoRoom(boss));
            });
        }
    }

    /// <summary>
    /// Opens the member list view for a boss. A boss past its end time, or a call while no raid
    /// event is running, shows the timeup dialog instead.
    /// </summary>
    private IEnumerator WaitOpenMembers(RAID_BOSS_INFO boss)
    {
        if (!IsInTimeRaidBoss(boss))
        {
            OpenRaidBossTimeupDialog();
            yield break;
        }

        if (!raidBossMembersCache.ContainsKey(boss.raid_boss_id))
        {
            BrisanixGameSystemManager.instance.StartLoadSpinner();
            yield return StartCoroutine(RequestRaidsMembers(boss.raid_boss_id, (RaidsMembers.Response response, AsyncRequestError err) =>
            {
                if (err == AsyncRequestError.None && response != null)
                {
                    raidBossMembersCache[boss.raid_boss_id] = response;
                }
            }));
            BrisanixGameSystemManager.instance.StopLoadSpinner();
        }

        // When the fetch failed, nothing was cached and the view is not opened.
        if (!raidBossMembersCache.ContainsKey(boss.raid_boss_id)) { yield break; }

        BattleRaidListViewController.instance.OpenList(raidBossMembersCache[boss.raid_boss_id]);
    }

    /// <summary>
    /// Fetches the boss list if needed, then the reward page, and shows the reward panel. openPage
    /// 0 means keep the cached page, or page 1 when nothing is cached. With a cache and openPage 0,
    /// the cached page is refetched unless its number is 0, so callers passing no page refresh the
    /// current page.
    /// </summary>
    private IEnumerator WaitOpenReward(int openPage = 0, bool animation = true)
    {
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        view.SetEnableRewardReloadButtonAnimation(true);

        if (bossListCache == null)
        {
            yield return StartCoroutine(RequestRaidsTop((RaidsTop.Response response, AsyncRequestError err) => {
                if (err == AsyncRequestError.None)
                {
                    SetBossListCache(response);
                }
            }));
        }

        if (rewardsCache == null || rewardsCache.page != openPage)
        {
            bool retry = true;
            // openPage 0 with a cache on page 3 requests page 3, openPage 0 with no cache requests
            // page 1, and any non-zero openPage is requested as given.
            int requestPage = openPage == 0 ? (rewardsCache != null ? rewardsCache.page : 1) : openPage;
            while (retry)
            {
                yield return StartCoroutine(RequestRewardsList(requestPage, (RaidRewardsList.Response response, AsyncRequestError err) => {
                    if (err != AsyncRequestError.None || response == null)
                    {
                        retry = false;
                        return;
                    }
                    // A page past the end steps back one page and retries without animation.
                    // Asking for page 4 when max_page is now 2 fetches 3 and then 2, and page 2 is
                    // cached. Page 1 is always accepted.
                    if (response.max_page < requestPage && requestPage > 1)
                    {
                        requestPage--;
                        animation = false;
                        retry = true;
                    }
                    else
                    {
                        // Stores the current raid event with the page so reward claims can later
                        // detect that the event has changed.
                        SetRewardListCache(response, Worker.WorkerMasterData.instance.GetCurrentRaidEvent());
                        retry = false;
                    }
                }));
            }
        }
        BrisanixGameSystemManager.instance.StopLoadSpinner();
        view.SetEnableRewardReloadButtonAnimation(false);

        // Rebuilds only right after a new cache was stored. A failed fetch leaves the old holders,
        // or none, and the panel is shown as it was.
        if (rewardsCache != null && rewardListItemHolders == null)
        {
            rewardListItemHolders = view.OpenRewardList(rewardsCache.list, rewardsCache.page, rewardsCache.max_page, animation);
        }
        else
        {
            view.OpenRewardList();
        }
        GameInfoBrisanix.instance.lastRaidMenuState = 2;
        UpdateBadges();

        // Rebinds every reward item's claim button.
        if (rewardListItemHolders != null)
        {
            for (int i = 0; i < rewardListItemHolders.Count; ++i)
            {
                SetRewardListItemButtonEvent(rewardListItemHolders[i]);
            }
        }
    }

    private void SetRewardListItemButtonEvent(PageView.ListItemRewardHolder listItemHolder)
    {
        RaidRewardsList.Reward reward = listItemHolder.data;
        // The claim button is looked up by name with no null check, so every reward prefab must
        // contain a "RaidRankingButtonSprite" button.
        EventDelegate.Set(Utility.FindComponentAll<UIButton>(listItemHolder.gameObject, "RaidRankingButtonSprite").onClick, () =>
        {
            StartCoroutine(WaitGetReward(reward));
        });
    }

    /// <summary>
    /// Claims one reward. A treasured reward is opened first with its effect and a reveal dialog;
    /// then capacity is checked and, if needed, confirmed; an accepted claim fades the item,
    /// requests the grant and adds it locally. The reward list is refreshed at the end whether or
    /// not the claim went ahead.
    /// </summary>
    private IEnumerator WaitGetReward(RaidRewardsList.Reward reward)
    {
        if (!IsInTimeRaidReward(reward))
        {
            OpenRewardTimeupDialog();
            yield break;
        }

        if (reward.is_treasured)
        {
            // Input and GUI interaction stay disabled from the open request until both it and the
            // effect finish, and the returned handles re-enable exactly these two locks.
            int handle = BrisanixGameSystemManager.instance.DisableInput();
            int ghandle = BrisanixGameSystemManager.instance.DisableGUIInteraction();
            bool finish = false;

            // The open request runs at the same time as the effect. The wait below then covers
            // whichever takes longer, and the response content is not checked.
            StartCoroutine(RequestRewardsOpen(reward.id, (RaidRewardsOpen.Response response, AsyncRequestError err) => {
                finish = true;
            }));
            yield return StartCoroutine(view.WaitPlayRewardEffect());
            while (!finish) { yield return null; }

            BrisanixGameSystemManager.instance.EnableInput(handle);
            BrisanixGameSystemManager.instance.EnableGUIInteraction(ghandle);

            var dialog = new SpinGetItemDialog(reward.bonus_type, reward.extra_id, (int)reward.amount, SpinGetItemDialog.OverType.Capable, SpinGetItemDialog.EventType.Fantastic);
            yield return SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, buttonName => { })
            );

            // Changes the cached record locally, so the claim steps below and later sprite
            // refreshes treat it as an opened reward.
            reward.is_treasured = false;
        }

        // When the player cannot hold the present, the over dialog decides. For MATERIAL and
        // EQUIPMENT it only informs and returns false, so the claim is dropped.
        bool isOver = !IsCapablePresent(reward);
        bool isAccept = true;
        if (isOver)
        {
            yield return StartCoroutine(WaitOpenPresentOverDialog(reward.bonus_type, (accept) => { isAccept = accept; }));
        }

        if (isAccept)
        {
            BrisanixGameSystemManager.instance.StartLoadSpinner();

            // The fade-out finishes before the get request is sent, so the item disappears even if
            // the server later refuses.
            yield return StartCoroutine(view.ReceiveRewardEvent(reward));

            yield return StartCoroutine(RequestRewardsGet(reward.id, (response, err) => {
                if (err == AsyncRequestError.None && response != null && response.get)
                {
                    AddPresent(reward, response.equipment);
                }
            }));

            BrisanixGameSystemManager.instance.StopLoadSpinner();
        }

        // Called with no page, so the current page is refetched and the claimed item drops out
        // through the reward list diff.
        yield return StartCoroutine(WaitOpenReward());
    }

    /// <summary>
    /// Claims every reward on the cached page in one batch. Rewards the server refused are sorted
    /// into two error kinds by whether they are treasured, and each kind shows its dialog once, in
    /// order. The page is refreshed afterwards.
    /// </summary>
    private IEnumerator WaitGetAllRewardsInPage()
    {
        if (rewardsCache == null || rewardsCache.list.Count == 0)
        {
            yield break;
        }

        // Only the first reward is time-checked, because the check compares the page's stored raid
        // event with the current one and that event is the same for every reward on the page.
        if (!IsInTimeRaidReward(rewardsCache.list[0]))
        {
            OpenRewardTimeupDialog();
            yield break;
        }

        bool isGetError;
        bool isMaxError;

        BrisanixConfirmDialog errorGetDialog;
        BrisanixConfirmDialog errorMaxDialog;

        isGetError = false;
        isMaxError = false;
        BrisanixGameSystemManager.instance.StartLoadSpinner();
        // A transport error or null response marks a get error with no grants. Otherwise each
        // granted result is added locally by matching its id back to the cached reward.
        yield return StartCoroutine(RequestRewardsGets(rewardsCache.list, (response, err) => {
            if (err != AsyncRequestError.None || response == null)
            {
                isGetError = true;
                return;
            }
            foreach (RaidRewardsGet.Response rewardResult in response.rewards)
            {
                // A refused non-treasured reward counts as a get error; a refused treasured one
                // counts as the max error.
                if (!rewardResult.get)
                {
                    if (!rewardsCache.list.Find((reward) => reward.id == rewardResult.id).is_treasured)
                    {
                        isGetError = true;
                    }
                    else
                    {
                        isMaxError = true;
                    }
                    continue;
                }
                RaidRewardsList.Reward reward = rewardsCache.list.Find((r) => r.id == rewardResult.id);
                if (reward != null)
                {
                    AddPresent(reward, rewardResult.equipment);
                }
            }
        }));
        BrisanixGameSystemManager.instance.StopLoadSpinner();

        // The two error dialogs are awaited one after the other, so when both kinds occur the
        // player sees the get error first.
        if (isGetError)
        {
            errorGetDialog = new BrisanixConfirmDialog(LocalizeManager.Get("Raid_Error_006_001"), LocalizeManager.Get("Raid_Error_006_002"));
            yield return SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                SingletonMonoBehaviour<DialogManager>.instance.Exec(errorGetDialog, false, buttonName => { })
            );

        }

        if (isMaxError)
        {
            errorMaxDialog = new BrisanixConfirmDialog(LocalizeManager.Get("Raid_Error_011_001"), LocalizeManager.Get("Raid_Error_011_002"));
            yield return SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                SingletonMonoBehaviour<DialogManager>.instance.Exec(errorMaxDialog, false, buttonName => { })
            );
        }

        yield return StartCoroutine(WaitOpenReward());
    }

    /// <summary>
    /// Joins a boss's room. The time and energy checks run first; the join goes through the battle
    /// menu manager, and a failure shows a dialog chosen by the boss status it returns.
    /// </summary>
    private IEnumerator JoinRaidAndGoRoom(RAID_BOSS_INFO boss)
    {
        if (!IsInTimeRaidBoss(boss))
        {
            OpenRaidBossTimeupDialog();
            yield break;
        }

        BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        RaidMaster raidMaster = null;
        // Energy is checked only when the boss master is found; without it the join is attempted
        // anyway. Holding 3 energy against a cost of 5 shows the not-enough dialog.
        if (Worker.WorkerMasterData.instance.raidMaster.TryGetValue(boss.mst_raid_boss_id, out raidMaster) &&
            playerData.energy_num < raidMaster.energy)
        {
            OpenNotEnoughEnergyDialog();
            yield break;
        }

        bool isSuccess = false;
        // Starts as ALIVE, so a failure without a status update lands in the generic error branch.
        RaidBossStatus raidBossStatus = RaidBossStatus.ALIVE;
        yield return StartCoroutine(battleMenuManager.JoinRaidBoss(boss.raid_boss_id, (bool _isSuccess, RaidBossStatus _raidBossStatus) => {
            isSuccess = _isSuccess;
            raidBossStatus = _raidBossStatus;
        }
        ));
        if (isSuccess)
        {
            GameInfoBrisanix.instance.isRaid = true;
            // Registers this page as the one the room returns to, once, before the room opens.
            BattleMenuRoomController.instance.oneTimeBeforePageController = this;
            BattleMenuRoomController.instance.Open(boss);
        }
        else if (raidBossStatus == RaidBossStatus.DEAD)
        {
                var dialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Raid_Error_001_001"), LocalizeManager.Get("Raid_Error_001_002"));
                SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                    SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, buttonName => {
                    })
                );
        }
        else if (raidBossStatus == RaidBossStatus.TIMEUP)
        {
                var dialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Raid_Error_002_001"), LocalizeManager.Get("Raid_Error_002_002"));
                SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                    SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, buttonName => {
                    })
                );
        }
        else
        {
                var dialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Raid_Error_009_001"), LocalizeManager.Get("Raid_Error_009_002"));
                SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                    SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, buttonName => {
                    })
                );
        }
    }
    
    /// <summary>
    /// Uses one small or large energy drink after three checks: the item master exists, at least
    /// one is owned, and energy is below the base count. The player must then confirm in the
    /// dialog; on OK one item is consumed on the server and locally, and its bottle label is
    /// updated.
    /// </summary>
    private IEnumerator WaitUseEnergyDrink(bool isLarge)
    {
        BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();

        CommonDefine.ItemID itemId = isLarge ? CommonDefine.ItemID.EnergyDrinkLarge : CommonDefine.ItemID.EnergyDrink;
        ItemMaster masterData = null;
        if (!Worker.WorkerMasterData.instance.itemMaster.TryGetValue(itemId, out masterData)) { yield break; }

        if (playerData.GetItemAmount(itemId) == 0)
        {
            var dialog = new TALDAREN.DialogManager.MessageDialog(
                "Common/BrisanixMessageDialogContainer", LocalizeManager.Get("Raid_Error_007_001"));
            StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, 1f));
            yield break;
        }

        // Energy at or above the base count shows a short message, so a drink cannot take energy
        // past that count.
        if (playerData.energy_num >= Worker.WorkerMasterData.instance.constants.energy_base_count)
        {
            var dialog = new TALDAREN.DialogManager.MessageDialog(
                "Common/BrisanixMessageDialogContainer", LocalizeManager.Get("Raid_Error_008_001"));
            StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, 1f));
            yield break;
        }

        bool use = false;
        BattleRaidEnergyDialog energyUseDialog = new BattleRaidEnergyDialog((int)playerData.energy_num, masterData, playerData.GetItemAmount(itemId));
        yield return
            SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                SingletonMonoBehaviour<DialogManager>.instance.Exec(energyUseDialog, false, buttonName =>
                {
                    // Only the "OKButton" name counts as consent; any other button closes without
                    // using the item.
                    use = buttonName == "OKButton";
                }));

        if (use)
        {
            BrisanixGameSystemManager.instance.StartLoadSpinner();
            // The local count drops and the label updates inside the callback, whatever the
            // response or error.
            yield return StartCoroutine(RequestItemConsume(itemId, (response, err) => {
                playerData.ConsumeItem(itemId);
                if (isLarge)
                {
                    view.SetLargeEnergyBottleCount(playerData.GetItemAmount(itemId));
                }
                else
                {
                    view.SetEnergyBottleCount(playerData.GetItemAmount(itemId));
                }
            }));
            BrisanixGameSystemManager.instance.StopLoadSpinner();
        }
    }

    /// <summary>
    /// Opens the energy shop and, once it closes, refreshes both bottle counts so purchases made
    /// there show up.
    /// </summary>
    private IEnumerator WaitOnEnergyShop()
    {
        SingletonMonoBehaviour<BrisanixShopManager>.instance.OnEnergyPlusButtonClicked();

        // Skips one frame before polling the shop's open flag, so the shop has a frame to open
        // before the loop reads isOpen.
        yield return null;

        while (SingletonMonoBehaviour<BrisanixShopController>.instance.isOpen) { yield return null; }

        BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        view.SetEnergyBottleCount(playerData.GetItemAmount(CommonDefine.ItemID.EnergyDrink));
        view.SetLargeEnergyBottleCount(playerData.GetItemAmount(CommonDefine.ItemID.EnergyDrinkLarge));
    }

    /// <summary>
    /// Finds the tutorial player or instantiates it under the fade panel, then plays a two-step
    /// talk with input disabled. It stops early when the panel, the prefab or the player component
    /// is missing.
    /// </summary>
    private IEnumerator StartTutorial()
    {
        TutorialPlayer compPlayer = TutorialPlayer.FindInstance();

        if (compPlayer == null)
        {
            GameObject panel = GameObject.Find("3000_FadePanel");
            GameObject tutorialPlayerPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/Tutorial/TutorialFirstContainer");
            
            if (panel == null || tutorialPlayerPrefab == null)
            {
                yield break;
            }

            GameObject tutorialPlayer = NGUITools.AddChild(panel, tutorialPlayerPrefab);
            tutorialPlayer.name = tutorialPlayerPrefab.name;
            compPlayer = tutorialPlayer.GetComponent<TutorialPlayer>();
        }

        if (compPlayer == null)
        {
            yield break;
        }

        // Both locks are held for the whole talk and released with their own handles at the end.
        int disableHandle = BrisanixGameSystemManager.instance.DisableInput();
        int disableGUIHandle = BrisanixGameSystemManager.instance.DisableGUIInteraction();

        yield return null;
        compPlayer.SetTalkerParam(1, LocalizeManager.Get("Tutorial1_Name_002"), true);
        yield return StartCoroutine(compPlayer.PlayTalk(new List<TalkWindowPlayer.Talk>()
        {
            TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, LocalizeManager.Get("大変よ！"), TutorialPlayer.Action.Appear, 0, TutorialPlayer.TALK_WAIT_SEC),
            TutorialPlayer.MakeTalk(TutorialPlayer.TalkerEmotion.TUTOR_NORMAL, string.Empty, TutorialPlayer.Action.Disappear, 0, 0f),
        }));
        yield return null;

        BrisanixGameSystemManager.instance.EnableInput(disableHandle);
        BrisanixGameSystemManager.instance.EnableGUIInteraction(disableGUIHandle);
    }

    private bool IsInTimeRaidBoss(RAID_BOSS_INFO boss)
    {
        // A boss is usable only while its end time is still ahead of the clock and some raid event
        // is current.
        return boss.end_at - Clock.instance.GetTime() > 0 && Worker.WorkerMasterData.instance.GetCurrentRaidEvent() != null;
    }

    /// <summary>
    /// Decides whether the cached reward page still belongs to the running raid. Both events null
    /// gives true; no stored event with a current one gives false; a stored event with none current
    /// gives true; otherwise the ids must match. A page cached during one event and claimed after
    /// another has begun therefore fails.
    /// </summary>
    private bool IsInTimeRaidReward(RaidRewardsList.Reward reward)
    {
        RaidEventMaster currentEvent = Worker.WorkerMasterData.instance.GetCurrentRaidEvent();

        if (currentRewardsRaidEvent == null && currentEvent == null)
        {
            return true;
        }
        else if (currentRewardsRaidEvent == null && currentEvent != null)
        {
            return false;
        }

        if (currentRewardsRaidEvent != null && currentEvent == null)
        {
            return true;
        }

        return currentRewardsRaidEvent.id == currentEvent.id;
    }

    /// <summary>
    /// After the dialog closes, the boss cache is dropped and the list reopens, so expired bosses
    /// vanish after a fresh fetch.
    /// </summary>
    private void OpenRaidBossTimeupDialog()
    {
        var dialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Raid_Error_002_001"), LocalizeManager.Get("Raid_Error_002_002"));
        StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, buttonName =>
        {
            ResetBossListCache();
            StartCoroutine(WaitOpenBossList());
        }));
    }

    /// <summary>
    /// After the dialog closes, the reward cache is dropped and the page is refetched, so the
    /// stored event is updated before any further claim.
    /// </summary>
    private void OpenRewardTimeupDialog()
    {
        var dialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Raid_Error_003_001"), LocalizeManager.Get("Raid_Error_003_002"));
        StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, buttonName =>
        {
            ResetRewardListCache();
            StartCoroutine(WaitOpenReward());
        }));
    }

    private void OpenNotEnoughEnergyDialog()
    {
        var dialog = new BrisanixConfirmDialogS(LocalizeManager.Get("Energy_Error_001_001"), LocalizeManager.Get("Energy_Error_001_002"));
        StartCoroutine(SingletonMonoBehaviour<DialogManager>.instance.Exec(dialog, false, buttonName => { }));

    }

    /// <summary>
    /// Asks the player data whether the reward's type, extra id and amount still fit. The amount is
    /// cast to int on the way.
    /// </summary>
    public static bool IsCapablePresent(RaidRewardsList.Reward reward)
    {
        BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        return playerData.IsCapablePresent(reward.bonus_type, reward.extra_id, (int)reward.amount);
    }

    /// <summary>
    /// Adds the reward to the local player data, passing the server's equipment info when the grant
    /// has one. Resource rewards also play a sound.
    /// </summary>
    public static void AddPresent(RaidRewardsList.Reward reward, TALDAREN.Network.CommonResponse.SubDescription.USER_EQUIPMENT_INFO equipment = null)
    {
        BrisanixLogicPlayerData playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        playerData.AddPresent(reward.bonus_type, reward.extra_id, (int)reward.amount, equipment);

        if (reward.bonus_type == CommonDefine.PresentType.RESOURCE)
        {
            BrisanixSoundManager.se.Play(Brisanix.SE.ID_248);
        }
    }

    /// <summary>
    /// Shows the over-capacity dialog for a present type and reports the choice. MATERIAL and
    /// EQUIPMENT get a notice and always report false; every other type gets a yes/no dialog that
    /// reports true only for "OKButton".
    /// </summary>
    public static IEnumerator WaitOpenPresentOverDialog(CommonDefine.PresentType presentType, System.Action<bool> acceptCallback)
    {
        bool isAccept = false;
        DialogManager.DialogBase dialog = null;
        switch (presentType)
        {
            case CommonDefine.PresentType.MATERIAL:
                dialog = new BrisanixConfirmDialog(LocalizeManager.Get("Raid_Error_005_001"), LocalizeManager.Get("Raid_Error_005_002"));
                yield return DialogManager.instance.StartCoroutine(
                    DialogManager.instance.Exec(dialog, false, _buttonName => {})
                );
                break;
            case CommonDefine.PresentType.EQUIPMENT:
                dialog = new BrisanixConfirmDialog(LocalizeManager.Get("Raid_Error_010_001"), LocalizeManager.Get("Raid_Error_010_002"));
                yield return DialogManager.instance.StartCoroutine(
                    DialogManager.instance.Exec(dialog, false, _buttonName => {})
                );
                break;
            default:
                dialog = new BrisanixYesNoDialogS(LocalizeManager.Get("Raid_Error_004_001"), LocalizeManager.Get("Raid_Error_004_002"));
                yield return DialogManager.instance.StartCoroutine(
                    DialogManager.instance.Exec(dialog, false, buttonName => {
                        isAccept = buttonName == "OKButton";
                    })
                );
                break;
        }
        // The callback runs after the dialog has closed, and a null callback is allowed.
        if (acceptCallback != null) { acceptCallback(isAccept); }
    }

    /// <summary>
    /// Returns the new-reward count from the cached reward page, or null when no page is cached, so
    /// callers can fall back to the top response.
    /// </summary>
    public int? GetNewRewardsNum()
    {
        return rewardsCache != null ? rewardsCache.count : (int?)null;
    }

    /// <summary>
    /// Each badge prefers the count from its own list's cache, then the top response's count, then
    /// 0. With no reward page cached and a top response whose reward_count is 2, the reward badge
    /// shows 2.
    /// </summary>
    private void UpdateBadges()
    {
        int? rewardsNum = GetNewRewardsNum();
        if (rewardsNum != null)
        {
            view.SetActiveRewardBadge((int)rewardsNum);
        }
        else
        {
            view.SetActiveRewardBadge(bossListCache != null ? bossListCache.reward_count : 0);
        }

        int? questsNum = BattleRaidQuestViewController.instance.GetNewQuestsNum();
        if (questsNum != null)
        {
            view.SetActiveQuestBadge((int)questsNum);
        }
        else
        {
            view.SetActiveQuestBadge(bossListCache != null ? bossListCache.quest_clear_count : 0);
        }
    }

    /// <summary>
    /// Reads whether this is the first open before base.Open runs, so the remain-time coroutine is
    /// started only on the open where hasOpened was still false. Then the view is reset and the
    /// last stored panel is reopened.
    /// </summary>
    public override void Open()
    {
        bool isFirstOpen = !hasOpened;
        battleMenuManager = BattleMenuManager.SetActiveBattleMenu(this);

        base.Open();

        view.Init(this);
        if (isFirstOpen) { StartCoroutine(RefreshRemainTimeLabel()); }

        // The stored state is cast straight to PanelType; any value other than 1 or 2 opens the
        // top panel.
        switch ((PanelType)GameInfoBrisanix.instance.lastRaidMenuState)
        {
            case PanelType.BossList:
                StartCoroutine(WaitOpenBossList());
                break;
            case PanelType.RewardList:
                // Reopening the reward panel keeps the cached page number; with no cache it passes
                // 0, which requests page 1.
                StartCoroutine(WaitOpenReward(rewardsCache != null ? rewardsCache.page : 0, false));
                break;
            default:
                StartCoroutine(WaitOpenTop());
                break;
        }

        PlayMenuBGM();
    }

    protected override void CloseCommon()
    {
        base.CloseCommon();
    }

    /// <summary>
    /// On return from a child page, badges are refreshed. If the boss list was showing and the
    /// member list view is closed, the boss list is refetched so the state left by the room is
    /// current.
    /// </summary>
    public override void OnBackPage()
    {
        battleMenuManager = BattleMenuManager.SetActiveBattleMenu(this);
        UpdateBadges();
        if (view.currentPanelType == PanelType.BossList && !SingletonMonoBehaviour<BattleRaidListViewController>.instance.isOpen)
        {
            ResetBossListCache();
            StartCoroutine(WaitOpenBossList());
        }
        base.OnBackPage();
    }

    public override void OnExitFromChildPage()
    {
        base.OnExitFromChildPage();
    }

    public override void Undo()
    {
        // Back input is ignored while GUI interaction is disabled, for example during a treasure
        // opening.
        if (!BrisanixGameSystemManager.instance.IsGUIInputEnabled()) { return; }

        base.Undo();
    }

    /// <summary>
    /// Starts the raid menu loop only when it is not already playing, so returning to this page
    /// does not restart the music.
    /// </summary>
    public static void PlayMenuBGM()
    {
        if (BrisanixSoundManager.bgm.IsPlayingCueID(Brisanix.BGM.BG13_RaidMenu)) { return; }

        BrisanixSoundManager.bgm.Stop();
        BrisanixSoundManager.bgm.PlayLoop(Brisanix.BGM.BG13_RaidMenu);
        BrisanixSoundManager.se.StopCueID(Brisanix.SE.ID_258);
    }

    /// <summary>
    /// Dispatches on the clicked widget's name. Tab buttons open panels; the arrows page the top
    /// pictures; the reload buttons refetch and lock themselves for a while; the rest open dialogs,
    /// sub-views or energy actions.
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
            // The button names do not line up with panel names: "RaidBossButton" opens the top
            // panel, "RewardButton" opens the boss list, and "OtherButton" opens the rewards on
            // the cached page, or page 1.
            case "RaidBossButton":
                StartCoroutine(WaitOpenTop());
                break;
            case "RewardButton":
                StartCoroutine(WaitOpenBossList());
                break;
            case "OtherButton":
                if (rewardsCache == null)
                {
                    StartCoroutine(WaitOpenReward(1, false));
                }
                else
                {
                    StartCoroutine(WaitOpenReward(rewardsCache.page, false));
                }
                break;
            case "AttackSetButton_R_Container":
                {
                    // Moves right through pages 1 to 3 and wraps from 3 back to 1. The stored
                    // number changes at once, while the slide runs in its own coroutine.
                    int nextPageNo = currentRaidTopPageNo < (int)PanelType.RewardList + 1 ? currentRaidTopPageNo + 1 : 1;
                    StartCoroutine(view.WaitRaidTopSendPageEvent(currentRaidTopPageNo, nextPageNo, true));
                    currentRaidTopPageNo = nextPageNo;
                }
                break;
            case "AttackSetButton_L_Container":
                {
                    // Moves left and wraps from 1 to 3; page 2 goes to page 1.
                    int nextPageNo = currentRaidTopPageNo > 1 ? currentRaidTopPageNo - 1 : (int)PanelType.RewardList + 1;
                    StartCoroutine(view.WaitRaidTopSendPageEvent(currentRaidTopPageNo, nextPageNo, false));
                    currentRaidTopPageNo = nextPageNo;
                }
                break;
            case "BossReloadButton":
                // Drops the cache so the list is refetched. The button is disabled at once and
                // re-enabled by name after the constants' delay in seconds; CancelInvoke first
                // keeps at most one pending re-enable.
                ResetBossListCache();
                StartCoroutine(WaitOpenBossList());

                view.SetEnableBossReloadButton(false);
                CancelInvoke("InvokeEnableBossReloadButton");
                Invoke("InvokeEnableBossReloadButton", Worker.WorkerMasterData.instance.constants.friend_restrain_get_friend_list_second);
                break;
            case "PreviousButton":
                if (rewardsCache != null && rewardsCache.page > 1)
                {
                    StartCoroutine(WaitOpenReward(rewardsCache.page - 1, false));
                }
                break;
            case "NextButton":
                if (rewardsCache != null && rewardsCache.page < rewardsCache.max_page)
                {
                    StartCoroutine(WaitOpenReward(rewardsCache.page + 1, false));
                }
                break;
            case "AllGetButton":
                StartCoroutine(WaitGetAllRewardsInPage());
                break;
            case "RewardReloadButton":
                // Keeps the current page number before the cache is cleared, so the reload fetches
                // the same page, or page 1 when none was cached.
                int currentPage = rewardsCache != null ? rewardsCache.page : 1;
                ResetRewardListCache();
                StartCoroutine(WaitOpenReward(currentPage, false));

                view.SetEnableRewardReloadButton(false);
                CancelInvoke("InvokeEnableRewardReloadButton");
                Invoke("InvokeEnableRewardReloadButton", Worker.WorkerMasterData.instance.constants.friend_restrain_get_friend_list_second);
                break;
            case "RaidRankingButton":
                BattleRaidRankingViewController.instance.Open();
                break;
            case "RaidQuestButton":
                BattleRaidQuestViewController.instance.Open();
                break;
            case "RaidLogButton":
                BattleRaidReplayViewController.instance.Open();
                break;
            case "ResultsButton":
                var resultDialog = new BattleRaidResultsDialog(bossListCache.status);
                SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                    SingletonMonoBehaviour<DialogManager>.instance.Exec(resultDialog, false, buttonName => { })
                );
                break;
            case "HelpSprite":
                var baseDialog = new BattleRaidInfoDialog();
                SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                    SingletonMonoBehaviour<DialogManager>.instance.Exec(baseDialog, false, buttonName => { })
                );
                break;
            case "InfoButton":
                if (currentTopRaidEvent != null && !string.IsNullOrEmpty(currentTopRaidEvent.boss_info_dialog_name))
                {
                    var detailInfoDialog = new BattleRaidBossInfoDialog(currentTopRaidEvent.boss_info_dialog_name);
                    SingletonMonoBehaviour<DialogManager>.instance.StartCoroutine(
                        SingletonMonoBehaviour<DialogManager>.instance.Exec(detailInfoDialog, false, buttonName => { })
                    );
                }
                break;
            case "EnergyBottleButton":
				StartCoroutine(WaitUseEnergyDrink(false));
				break;
			case "EnergyBottleLargeButton":
				StartCoroutine(WaitUseEnergyDrink(true));
				break;
			case "ShopButtonSprite":
				StartCoroutine(WaitOnEnergyShop());
				break;
            default:
                break;
        }
    }

	/// <summary>
	/// Called only through Invoke by its string name, so renaming it silently stops the button from
	/// being re-enabled.
	/// </summary>
	private void InvokeEnableBossReloadButton()
    {
        view.SetEnableBossReloadButton(true);
    }

    private void InvokeEnableRewardReloadButton()
    {
        view.SetEnableRewardReloadButton(true);
    }
}
