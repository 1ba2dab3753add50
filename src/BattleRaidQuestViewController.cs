/*
 * Runs the raid quest list page. On opening it fetches the quest list from the game server once
 * and caches it, and counts the master quests of the last raid event. It passes both to the nested
 * view, which matches grid rows against the list and returns the row holders. Each row's reward
 * button starts a receive flow: check the event period and capacity, fade the row, send the
 * receive request, apply the present to the player data, then drop the cache and rebuild the list.
 * The view's Init must run before OpenList or ReceiveQuestRewardEvent, because both use the grid
 * it looks up.
 */
using TALDAREN;
using GameServer.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// クエスト一覧ページ・コントローラー
/// </summary>
public class BattleRaidQuestViewController : PageControllerBase<BattleRaidQuestViewController>
{
    /// <summary>
    /// The view lives as long as the controller, so grid rows survive between openings and OpenList
    /// can reuse them instead of rebuilding every row.
    /// </summary>
    PageView view = new PageView();

    /// <summary>
    /// 一覧のキャッシュ
    /// </summary>
    RaidQuestsList.Response questListCache
    {
        // Null means the list must be fetched again. WaitOpenList sends a request only while this
        // is null, and the receive flow and the timeup dialog reset it to null to force a refresh.
        get; set;
    }

    /// <summary>
    /// クエスト一覧通信のコルーチン
    /// </summary>
    /// <param name="callback"></param>
    /// <returns></returns>
    static IEnumerator RequestRaidQuestsList(AsyncCallback<RaidQuestsList.Response> callback)
    {
        // Set inside the server callback. The loop below yields one frame at a time until then,
        // which turns the callback API into a coroutine a caller can yield on. If the callback
        // never fires, the coroutine never ends.
        var finish = false;

        var request = new RaidQuestsList.Request();
        request.time = TALDAREN.Clock.instance.GetTime();

        BrisanixServiceManager.service.gsConnection.RaidQuestsList(request, (response, err) =>
        {
            finish = true;

            // Both the response and the error go to the caller, so handling an error is left to
            // the callback.
            if (callback != null) callback(response, err);
        });

        while (!finish) yield return null;
    }

    /// <summary>
    /// クエスト達成報酬受け取り通信のコルーチン
    /// </summary>
    /// <param name="questId"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    static IEnumerator RequestQuestsReceive(int questId, AsyncCallback<RaidQuestsReceive.Response> callback)
    {
        // Same wait pattern as RequestRaidQuestsList: the flag flips in the server callback and
        // the loop below waits for it.
        var finish = false;

        var request = new RaidQuestsReceive.Request();
        request.raid_quest_id = questId;
        request.time = TALDAREN.Clock.instance.GetTime();

        BrisanixServiceManager.service.gsConnection.RaidQuestsReceive(request, (response, err) =>
        {
            finish = true;

            if (callback != null) callback(response, err);
        });

        while (!finish) yield return null;
    }

    /// <summary>
    /// クエスト一覧を開く
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitOpenList()
    {
        // Only the first opening, or one after the cache was reset, contacts the server; the
        // spinner is stopped inside the callback once the reply arrives.
        if (questListCache == null)
        {
            BrisanixGameSystemManager.instance.StartLoadSpinner(true);
            yield return StartCoroutine(RequestRaidQuestsList((response, err) =>
            {
                BrisanixGameSystemManager.instance.StopLoadSpinner();

                // Whatever response arrives is stored. If it is null, the list is not opened below
                // and the next call retries the request.
                questListCache = response;
            }));
        }

        // Counts every master quest that belongs to the last raid event, whatever its progress,
        // and passes it to OpenList as the total. For example, 12 master entries for that event
        // with achieved_count 4 give the label the values (4, 12).
        var achievedCount = 0;
        {
            var raidEvent = Worker.WorkerMasterData.instance.GetLastRaidEvent();
            // With no last raid event the total stays 0.
            if (raidEvent != null)
            {
                foreach (var q in Worker.WorkerMasterData.instance.raidQuestMaster.Values)
                {
                    if (q.mst_raid_event_id != raidEvent.id) continue;

                    ++achievedCount;
                }
            }
        }

        if (questListCache != null)
        {
            var listHolders = view.OpenList(questListCache.quests, questListCache.achieved_count, achievedCount);
            // Every returned holder, reused or new, gets its button wired again; EventDelegate.Set
            // replaces the existing handlers, so reused rows do not collect duplicates.
            for (var i = 0; i < listHolders.Count; ++i)
            {
                var h = listHolders[i];
                SetQuestListItemButtonEvent(h);
            }
        }
    }

    /// <summary>
    /// クエストリストのアイテムの報酬ボタンにイベントをセットする
    /// </summary>
    /// <param name="listItemHolder"></param>
    private void SetQuestListItemButtonEvent(PageView.ListItemQuestHolder listItemHolder)
    {
        // The quest is captured from the holder's data now. Reused rows keep the data they were
        // set up with, because OpenList does not call Setup on them again.
        var quest = listItemHolder.data;

        // If the row has no RewardButton, clicking it does nothing.
        var button = TALDAREN.Utility.FindComponentAll<UIButton>(listItemHolder.gameObject, "RewardButton");
        if (button != null)
        {
            EventDelegate.Set(button.onClick, () =>
            {
                StartCoroutine(WaitQuestsReceive(quest));
            });
        }
    }

    /// <summary>
    /// クエスト報酬受け取り通信
    /// </summary>
    /// <param name="quest"></param>
    /// <returns></returns>
    System.Collections.IEnumerator WaitQuestsReceive(RaidQuestsList.Quest quest)
    {
        RaidQuestMaster masterData = null;
        // A quest with no master entry ends the flow without any message or request.
        if (!Worker.WorkerMasterData.instance.raidQuestMaster.TryGetValue(quest.id, out masterData)) yield break;

        // 時限ミッション期間外ならダイアログを表示して終了
        if (!IsInTimeRaidQuest(masterData))
        {
            // Closing this dialog refreshes the list from the server.
            OpenRaidQuestTimeupDialog();
            yield break;
        }


        // 報酬受け取り開始
        var presentType = (CommonDefine.PresentType)masterData.present_type;
        // The cast assumes the player data object is a BrisanixLogicPlayerData.
        var playerData = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();

        // 上限を超えないか判定
        var isOver = !playerData.IsCapablePresent(presentType, (uint)masterData.each_id, masterData.amount);
        // The present would exceed the player's capacity, so the user is asked through the
        // present-over dialog; declining ends the flow before any request is sent.
        if (isOver)
        {
            var isAccept = false;
            yield return StartCoroutine(BattleMenuRaidController.WaitOpenPresentOverDialog(presentType, (accept) =>
            {
                isAccept = accept;
            }));

            // スキップするを選んだ
            if (!isAccept)
            {
                yield break;
            }
        }

        // The sound plays only once the capacity decision has let the flow continue.
        BrisanixSoundManager.se.Play(Brisanix.SE.ID_454);

        BrisanixGameSystemManager.instance.StartLoadSpinner(true);
        // The row's disappear tween plays and finishes (0.5 s) before the request is sent, so the
        // row fades regardless of the server result.
        yield return StartCoroutine(view.ReceiveQuestRewardEvent(quest));
        yield return StartCoroutine(RequestQuestsReceive(quest.id, (response, err) =>
        {
            BrisanixGameSystemManager.instance.StopLoadSpinner();

            // 内部で通信データに基にプレイヤーデータを書き換えている
            playerData.AddPresent(presentType, (uint)masterData.each_id, masterData.amount, response);

            // The extra sound plays only for RESOURCE presents.
            if (presentType == CommonDefine.PresentType.RESOURCE)
                BrisanixSoundManager.se.Play(Brisanix.SE.ID_248);
        }));

        questListCache = null;  // キャッシュを捨てない状態で演出がうまくいかないため、受け取りのたびに通信を行う
        // After the refetch, OpenList destroys the row of the received quest if the server no
        // longer lists it.
        yield return StartCoroutine(WaitOpenList());
    }

    /// <summary>
    /// 現在の時限ミッション期間内か判定
    /// </summary>
    /// <param name="masterData"></param>
    /// <returns></returns>
    private bool IsInTimeRaidQuest(RaidQuestMaster masterData)
    {
        var raidEvent = Worker.WorkerMasterData.instance.GetCurrentRaidEvent();
        // True when no raid event is current, or when the quest belongs to the current event. For
        // example, current event id 7 with a quest from event 6 gives false, which leads to the
        // timeup dialog.
        return raidEvent == null || raidEvent.id == masterData.mst_raid_event_id;
    }

    /// <summary>
    /// 時限ミッション期間外ダイアログ表示
    /// </summary>
    private void OpenRaidQuestTimeupDialog()
    {
        var dialog = new BrisanixConfirmDialogS(
            TALDAREN.LocalizeManager.Get("Raid_Error_003_001"),
            TALDAREN.LocalizeManager.Get("Raid_Error_003_002"),
            null
        );

        // The button name is ignored, so any way of closing the dialog clears the cache and
        // reopens the list.
        StartCoroutine(TALDAREN.DialogManager.instance.Exec(dialog, false, (buttonName) =>
        {
            questListCache = null;
            StartCoroutine(WaitOpenList());
        }));
    }

    /// <summary>
    /// 新着クエストがあるか取得する
    /// </summary>
    /// <returns></returns>
    public int? GetNewQuestsNum()
    {
        // Null means the list has not been fetched yet, which is distinct from 0; otherwise the
        // result counts the quests whose state is 1.
        if (questListCache != null)
        {
            return questListCache.quests.FindAll(quest => quest.state == 1).Count;
        }

        return null;
    }

    /// <summary>
    /// 開く
    /// </summary>
    public override void Open()
    {
        // The battle menu is made active before base.Open runs.
        BattleMenuManager.SetActiveBattleMenu(this);

        base.Open();

        // Component lookups happen only on the first Init, but the labels and the grid animation
        // flag are reset on every opening.
        view.Init(this);

        // キャッシュがない時だけ通信する
        StartCoroutine(WaitOpenList());
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    protected override void CloseCommon()
    {
        base.CloseCommon();
    }

    /// <summary>
    /// 戻るときに表示をセットし直す
    /// </summary>
    public override void OnBackPage()
    {
        BattleMenuManager.SetActiveBattleMenu(this);

        base.OnBackPage();
    }

    /// <summary>
    /// 子ページを閉じるとき
    /// </summary>
    public override void OnExitFromChildPage()
    {
        base.OnExitFromChildPage();
    }

    /// <summary>
    /// 戻る
    /// </summary>
    public override void Undo()
    {
        base.Undo();
    }

    /// <summary>
    /// ボタンが押された時の反応
    /// </summary>
    /// <param name="uiButton"></param>
    public override void ClickButton(UIButton uiButton)
    {
        // Dispatches on the GameObject name; reward buttons are not routed here because they use
        // their own EventDelegate handlers.
        switch (uiButton.name)
        {
            case "CloseButton":
                Close();
                break;
            case "BackButton":
                Back();
                break;
            default:
                break;
        }
    }

    #region メニューページ・ビュー
    public class PageView : PageViewBase
    {
        /// <summary>
        /// Guards the one-time lookups, so reopening does not reassign the sort or reload the
        /// prefab.
        /// </summary>
        bool isInitialized;
        GameObject pageContainer;

        // アイテムのプレハブ
        GameObject itemPrefab;

        // 一覧関連
        UIScrollView compScroll;
        UIGrid compGrid;
        UILabel compCountLabel;
        GameObject emptyLabel;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="pageController"></param>
        public override void Init(IPageController pageController)
        {
            if (!isInitialized)
            {
                isInitialized = true;

                // ページのコンポーネント
                pageContainer = pageController.pageContainer;

                // 一覧関連
                compScroll = TALDAREN.Utility.FindComponentAll<UIScrollView>(pageContainer, "+100_Scroll View");
                // The grid is searched only beneath the scroll view's object.
                compGrid = TALDAREN.Utility.FindComponentAll<UIGrid>(compScroll.gameObject);
                if (compGrid != null)
                {
                    compGrid.sorting = UIGrid.Sorting.Custom;

                    // 達成可能を一番上にする設定
                    // それ以外はID順にする
                    compGrid.onCustomSort = (x, y) =>
                    {
                        // Orders rows by state, higher first, then by ascending id. For example,
                        // state 2 (x) against state 1 (y) gives 1.CompareTo(2) = -1, so x comes
                        // first; equal states with ids 3 and 9 put id 3 first.
                        var xQuest = x.GetComponent<ListItemQuestHolder>();
                        var yQuest = y.GetComponent<ListItemQuestHolder>();

                        // Rows without a holder compare as equal.
                        if (xQuest == null || yQuest == null) return 0;

                        var result = yQuest.data.state.CompareTo(xQuest.data.state);
                        if (result != 0) return result;

                        return xQuest.data.id.CompareTo(yQuest.data.id);
                    };
                }
                compCountLabel = TALDAREN.Utility.FindComponentAll<UILabel>(pageContainer, "RaidCountLabel");

                // 一覧にアイテムがないときに出すラベル
                emptyLabel = TALDAREN.Utility.FindChild(pageContainer, "SubstituteBgSprite");

                // 一覧のアイテム
                if (itemPrefab == null)
                {
                    itemPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/BattleMenu/BattleRaidQuestItemButton");
                }
            }

            // 初期化する
            emptyLabel.SetActive(false);
            compCountLabel.text = string.Empty;

            // With smooth animation off, the first reposition after opening snaps into place.
            // onReposition turns it back on, so later reorders animate. OpenList also reads this
            // flag to decide whether new rows fade in and show the new mark.
            compGrid.animateSmoothly = false;
        }

        /// <summary>
        /// 一覧を開く演出
        /// </summary>
        /// <param name="quests"></param>
        /// <param name="achievedCount"></param>
        /// <param name="totalCount"></param>
        /// <returns></returns>
        public List<ListItemQuestHolder> OpenList(List<RaidQuestsList.Quest> quests, int achievedCount, int totalCount)
        {
            // Filled with reused rows first and new rows after, in list order rather than grid
            // order.
            var listHolders = new List<ListItemQuestHolder>();

            var listItemsForDelete = new List<GameObject>();
            // Holds only the reused rows, so new quests can be matched against existing rows by
            // id.
            var answerListHolders = new List<ListItemQuestHolder>( compGrid.transform.childCount );

            for (var i = 0; i < compGrid.transform.childCount; ++i)
            {
                var listHolder = compGrid.transform.GetChild(i).GetComponent<ListItemQuestHolder>();

                // A row whose quest id is missing from the list is deleted. A matching row is kept
                // with its existing visuals; it is not rebuilt from the new data.
                var isFind = quests.Exists( (q) => q.id == listHolder.data.id );
                if (!isFind) listItemsForDelete.Add(listHolder.gameObject);
                else
                {
                    listHolders.Add(listHolder);
                    answerListHolders.Add(listHolder);
                }
            }

            foreach (var obj in listItemsForDelete)
            {
                obj.transform.SetParent(TALDAREN.NGUIBridge.GetPanel(TALDAREN.DepthPanel.Front).transform);    // 破棄する前にSetParentしておかないと現在のparentのGameObjectが残ってしまう
                GameObject.Destroy(obj);
            }

            // 一覧の上に数を表示する
            compCountLabel.text = TALDAREN.LocalizeManager.Get("Raid_011_003", new System.Collections.ArrayList()
            {
                achievedCount,
                totalCount,
            });

            // データが0ならEmptyラベル表示
            emptyLabel.SetActive(quests.Count == 0);

            // Questのデータからリストを組み直す
            var needAnimation = compGrid.animateSmoothly;
            foreach (var quest in quests)
            {
                // 追加するだけでアニメーションさせずに初期設定
                var listHolder = answerListHolders.Find( q => q.data.id == quest.id );
                if (listHolder == null)
                {
                    listHolder = MakeQuestItem(quest, needAnimation, compGrid);
                    listHolders.Add(listHolder);
                    
                    // New rows start below the last slot so a smooth reposition slides them up.
                    // For example, cellHeight 100 and 5 quests give y = -500.
                    listHolder.transform.localPosition = new Vector3(0, -compGrid.cellHeight * quests.Count, 0); ;

                    if (needAnimation)
                    {
                        listHolder.TweenAppear(0.5f);
                    }
                }
                else
                {
                    // Rows that already existed lose their new mark.
                    SetQuestNewMark(listHolder.gameObject, false);
                }
            }

            // The grid sorts with onCustomSort on its next update. The callback then enables
            // smooth animation and scrolls back to the top.
            compGrid.repositionNow = true;
            compGrid.onReposition = () =>
            {
                compGrid.animateSmoothly = true;
                compScroll.ResetPosition();
                compScroll.ResetScrollBar(0, true);
            };

            return listHolders;
        }

        /// <summary>
        /// クエスト報酬受け取り演出
        /// </summary>
        /// <param name="quest"></param>
        /// <returns></returns>
        public IEnumerator ReceiveQuestRewardEvent(RaidQuestsList.Quest quest)
        {
            var time = 0.5f;
            // The wait matches the tween length, so the caller resumes only after the fade has
            // finished.
            var delayTime = time;

            for(var i=0; i<compGrid.transform.childCount; ++i)
            {
                var listHolder = compGrid.transform.GetChild(i).GetComponent<ListItemQuestHolder>();

                // Only the first matching row fades; if none matches, the 0.5 s wait still
                // happens.
                if (listHolder.data.id == quest.id)
                {
                    listHolder.TweenDisappear(time);
                    break;
                }
            }

            yield return new WaitForSeconds(delayTime);
        }

        /// <summary>
        /// クエスト完了報告のアイテムの作成
        /// </summary>
        /// <param name="quest"></param>
        /// <param name="isAdd"></param>
        /// <returns></returns>
        private ListItemQuestHolder MakeQuestItem(RaidQuestsList.Quest quest, bool isAdd, UIGrid grid)
        {
            // The row is instantiated under the grid from the prefab loaded in Init.
            var listItem = NGUITools.AddChild(grid.gameObject, itemPrefab);

            RaidQuestMaster masterData = null;
            // Without a master entry the row keeps the prefab's defaults, but it still receives a
            // holder below.
            if (Worker.WorkerMasterData.instance.raidQuestMaster.TryGetValue(quest.id, out masterData))
            {
                SetQuestNewMark(listItem, isAdd);

                // Localization keys are built from the id padded to three digits: id 7 gives
                // RaidQuestTitle_007 and RaidQuestCondition_007.
                NGUIBridge.ChangeLabel( listItem, "QuestTitleLabel", LocalizeManager.Get("Raid_012_001", LocalizeManager.Get("RaidQuestTitle_" + quest.id.ToString("000"))));
                NGUIBridge.ChangeLabel(listItem, "QuestContentLabel", LocalizeManager.Get("Raid_012_002", LocalizeManager.Get("RaidQuestCondition_" + quest.id.ToString("000"))));

                var rewardButtonObject  = Utility.FindChild(listItem, "RewardButtonObject");
                var rewardObject        = Utility.FindChild(listItem, "RewardObject");
                var progressBarObject   = Utility.FindChild(listItem, "ProgressBarObject");

                var presentType = (CommonDefine.PresentType)masterData.present_type;
                // The amount is shown if it is more than one, or for any type other than MATERIAL
                // and EQUIPMENT. For example, MATERIAL ×1 shows no number, while MATERIAL ×3 does.
                var displayNum  = (masterData.amount > 1) || (presentType != CommonDefine.PresentType.MATERIAL && presentType != CommonDefine.PresentType.EQUIPMENT);
                
                // Exactly one of three layouts is active: a cleared quest shows the reward button,
                // an unfinished quest with threshold ≤ 1 shows a plain reward, and any other quest
                // shows the progress bar.
                if (quest.state == (int)RaidQuestsList.Quest.ProgressState.CLEAR)
                {
                    rewardButtonObject.SetActive(true);
                    rewardObject.SetActive(false);
                    progressBarObject.SetActive(false);

                    NGUIBridge.ChangeLabel(listItem,            "RewardButtonValueLabel", displayNum ? LocalizeManager.Get("Raid_012_003", masterData.amount) : string.Empty);
                    BattleMenuUtility.SetPresentSprite(listItem, "RewardButtonSprite", presentType, (uint)masterData.each_id);
                }
                else
                {
                    if (masterData.threshold <= 1)
                    {
                        rewardButtonObject.SetActive(false);
                        rewardObject.SetActive(true);
                        progressBarObject.SetActive(false);

                        NGUIBridge.ChangeLabel(listItem, "RewardValueLabel", displayNum ? LocalizeManager.Get("Raid_012_003", masterData.amount) : string.Empty);
                        BattleMenuUtility.SetPresentSprite(listItem, "RewardSprite", presentType, (uint)masterData.each_id);
                    }
                    else
                    {
                        rewardButtonObject.SetActive(false);
                        rewardObject.SetActive(false);
                        progressBarObject.SetActive(true);

                        NGUIBridge.ChangeLabel(listItem, "ProgressBarRewardValueLabel", displayNum ? LocalizeManager.Get("Raid_012_003", masterData.amount) : string.Empty);
                        BattleMenuUtility.SetPresentSprite(listItem, "ProgressBarRewardSprite", presentType, (uint)masterData.each_id);

                        NGUIBridge.ChangeLabel(progressBarObject, "ProgressLabel", LocalizeManager.Get("Raid_012_005", new System.Collections.ArrayList { quest.progress, masterData.threshold }));

                        var compProgressBar = Utility.FindComponentAll<UISlider>(progressBarObject);
                        if (compProgressBar != null)
                        {
                            // Threshold is above 1 in this branch, so the division is safe; for
                            // example, progress 3 of 10 sets the slider to 0.3.
                            compProgressBar.value = (float)quest.progress / (float)masterData.threshold;
                        }
                    }
                }
            }

            // The holder is attached after the visuals are set; its data is what the sort and the
            // reward button read.
            var holder = listItem.AddComponent<ListItemQuestHolder>();
            holder.Setup(quest);

            return holder;
        }

        /// <summary>
        /// クエスト新着マークの表示/非表示を決める
        /// </summary>
        /// <param name="listItem"></param>
        /// <param name="isNew"></param>
        private void SetQuestNewMark(GameObject listItem, bool isNew)
        {
            // Toggles the child named [NewMarkLabel] inside the row.
            NGUIBridge.ChangeActive(listItem, "[NewMarkLabel]", isNew);
        }

        /// <summary>
        /// Marks a grid row as a quest row and carries its quest data, which is set through Setup.
        /// </summary>
        public class ListItemQuestHolder : BattleMenuUtility.ListItemHelperComponent<RaidQuestsList.Quest>
        {
        }
    }
    #endregion
}
