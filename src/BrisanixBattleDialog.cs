/*
 * Builds the raid-event dialogs on DialogBase. Each constructor finds named children of
 * dialogGameObject and fills their labels and sprites from localized strings. The energy dialog
 * shows an item's cost and an energy figure before and after using it. The info and boss dialogs
 * keep a page counter that their button click handlers change, and they swap which chapter
 * container is visible. The results dialog prints a ranking status. The reward dialog adds one
 * grid row per ranking reward of an event, and only the first row of each rank shows that rank as
 * a single rank or a rank range.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using static TALDAREN.DialogManager;
using TALDAREN.Logic;
using TALDAREN.Network.CommonResponse.SubDescription;
using GameServer;
using GameServer.Protocol;
using UnityEngine;

public class BattleRaidEnergyDialog : DialogBase
{
    public BattleRaidEnergyDialog(int energyNum, ItemMaster masterData, int itemNum) : base(
        "BattleRaidEnergyDialogContainer", new[] { "OKButton", "CancelButton", "CloseButton" })
    {
        // The localized item name is resolved once and reused in both the title and the message.
        var name = LocalizeManager.Get(masterData.name);
        BattleMenuUtility.SetPresentSprite(dialogGameObject, "EnergyBottleSprite",
            CommonDefine.PresentType.ITEM, (uint)masterData.id);

        NGUIBridge.ChangeLabel(dialogGameObject, "TitleLabel", LocalizeManager.Get("Raid_006_001", name));
        NGUIBridge.ChangeLabel(dialogGameObject, "EnergyBottleCostLabel",
            LocalizeManager.Get("Raid_006_002", itemNum));
        NGUIBridge.ChangeLabel(dialogGameObject, "MessageLabel", LocalizeManager.Get("Raid_006_003", name));
        // The cost text gets two arguments, energyNum and energyNum plus the item's value; with
        // energyNum 10 and value 50 it receives 10 and 60.
        NGUIBridge.ChangeLabel(dialogGameObject, "CostLabel",
            LocalizeManager.Get("Raid_006_004", new System.Collections.ArrayList {
                energyNum,
                energyNum + masterData.value
            }));
    }
}

/// <summary>
/// レイドクエスト情報ダイアログ
/// </summary>
public class BattleRaidInfoDialog : DialogBase
{
    /// <summary>
    /// Holds one container per page, so page n lives at index n - 1.
    /// </summary>
    private List<GameObject> chapterList;

    private UIButton nextButton;
    private UIButton prevButton;

    /// <summary>
    /// Pages are 1-based and stay within 1 to maxPage, because both click handlers check the bound
    /// before moving.
    /// </summary>
    private int currentPage = 1;

    private int maxPage { get; set; }

    public BattleRaidInfoDialog() : base("BattleRaidInfoDialogContainer",
        new[] { "ArrangeButton", "ExpansionButton", "CloseButton" })
    {
        // Must be set before the list is built, because the loop below and both click handlers
        // read it.
        maxPage = 6;

        // The "ExpansionButton" child is used as the next-page button and the "ArrangeButton"
        // child as the previous-page button.
        nextButton = Utility.FindComponentAll<UIButton>(dialogGameObject, "ExpansionButton");
        prevButton = Utility.FindComponentAll<UIButton>(dialogGameObject, "ArrangeButton");

        chapterList = new List<GameObject>(maxPage);
        for (var i = 0; i < maxPage; i++)
        {
            // Looks up "chap1Container" through "chap6Container", one for each page.
            chapterList.Add(Utility.FindChild(dialogGameObject, "chap" + (i + 1) + "Container"));
        }

        // Clicking at the last page changes nothing, since the counter is only advanced and
        // redrawn while it is below maxPage.
        EventDelegate.Set(nextButton.onClick, () =>
        {
            if (currentPage < maxPage)
            {
                currentPage++;
                OpenPage(currentPage);
            }
        });

        EventDelegate.Set(prevButton.onClick, () =>
        {
            if (currentPage > 1)
            {
                currentPage--;
                OpenPage(currentPage);
            }
        });
        // Draws page 1 once at construction, so only the first chapter is visible and the previous
        // button starts disabled.
        OpenPage(currentPage);
    }

    /// <summary>
    /// Activates only the container for the given page, writes the page title into that container's
    /// own "TitleLabel" + page label, and enables each button only if a page exists in its
    /// direction. For example, page 3 sets TitleLabel3 to a text built from {3, 6}. The page must
    /// be between 1 and chapterList.Count, or the index into chapterList fails.
    /// </summary>
    private void OpenPage(int page)
    {
        for (var i = 0; i < chapterList.Count; i++)
        {
            chapterList[i].SetActive(i + 1 == page);
        }

        NGUIBridge.ChangeLabel(chapterList[page - 1], "TitleLabel" + page, LocalizeManager.Get("Raid_026_001", new System.Collections.ArrayList() { page, maxPage}));

        nextButton.isEnabled = page < maxPage;
        prevButton.isEnabled = page > 1;
    }
}

/// <summary>
/// ボス情報ダイアログ.
/// </summary>
public class BattleRaidBossInfoDialog : DialogBase
{
    /// <summary>
    /// Toggles between 1 and 2 only; there is no third page.
    /// </summary>
    private int currentPage = 1;

    public BattleRaidBossInfoDialog(string dialogName) : base(dialogName, new[] { "NextButton", "CancelButton", "CloseButton" })
    {
        var nextButton = Utility.FindComponentAll<UIButton>(dialogGameObject, "NextButton");
        // Without a NextButton the dialog gets no title text, no next label and no page switching.
        if (nextButton != null)
        {
            NGUIBridge.ChangeLabel(dialogGameObject, "TitleLabel1", LocalizeManager.Get("Raid_027_001", new System.Collections.ArrayList() { currentPage }));
            NGUIBridge.ChangeLabel(nextButton.gameObject, "NextLabel", LocalizeManager.Get("Message_Page_004"));
            // Each click flips to the other page. It swaps the two containers, writes that page's
            // own title label, and sets the button text to Message_Page_005 on page 2 and
            // Message_Page_004 on page 1.
            EventDelegate.Set(nextButton.onClick, () =>
            {
                if (currentPage == 1)
                {
                    currentPage = 2;
                    NGUIBridge.ChangeActive(dialogGameObject, "chap1Container", false);
                    NGUIBridge.ChangeActive(dialogGameObject, "chap2Container", true);
                    NGUIBridge.ChangeLabel(dialogGameObject, "TitleLabel2", LocalizeManager.Get("Raid_027_001", new System.Collections.ArrayList() { currentPage }));
                    NGUIBridge.ChangeLabel(nextButton.gameObject, "NextLabel", LocalizeManager.Get("Message_Page_005"));
                }
                else
                {
                    currentPage = 1;
                    NGUIBridge.ChangeActive(dialogGameObject, "chap1Container", true);
                    NGUIBridge.ChangeActive(dialogGameObject, "chap2Container", false);
                    NGUIBridge.ChangeLabel(dialogGameObject, "TitleLabel1", LocalizeManager.Get("Raid_027_001", new System.Collections.ArrayList() { currentPage }));
                    NGUIBridge.ChangeLabel(nextButton.gameObject, "NextLabel", LocalizeManager.Get("Message_Page_004"));
                }
            });
        }
    }
}

/// <summary>
/// レイドイベント結果ダイアログ
/// </summary>
public class BattleRaidResultsDialog : DialogBase
{
    public BattleRaidResultsDialog(RaidsTop.Status status) : base("BattleRaidResultsDialogContainer",
        new[] { "CloseButton" })
    {
        // rank and max_boss_lv are nullable; a missing value is shown as 0.
        NGUIBridge.ChangeLabel(dialogGameObject, "Contents0NumLabel",
            LocalizeManager.Get("Raid_022_009", status.rank.HasValue ? status.rank.Value : 0));
        NGUIBridge.ChangeLabel(dialogGameObject, "Contents1NumLabel",
            LocalizeManager.Get("Raid_022_003", status.rank_point));
        NGUIBridge.ChangeLabel(dialogGameObject, "Contents2NumLabel",
            LocalizeManager.Get("Raid_022_005", status.clear_num));
        NGUIBridge.ChangeLabel(dialogGameObject, "Contents3NumLabel",
            LocalizeManager.Get("Raid_022_007", status.max_boss_lv.HasValue ? status.max_boss_lv.Value : 0));
    }
}

public class BattleRaidRewardDialog : DialogBase
{
    public BattleRaidRewardDialog(RaidEventMaster raidEvent) : base("BattleRaidRewardDialogContainer",
        new[] { "OKButton", "CancelButton", "CloseButton" })
    {
        // Row prefab; a copy of it is added to the grid for each reward entry.
        GameObject itemButton =
            AssetsManager.instance.LoadResourceFromCache<GameObject>(
                "Prefabs/UI/BattleMenu/BattleRaidRewardDialogItemButton");

        UIScrollView scrollView = Utility.FindComponentAll<UIScrollView>(dialogGameObject);
        UIGrid grid = Utility.FindComponentAll<UIGrid>(scrollView.gameObject);

        // A null event leaves the dialog open with an empty grid.
        if (raidEvent == null)
        {
            return;
        }

        //指定したイベントIDに該当するランキング報酬のみ格納する
        List<RaidRankingRewardsMaster> allList = Worker.WorkerMasterData.instance.raidRankingRewardsMaster;
        // Keeps only the rewards whose mst_raid_event_id matches the event's id.
        List<RaidRankingRewardsMaster> list =
            allList.FindAll(ev => ev.mst_raid_event_id == raidEvent.id);

        //ランク→プレゼントIDの順でソートする
        list.Sort((a, b) => a.rank != b.rank ? a.rank.CompareTo(b.rank) : a.present_id.CompareTo(b.present_id));

        // Rank of the last row that showed rank text. It starts at 0, so the first row always
        // shows its rank unless that rank is 0.
        uint currentRank = 0;

        // Every entry gets a row; the final entry has no list[i + 1] to compare with.
        for (var i = 0; i < list.Count; i++)
        {
            // Every entry gets a row, even a later reward of the same rank.
            GameObject obj = NGUITools.AddChild(grid.gameObject, itemButton);

            var rowRank = (int)list[i].rank;
            // -1 marks the last row, so that row always counts as the end of its rank group.
            var nextRowRank = i + 1 < list.Count ? (int)list[i + 1].rank : -1;
            // If no later entry has a different rank, the row is treated as a single rank; for
            // example, a final rank of 11 gets nextRank 12.
            var nextRank = rowRank + 1; //次に違うランク数字が出てくるランク数値

            //次に出てくる違うランク数値を取得する
            for (int j = i + 1; j < list.Count; j++)
            {
                if (rowRank != (int)list[j].rank)
                {
                    nextRank = (int)list[j].rank;
                    break;
                }
            }

            // Only the first row of a rank group shows rank text; later rows with the same rank
            // hide their whole RankObject.
            if (currentRank != rowRank)
            {
                currentRank = (uint)rowRank;
                //次のランク数値がすぐ隣の場合ここに来る
                if (rowRank == nextRank - 1)
                {
                    // Ranks 1 to 3 get the gold, silver and copper sprites plus ItemRankLabel.
                    // Higher ranks hide the sprite and write the same localized text into 4thLabel
                    // instead.
                    switch (rowRank)
                    {
                        case 1:
                            NGUIBridge.ChangeSprite(obj, "ItemRankSprite", "icon_runk_gold");
                            break;
                        case 2:
                            NGUIBridge.ChangeSprite(obj, "ItemRankSprite", "icon_runk_silver");
                            break;
                        case 3:
                            NGUIBridge.ChangeSprite(obj, "ItemRankSprite", "icon_runk_copper");
                            break;
                    }

                    NGUIBridge.ChangeActive(obj, "ItemRankSprite", rowRank <= 3);
                    NGUIBridge.ChangeLabel(obj, "ItemRankLabel",
                        rowRank <= 3 ? LocalizeManager.Get("Raid_015_002", rowRank) : string.Empty);

                    NGUIBridge.ChangeLabel(obj, "4thLabel",
                        rowRank > 3 ? LocalizeManager.Get("Raid_015_002", rowRank) : string.Empty);
                }
                else
                //ランクなる数字が次来るのが2個以上離れている場合ここに来る
                {
                    // A range row never gets a medal sprite, even if it starts at rank 1 to 3; the
                    // range rowRank to nextRank - 1 goes into 4thLabel.
                    NGUIBridge.ChangeActive(obj, "ItemRankSprite", false);
                    NGUIBridge.ChangeLabel(obj, "ItemRankLabel", string.Empty);

                    NGUIBridge.ChangeLabel(obj, "4thLabel",
                        LocalizeManager.Get("Raid_015_003",
                            new System.Collections.ArrayList { rowRank, nextRank - 1 }));
                }
            }
            else
            {
                NGUIBridge.ChangeActive(obj, "RankObject", false);
            }

            // Draws the divider under the last row of each rank group, where the following row's
            // rank (or -1) differs.
            NGUIBridge.ChangeActive(obj, "LowLineSprite", rowRank != nextRowRank);
            CommonDefine.PresentType prType = (CommonDefine.PresentType)list[i].present_type;

            //アイテムは個数を表示するようにする
            var isShowAmount = (list[i].amount > 1 || prType != CommonDefine.PresentType.MATERIAL &&
                                prType != CommonDefine.PresentType.EQUIPMENT);

            // The icon and the reward name are both resolved from the present type together with
            // each_id.
            BattleMenuUtility.SetPresentSprite(obj, "ListPresentSprite", prType, list[i].each_id);
            NGUIBridge.ChangeLabel(obj, "RewardItemLabel",
                LocalizeManager.Get("Raid_015_004", CommonDefine.PresentTextLabelName(prType, list[i].each_id)));
            NGUIBridge.ChangeLabel(obj, "CountLabel",
                isShowAmount ? LocalizeManager.Get("Raid_015_005", list[i].amount) : string.Empty);
        }
    }
}
