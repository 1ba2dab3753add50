/*
 * Fills the present tab of the message box: for each present header in the fetched list it adds a
 * grid row, sets the row up and keeps the row's item component so its new mark can be cleared
 * later. Showing a detail casts the header to a present header, fills the detail panel, swaps the
 * list panel for the detail panel and records that panel with the container manager. It then marks
 * the present as read locally and sends a read request whose result is ignored. The base class
 * supplies the grid, the paging and the fetched response this class reads from.
 */
using System;
using System.Collections.Generic;
using GameServer.Protocol;
using UnityEngine;
using TALDAREN.Logic;

public class BrisanixMessageContainerPresentHeader : BrisanixMessageContainerSectionLeaderHeader
{
    /// <summary>
    /// Holds only rows built from non-null headers; ShowDetail searches it by id, and ClearItems
    /// empties it together with the base row list.
    /// </summary>
    private List<BrisanixMessageContainerItem> messageItems = new List<BrisanixMessageContainerItem>();

    public BrisanixMessageContainerPresentHeader()
    {
    }

    public override void AddItem(MessagesList.Header header)
    {
        // A row is added to the grid even for a null header, but only non-null headers get set up
        // and tracked in messageItems.
        var gameObject = this.CommonAddItem();
        if (header != null)
        {
            // SendMessage calls a method named Setup on every component of the row; the cast
            // throws for a header that is not a present header.
            gameObject.SendMessage("Setup", (MessagesList.PresentHeader)header);
            BrisanixMessageContainerItem messageItem = gameObject.GetComponent<BrisanixMessageContainerItem>();
            this.messageItems.Add(messageItem);
        }
        // The coroutine waits one frame before recalculating the scrollbars, so the grid's pending
        // reposition has a frame to run.
        StartCoroutine("UpdateScrollBar");
    }

    public override void ClearItems()
    {
        // Emptied before the base call destroys the row objects, so no references to destroyed
        // components remain here.
        this.messageItems.Clear();
        base.ClearItems();
    }

    protected override MessagesList.Header[] GetHeader()
    {
        // Reads the list fetched by the base class, so current must be non-null when this is
        // called.
        return current.present_list.ToArray();
    }

    protected override int NextCount()
    {
        return (current.next_counts.present);
    }

    protected override int? PageCount()
    {
        // Returning null makes the base class skip the page-info update and refuse to move to a
        // later page.
        if (current == null || current.page_counts == null) {
            return null;
        } else {
            return current.page_counts.present;
        }
    }

    public override void ShowDetail(MessagesList.Header header)
    {
        // The cast throws for any header that is not a present header.
        MessagesList.PresentHeader ph = (MessagesList.PresentHeader)header;
        BrisanixMessageContainerPresentDetail detailComponent = this.detailObject.GetComponent<BrisanixMessageContainerPresentDetail>();
        detailComponent.Setup(ph);
        this.headerObject.SetActive(false);
        this.detailObject.SetActive(true);
        BrisanixMessageContainerManager.instance.showingDetailBox = this.detailObject;

        // NEWを解除
        ph.is_new = false;
        int i = 0;
        // Every row whose id matches loses its new mark, which is element 1 of its newMark array.
        for (int c = this.messageItems.Count; i < c; i++) {
            BrisanixMessageContainerItem messageItem = this.messageItems[i];
            if (ph.id == messageItem.id) {
                messageItem.newMark[1].SetActive(false);
            }
        }

        // 既読APIを投げる
        GameServer.Protocol.MessagesRead.Request request = new GameServer.Protocol.MessagesRead.Request();
        request.id = ph.id;
        // The value 2 is what this tab sends for presents.
        request.type = 2;
        AsyncCallback<GameServer.Protocol.MessagesRead.Response> shared_cbm = delegate(GameServer.Protocol.MessagesRead.Response response, AsyncRequestError err) {
            //あまり重要な処理ではないので失敗しても無視
            return;
        };
        // Nothing waits on this call; the detail is already on screen and the callback ignores
        // both result and error.
        BrisanixServiceManager.service.gsConnection.MessagesRead(request, new AsyncCallback<GameServer.Protocol.MessagesRead.Response>(shared_cbm));
    }
}
