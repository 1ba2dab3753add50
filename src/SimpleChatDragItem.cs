/*
 * Makes a simple-chat entry draggable between the list and the slots. An entry without a slot is a
 * list entry: when dragged it greys itself out and a clone is dragged, and the clone links back to
 * a list entry with the same chat id as its origin. Dropping on a slot replaces any entry already
 * there, either copying that entry into the dragged item's previous slot or re-enabling its list
 * origin; dropping elsewhere disables the item and re-enables its origin. A static helper stops
 * other drags in progress.
 */
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

/// <summary>
/// 簡単チャットのドラッグコンポーネント
/// </summary>
[AddComponentMenu("UI/Draggable Item")]
public class SimpleChatDragItem : UIDragDropItem
{
    /// <summary>
    /// Master id of the chat; also matched when finding a list origin and when deciding which drags
    /// StopDraggingInventoryItems spares.
    /// </summary>
    public int chatId;

    /// <summary>
    /// ドラッグ元
    /// </summary>
    public SimpleChatDragItem origin { get; set; }

    private SimpleChatDragSurface _dragSlot;

    /// <summary>
    /// ドロップ先
    /// </summary>
    public SimpleChatDragSurface dragSlot
    {
        get
        {
            return _dragSlot;
        }
        set
        {
            // Resizes to the slot's widget only on a change from no slot to a slot.
            if (_dragSlot == null && value != null && value != null) {
                var widget = value.GetComponent<UIWidget>();
                if (widget != null) {
                    this.sprite.width = widget.width;
                    this.sprite.height = widget.height;
                }
            }
            // Items outside a slot clone on drag; slotted items move themselves.
            cloneOnDrag = (value == null);
            _dragSlot = value;
        }
    }

    private UISprite _sprite;
    private UISprite sprite
    {
        get
        {
            // Cached on first use; a UISprite is expected on the same object.
            if (_sprite == null) {
                _sprite = gameObject.GetComponent<UISprite>();
            }
            return _sprite;
        }
    }

    protected override void Start()
    {
        base.Start();
        SetEnableDrag(true);
    }

    /// <summary>
    /// ドラッグの有効設定
    /// </summary>
    public void SetEnableDrag(bool enable)
    {
        // The grey tint mirrors whether the component is enabled.
        sprite.color = (enable) ? Color.white : Color.gray;
        enabled = enable;
    }

    public override void StartDragging()
    {
        // A list entry greys out while its clone is dragged.
        if (cloneOnDrag) {
            SetEnableDrag(false);
        }
        base.StartDragging();

        // Ends other drags, except those with this item's chat id.
        StopDraggingInventoryItems(this);
    }

    protected override void OnDragDropStart()
    {
        // Only an item with neither slot nor origin searches, taking the first other slotless item
        // with the same chat id.
        if (dragSlot == null && origin == null) {
            SimpleChatDragItem[] drags = UnityEngine.Object.FindObjectsOfType<SimpleChatDragItem>();
            foreach (var drag in drags) {
                if (drag != this &&
                    drag.dragSlot == null &&
                    drag.chatId == chatId
                ) {
                    this.origin = drag;
                    break;
                }
            }
        }
        base.OnDragDropStart();
    }

    protected override void OnDragDropRelease(GameObject surface)
    {
        var releaseDragSurface = (surface != null) ? surface.GetComponentInParent<SimpleChatDragSurface>() : null;

        // Reached when dropped on a slot or on anything inside one.
        if (surface != null && releaseDragSurface != null) {
            var other = releaseDragSurface.GetComponentInChildren<SimpleChatDragItem>();
            // An occupied slot is emptied first: the occupant is copied into this item's previous
            // slot if there was one, otherwise its list origin is re-enabled, and the occupant is
            // destroyed either way.
            if (other != null) {
                // スロットが空ではないので、スロットから出て行く側を元の場所に戻す
                if (dragSlot != null) {
                    // 駒としてコピーして戻す
                    var newObj = NGUITools.AddChild(dragSlot.gameObject, other.gameObject);
                    newObj.name = other.gameObject.name;
                    var comp = newObj.GetComponent<SimpleChatDragItem>();
                    comp.dragSlot = this.dragSlot;
                    comp.origin = other.origin;
                } else if (other.origin != null) {
                    other.origin.SetEnableDrag(true);
                }
                GameObject.Destroy(other.gameObject);
            }

            // Assigning the slot stops cloning and, for an item that had no slot, resizes it to
            // the slot.
            dragSlot = releaseDragSurface;
            SetEnableDrag(true);
            BrisanixSoundManager.se.Play(Brisanix.SE.ID_257);
        } else {
            // Outside any slot the item loses its slot and is disabled, and its list origin
            // becomes draggable again.
            dragSlot = null;
            SetEnableDrag(false);
            if (origin != null) {
                origin.SetEnableDrag(true);
            }
        }
        base.OnDragDropRelease(surface);
        // Reset to its parent's origin after the base release.
        this.gameObject.transform.localPosition = Vector3.zero;
    }

    /// <summary>
    /// ドラッグ中のアイテム以外のドラッグを終了させる
    /// </summary>
    public static void StopDraggingInventoryItems(SimpleChatDragItem self = null, GameObject parent = null)
    {
        // Collected into a separate list first, so draggedItems is not enumerated while drags are
        // being stopped.
        var items = new List<UIDragDropItem>(draggedItems.Count);
        foreach (var item in draggedItems) {
            var dragItem = item as SimpleChatDragItem;
            if (dragItem != null) {
                // With no self, every chat drag stops; otherwise drags of self and of any item
                // sharing its chat id continue.
                if (self == null || (dragItem != self && dragItem.chatId != self.chatId)) {
                    items.Add(item);
                }
            }
        }

        foreach (var item in items) {
            item.StopDragging(parent);
        }
    }
}
