/*
 * Runs the battle-chat editing page, where chat entries the player owns are dragged from a list
 * into a row of slots. The nested view builds the list from the player's simple chat ids and the
 * slots from the children of a slot container, filling each slot from the first deck and greying
 * out the list entry it matches. When the page is closed or backed out of, the slot contents are
 * read into a seven-element id array; if it differs from the first deck, the ids are sent to the
 * server, and on success every deck takes that array. Only after that does the page close or go
 * back.
 */
using TALDAREN;
using TALDAREN.Logic;
using Worker;
using GameServer.Protocol;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EditBattleChatController : PageControllerBase<EditBattleChatController>
{
    /// <summary>
    /// Holds the page's UI references; built on the first Open and reused on later opens.
    /// </summary>
    private PageView view = new PageView();

    /// <summary>
    /// スロットのチャットIDが LogicPlayerDataと同じかどうか
    /// </summary>
    private static bool IsEqualSlots(int[] ids)
    {
        // Compares with the first deck only; lengths must match before the ids are checked
        // position by position.
        var playerData = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
        int length = playerData.brisanixDecks[0].chat_ids.Length;
        if (length != ids.Length) {
            return false;
        }
        // For example [3,0,5] against [3,0,6] fails at index 2.
        for (int i = 0; i < ids.Length; i++) {
            if (playerData.brisanixDecks[0].chat_ids[i] != ids[i]) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// チャットIDの変更を要求する
    /// </summary>
    private static IEnumerator RequestSetSimpleChatIds(int[] ids, AsyncCallback<UserDecksSetSimpleChatIds.Response> callback)
    {
        // Set to true by the server callback, which ends the enumerator so a caller yielding on it
        // resumes.
        var done = false;
        var request = new UserDecksSetSimpleChatIds.Request();
        request.chat_ids = ids;

        BrisanixServiceManager.service.gsConnection.UserDecksSetSimpleChatIds(request, new AsyncCallback<UserDecksSetSimpleChatIds.Response>((response, err) => {
            done = true;
            // The callback is optional; the wait ends either way.
            if (null != callback) {
                callback(response, err);
            }
        }));
        while (!done) {
            yield return null;
        }
    }

    public override void Open()
    {
        base.Open();

        // Init builds the lists only once but resets scroll and help state on every open.
        view.Init(this);
    }

    public override void OnBackPage()
    {
        base.OnBackPage();
    }

    public override void OnExitFromChildPage()
    {
        base.OnExitFromChildPage();
    }

    protected override void CloseCommon()
    {
        // メニューを閉じる時はドラッグを終了する
        SimpleChatDragItem.StopDraggingInventoryItems();

        base.CloseCommon();
    }

    public override void Undo()
    {
        // ヘルプ表示中ならクローズする
        if (view.IsOpenHelpPanel()) {
            view.CloseHelpPanel();
            // Going back while help is shown only hides help; the slots are neither saved nor
            // left.
            return;
        }
        // false selects Back after any save.
        base.StartCoroutine(WaitClose(false));
    }

    /// <summary>
    /// ボタンのタップを処理するためのコールバック
    /// </summary>
    /// <param name="uiButton"></param>
    public override void ClickButton(UIButton uiButton)
    {
        // Matched on the tapped object's name; names not listed do nothing.
        switch (uiButton.name) {
            case "CloseButton":
                // Saves first through WaitClose, then closes instead of going back.
                base.StartCoroutine(WaitClose(true));
                return;
            case "BackButton":
                base.StartCoroutine(WaitClose(false));
                break;
            case "HelpButton":
                view.OpenHelpPanel();
                break;
            case "EditBattleChatHelpBgSprite":  // ヘルプのクローズ
                view.CloseHelpPanel();
                break;
        }
    }

    /// <summary>
    /// 閉じるまで待機
    /// </summary>
    IEnumerator WaitClose(bool isCloseOrBack)
    {
        // スロットのチャットIDが データと違ったらAPIを叩く
        int[] slots = new int[7];
        // Each item's slot id picks its array index, so slot ids must be below 7; empty slots keep
        // 0, the value Init treats as no chat.
        var dragItems = view.GetChatItemInSlot();
        foreach (var item in dragItems) {
            slots[item.dragSlot.slotID] = item.chatId;
        }
        // No request is sent when nothing changed.
        if (!IsEqualSlots(slots)) {
            BrisanixGameSystemManager.instance.StartLoadSpinner(true);
            // Waits for the server round-trip with the spinner shown.
            yield return StartCoroutine(RequestSetSimpleChatIds(slots, (response, err) => {
                // On error the local decks stay as they were, and the page still closes or goes
                // back.
                if (AsyncRequestError.NONE == err) {
                    var playerData = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
                    foreach (var deck in playerData.brisanixDecks) {
                        // Every deck is given the same array instance.
                        deck.chat_ids = slots;
                    }
                }
            }));
            BrisanixGameSystemManager.instance.StopLoadSpinner();
        }

        // 閉じる
        if (isCloseOrBack) {
            Close();
        } else {
            Back();
        }
    }

    /// <summary>
    /// UI描画を管理するクラス
    /// </summary>
    class PageView : PageViewBase
    {
        /// <summary>
        /// Guards the one-time build in Init so reopening does not duplicate list entries or slot
        /// setup.
        /// </summary>
        private bool isInitialized = false;
        private GameObject itemPrefab;
        private UIGrid compGrid;
        private UIScrollView compScroll;
        private GameObject helpPanel;

        /// <summary>
        /// Slot surfaces whose slotID equals their child index in the slot container.
        /// </summary>
        private List<SimpleChatDragSurface> dragSlots;

        public override void Init(IPageController pageController)
        {
            var container = pageController.pageContainer;
            if (!isInitialized) {
                isInitialized = true;

                // Template used for both list entries and slot entries.
                itemPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>("Prefabs/UI/MyPage/EditBattleChat/EditBattleChatButton");
                compScroll = Utility.FindComponentAll<UIScrollView>(container);
                compGrid = Utility.FindComponentAll<UIGrid>(container);

                var dragItems = new List<SimpleChatDragItem>();
                var playerData = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;

                // 左側リスト生成
                foreach (var chatId in playerData.simple_chat_ids) {
                    // One list entry per owned chat id, looked up in master data; entries made
                    // without a slot clone when dragged.
                    var sliderItem = MakeItem(
                        WorkerMasterData.instance.simpleChatMaster[chatId],
                        compGrid.gameObject
                    );
                    dragItems.Add(sliderItem.GetComponent<SimpleChatDragItem>());
                }

                // 右側リスト生成
                var slotsContainer = Utility.FindChild(container, "BattleChatListBgSprite");
                dragSlots = new List<SimpleChatDragSurface>();
                // Each child of the slot container becomes a slot whose id is its position; a
                // surface component is added if the child has none.
                for (var i = 0; i < slotsContainer.transform.childCount; ++i) {
                    var slotT = slotsContainer.transform.GetChild(i);
                    var slot = slotT.gameObject.GetComponent<SimpleChatDragSurface>() ?? slotT.gameObject.AddComponent<SimpleChatDragSurface>();
                    slot.slotID = i;
                    dragSlots.Add(slot);

                    // Assumes the first deck has at least as many chat ids as the container has
                    // children.
                    var chatId = playerData.brisanixDecks[0].chat_ids[i];
                    // 0 marks an empty slot.
                    if (0 != chatId) {
                        var dragObj = MakeItem(
                            WorkerMasterData.instance.simpleChatMaster[chatId],
                            slot.gameObject,
                            slot
                        );
                        var dragItemInSlot = dragObj.GetComponent<SimpleChatDragItem>();
                        // Links the slot entry to the first list entry with the same chat id and
                        // disables that list entry, so a chat already placed cannot be dragged
                        // from the list again.
                        foreach (var drag in dragItems) {
                            if (drag != dragItemInSlot &&
                                drag.dragSlot == null &&
                                drag.chatId == dragItemInSlot.chatId
                            ) {
                                dragItemInSlot.origin = drag;
                                drag.SetEnableDrag(false);
                                break;
                            }
                        }
                    }
                }
                dragSlots.Sort((a, b) => {
                    return a.slotID.CompareTo(b.slotID);
                });

                helpPanel = Utility.FindChild(container, "EditBattleChatHelpPanel");
            }
            // Runs on every Init; the reposition callback clears itself after its first call.
            compScroll.ResetPositionPlus(compGrid, string.Empty, () => {
                compGrid.onReposition = null;
            });

            // Each open starts with the help panel hidden.
            CloseHelpPanel();

            NGUIBridge.ChangeActive(container, "EditBattleChatMaskPanel", false);
        }

        private GameObject MakeItem(SimpleChatMaster master, GameObject parent, SimpleChatDragSurface slot = null)
        {
            GameObject instanceObj = NGUITools.AddChild(parent, itemPrefab);
            instanceObj.name = "EditBattleChatButton" + master.id;
            SimpleChatDragItem chatDragItem = instanceObj.GetComponent<SimpleChatDragItem>() ?? instanceObj.AddComponent<SimpleChatDragItem>();
            chatDragItem.chatId = master.id;
            // Setting dragSlot also sizes the entry to the slot's widget and turns off cloning
            // when a slot is given.
            chatDragItem.dragSlot = slot;
            NGUIBridge.ChangeLabel(instanceObj.gameObject, "Label", LocalizeManager.Get(master.text_label));
            return instanceObj;
        }

        public List<SimpleChatDragItem> GetChatItemInSlot()
        {
            var dragInfos = new List<SimpleChatDragItem>();

            foreach (var slot in dragSlots) {
                // Takes the first drag item under each slot, in slot order; empty slots add
                // nothing.
                var drag = slot.GetComponentInChildren<SimpleChatDragItem>();
                if (drag != null) {
                    dragInfos.Add(drag);
                }
            }
            return dragInfos;
        }

        /// <summary>
        /// ヘルプ表示
        /// </summary>
        public void OpenHelpPanel()
        {
            // Each help method does nothing when the panel was not found.
            if (helpPanel != null) {
                helpPanel.SetActive(true);
                NGUIBridge.PlayChildUITween(helpPanel);
            }
        }

        /// <summary>
        /// ヘルプ非表示
        /// </summary>
        public void CloseHelpPanel()
        {
            if (helpPanel != null) {
                helpPanel.SetActive(false);
            }
        }

        /// <summary>
        /// ヘルプが表示されているかどうかを返す
        /// </summary>
        public bool IsOpenHelpPanel()
        {
            return helpPanel != null ? helpPanel.activeSelf : false;
        }
    }
}
