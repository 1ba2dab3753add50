/*
 * Drives one tab of the message box: Reflesh clears the rows, shows the list panel and starts a
 * coroutine that requests the current page, waits for the callback, then builds rows and updates
 * page info and badges. Subclasses decide which header array and counts to read from the shared
 * response and how each row is set up and shown in detail. Rows live in items, which Update polls
 * every frame to toggle the empty-list sprite. IncrementPage and DecrementPage only move nowPage;
 * a later Reflesh is needed to load that page.
 */
using System;
using System.Collections.Generic;
using GameServer.Protocol;
using UnityEngine;
using System.Collections;
using Worker;

public abstract class BrisanixMessageContainerSectionLeaderHeader : MonoBehaviour
{
    public UISprite noItemSprite;
    public UIScrollView scrollArea;
    public GameObject gridObject;
    public UIDragScrollView scrollItem;
    public UIDragScrollView scrollPageItem;
    public GameObject headerObject;
    public GameObject detailObject;
    public BrisanixMessageContainerPageItemContainer pageInfoContainer;
    /// <summary>
    /// One-based page; DecrementPage keeps it at 1 or above, and IncrementPage raises it only while
    /// it is below the page count.
    /// </summary>
    public int nowPage = 1;
    protected List<GameObject> items = new List<GameObject>();
    /// <summary>
    /// Latest list response, shared with subclasses that read their tab's headers and counts from
    /// it.
    /// </summary>
    protected MessagesList.Response current;

    protected BrisanixMessageContainerSectionLeaderHeader()
    {
    }

    /// <summary>
    /// Taken from master constants in Start; stays 0 when the constants are not loaded yet.
    /// </summary>
    protected int contentsPerPage { get; private set; }

    public bool loaded { get; set; }
    /// <summary>
    /// Set in Awake, so whichever header object wakes last is the one kept.
    /// </summary>
    public static BrisanixMessageContainerSectionLeaderHeader instance { get; private set; }

    protected virtual void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    protected virtual void Start()
    {
        scrollArea.ResetPosition();
        if (WorkerMasterData.instance.constants != null) {
            this.contentsPerPage = WorkerMasterData.instance.constants.message_box_per_page;
        }
    }

    // Update is called once per frame
    protected virtual void Update()
    {
        // Toggles only the sprite component; whether its object is active is set separately by
        // Reflesh and UpdateList.
        if (items.Count == 0) {
            noItemSprite.enabled = true;
        } else {
            noItemSprite.enabled = false;
        }
    }

    public void AddItem()
    {
        // Passes null, which the subclass override receives as a row with no header.
        this.AddItem(null);
    }

    public abstract void AddItem(MessagesList.Header header);

    protected abstract MessagesList.Header[] GetHeader();

    protected GameObject CommonAddItem()
    {
        // Instantiates the row template under the grid and flags the grid to reposition; the
        // caller sets the row up.
        GameObject obj = NGUITools.AddChild (gridObject, scrollItem.gameObject);
        UIGrid grid = gridObject.GetComponent<UIGrid>();
        grid.repositionNow = true;
        items.Add(obj);
        return obj;
    }

    [Obsolete("グリッド内の上部にPrev、下部にNextのボタンを設置する旧式のページ遷移アイテム")]
    public void AddPageItem(bool isNextPage, int num)
    {
        GameObject obj = NGUITools.AddChild (gridObject, scrollPageItem.gameObject);
        UIGrid grid = gridObject.GetComponent<UIGrid>();
        grid.repositionNow = true;
        items.Add(obj);
        var pi = obj.GetComponent<BrisanixMessageContainerPageItem>();
        pi.Setup(isNextPage, num);
        StartCoroutine("UpdateScrollBar");
    }

    public virtual void ClearItems()
    {
        foreach (var it in items) {
            UnityEngine.Object.Destroy(it);
        }
        items.Clear();
    }

    /// <summary>
    /// Recalculates the scrollbars one frame later, after the changes made in the current frame.
    /// </summary>
    IEnumerator UpdateScrollBar()
    {
        yield return null;
        scrollArea.UpdateScrollbars(true);
        yield break;
    }

    private IEnumerator UpdateList(int page)
    {
        // Set by the callback to release the wait loop below.
        bool isDone = false;

        BrisanixGameSystemManager.instance.StartLoadSpinner();

        var request = new GameServer.Protocol.MessagesList.Request();
        request.page = page;
        AsyncCallback<MessagesList.Response> shared_cbm = delegate(MessagesList.Response response, AsyncRequestError err) {
            // The response is stored even on error; a null response ends the load early below.
            current = response;
            isDone = true;
            return;
        };
        // The callback fills current; the loop then polls once per frame until it has run.
        BrisanixServiceManager.service.gsConnection.MessagesList(request, new AsyncCallback<MessagesList.Response>(shared_cbm));
        while (isDone == false) {
            yield return null;
        }

        // Even on a null response the load ends as loaded, with the empty sprite object shown and
        // the spinner stopped.
        if (current == null) {
            noItemSprite.gameObject.SetActive(true);
            BrisanixGameSystemManager.instance.StopLoadSpinner();
            this.loaded = true;
            yield break;
        }

        UpdatePageInfo();

        // Rows are appended to whatever items already holds, so callers clear first, as Reflesh
        // does.
        MessagesList.Header[] headers = GetHeader();
        if (headers.Length > 0) {
            foreach (MessagesList.Header header in headers) {
                this.AddItem(header);
            }
            noItemSprite.enabled = false;
        }
        // Badge counts for all three tabs come from this tab's response.
        BrisanixMessageContainerManager.instance.UpdateBadge(current.new_counts.news, current.new_counts.present, current.new_counts.message);
        // Waits a frame so the new rows are in place before the scroll position is reset.
        yield return null;
        scrollArea.ResetPosition();

        if (headers.Length == 0) {
            noItemSprite.gameObject.SetActive(true);
        }
        BrisanixGameSystemManager.instance.StopLoadSpinner();
        this.loaded = true;
    }

	/// <summary>
	/// Entry point for loading nowPage: hides the empty sprite object and the detail panel, shows
	/// the list panel, then starts the fetch coroutine.
	/// </summary>
	public void Reflesh()
    {
        noItemSprite.gameObject.SetActive(false);
        this.ClearItems();
        detailObject.SetActive(false);
        headerObject.SetActive(true);

        StartCoroutine(this.UpdateList(nowPage));
    }

    public void UpdatePageInfo()
    {
        int? pc = PageCount();
        if (pc.HasValue) {
            pageInfoContainer.UpdatePageInfo(nowPage, pc.Value);
        }
    }

    abstract protected int NextCount();

    abstract protected int? PageCount();

    public void IncrementPage()
    {
        int? pc = PageCount();
        // A null page count blocks advancing; with 3 pages, page 3 stays 3.
        if (pc.HasValue && nowPage < pc.Value) {
            ++nowPage;
        }
    }

    public void DecrementPage()
    {
        // Page 1 is the floor.
        if (nowPage > 1) {
            --nowPage;
        }
    }

    public abstract void ShowDetail(MessagesList.Header header);

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }
}
