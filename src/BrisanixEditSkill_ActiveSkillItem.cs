/*
 * Handles drag and drop of one skill icon between a skill list and numbered skill slots. It
 * equips, swaps or unequips skills by calling the singleton
 * BrisanixEditSkill_EditSkillPage2Controller. A drop is placed by cloning the icon under the
 * target BrisanixEditSkill_DragSkillSurface and destroying the dragged object. If the drop fails,
 * the icon is returned to where it came from. isEquip chooses the branch taken on release. Every
 * release ends with SkillDragFinished, whatever the outcome.
 */
using System;
using UnityEngine;

public class BrisanixEditSkill_ActiveSkillItem : UIDragDropItem
{
    /// <summary>
    /// World-space distance from the drag start beyond which a failed drop of an equipped icon
    /// unequips it instead of snapping it back.
    /// </summary>
    private const float unequipDistance = 0.3f;
    private UISprite compDisableSprite;

    [HideInInspector]
    public int skillID;

    [HideInInspector]
    public MyPageDeckController.DeckLabel deckID;

    [HideInInspector]
    public bool isBossUsable;

    [HideInInspector]
    public bool isEquip;

    private bool forceIsDisableDrag;

    private static Action<string> cbs;

    private Vector3 dragStartPos = default(Vector3);

    /// <summary>
    /// Every icon object gets this name, so FindChild can find the icon that already sits in a
    /// slot.
    /// </summary>
    private static readonly string SKILL_SLOT_ITEM_NAME = "BrisanixEditSkill_ActiveSkillItem";

    /// <summary>
    /// False only for a Defence deck with a skill that is not boss-usable. Such a skill shows its
    /// disable sprite and cannot be dropped into a slot.
    /// </summary>
    private bool isSettable
    {
        get
        {
            return deckID != MyPageDeckController.DeckLabel.Defence || isBossUsable;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        base.gameObject.name = SKILL_SLOT_ITEM_NAME;
        compDisableSprite = TALDAREN.Utility.FindComponentAll<UISprite>(base.gameObject, "DisableSprite");
    }

    /// <summary>
    /// forceIsDisableDrag overrides the argument. A disabled item also gets isEquip set to true, so
    /// a drop from it takes the equipped branch.
    /// </summary>
    public void changeDragAble(bool isEnable)
    {
        if (forceIsDisableDrag)
        {
            isEnable = false;
        }
        if (!isEnable)
        {
            compDisableSprite.gameObject.SetActive(true);
            UIDragDropItem dragItem = GetComponent<UIDragDropItem>();
            dragItem.enabled = false;
            isEquip = true;
        }
        else
        {
            // The item can be dragged but still looks greyed out when the current deck cannot use
            // the skill.
            compDisableSprite.gameObject.SetActive(!isSettable);
            UIDragDropItem dragItem = GetComponent<UIDragDropItem>();
            dragItem.enabled = true;
            isEquip = false;
        }
    }

    protected override void OnDragDropStart()
    {
        base.OnDragDropStart();
        dragStartPos = base.transform.position;
        TALDAREN.SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.SkillDragStart(skillID);
    }

    protected override void OnDragDropMove(Vector2 delta)
    {
        base.OnDragDropMove(delta);
    }

    /// <summary>
    /// A true flag means nothing was placed. SetSkillSlot returns false only after it has cloned or
    /// unequipped the icon and destroyed the dragged object.
    /// </summary>
    protected override void OnDragDropRelease(GameObject surface)
    {
        bool flag = false;
        if (!isEquip)
        {
            flag = true;
            if (surface != null)
            {
                BrisanixEditSkill_DragSkillSurface dragSurface = surface.GetComponent<BrisanixEditSkill_DragSkillSurface>();
                // List items ignore Remove surfaces, so dropping one there counts as a failed
                // drop.
                if (dragSurface != null && dragSurface.type != BrisanixEditSkill_DragSkillSurface.Type.Remove)
                {
                    flag = SetSkillSlot(surface, dragSurface);
                }
            }
            if (flag)
            {
                base.OnDragDropRelease(surface);
                TALDAREN.SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.OnSkillSlotDropFailed(skillID);
            }
        }
        else
        {
            flag = true;
            if (surface != null)
            {
                BrisanixEditSkill_DragSkillSurface dragSurface = surface.GetComponent<BrisanixEditSkill_DragSkillSurface>();
                if (dragSurface != null)
                {
                    flag = SetSkillSlot(surface, dragSurface);
                }
            }
            if (flag)
            {
                // Example: an equipped icon released 0.5 units from its start over no slot exceeds
                // 0.3, so it is unequipped and destroyed. At 0.1 it is put back at the centre of
                // its slot.
                float dragDistance = Vector3.Distance(mTrans.position, dragStartPos);
                if (dragDistance > unequipDistance)
                {
                    isEquip = false;
                    // mParent is the base-class parent, i.e. the slot the equipped icon was
                    // dragged out of.
                    BrisanixEditSkill_DragSkillSurface parentSurface = mParent.GetComponent<BrisanixEditSkill_DragSkillSurface>();
                    TALDAREN.SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.UnequipSkill(parentSurface.slotID);
                    UnityEngine.Object.Destroy(base.gameObject);
                }
                else
                {
                    base.OnDragDropRelease(surface);
                    base.transform.localPosition = Vector3.zero;
                }
            }
        }
        // Unity destroys objects at the end of the frame, so this call still runs after the
        // Destroy above.
        TALDAREN.SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.SkillDragFinished(skillID);
    }

    /// <summary>
    /// Returns true when nothing changed, so the caller returns the icon to its place. Returns
    /// false after the dragged object has been destroyed.
    /// </summary>
    private bool SetSkillSlot(GameObject surface, BrisanixEditSkill_DragSkillSurface compSurface)
    {
        if (!isSettable)
        {
            BrisanixConfirmDialogS dialog = new BrisanixConfirmDialogS(TALDAREN.LocalizeManager.Get("AboutUser_020_001"), TALDAREN.LocalizeManager.Get("AboutUser_020_002"), null);
            TALDAREN.SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.StartCoroutine(TALDAREN.SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(dialog, false, delegate
			{
            }));
            return true;
        }
        if (!isEquip)
        {
            // When the controller returns true, the icon already in the target slot is removed
            // before the new copy goes in.
            if (TALDAREN.SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.EquipSkillForList(base.gameObject, skillID, compSurface.slotID))
            {
                GameObject oldItem = TALDAREN.Utility.FindChild(surface, SKILL_SLOT_ITEM_NAME);
                UnityEngine.Object.Destroy(oldItem);
            }
            GameObject clone = MakeClone(surface, base.gameObject);
            UISprite cloneSprite = clone.GetComponent<UISprite>();
            // One depth above the slot widget, so the icon draws on top of the slot frame.
            cloneSprite.depth = surface.GetComponent<UIWidget>().depth + 1;
            BrisanixEditSkill_ActiveSkillItem cloneItem = clone.GetComponent<BrisanixEditSkill_ActiveSkillItem>();
            cloneItem.enabled = true;
            // The placed copy must move itself when dragged, not spawn another clone, and it is
            // marked as equipped.
            cloneItem.cloneOnDrag = false;
            cloneItem.restriction = Restriction.None;
            cloneItem.isEquip = true;
        }
        else
        {
            BrisanixEditSkill_DragSkillSurface parentSurface = mParent.GetComponent<BrisanixEditSkill_DragSkillSurface>();
            // Dropping back onto its own slot changes nothing.
            if (parentSurface.slotID == compSurface.slotID)
            {
                return true;
            }
            if (compSurface.type == BrisanixEditSkill_DragSkillSurface.Type.Remove)
            {
                TALDAREN.SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.UnequipSkill(parentSurface.slotID);
            }
            else
            {
                // When the controller returns true, the target slot was occupied. Its icon is
                // copied into the origin slot and the original is destroyed, which swaps the two.
                if (TALDAREN.SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.EquipSkillForSlot(base.gameObject, skillID, compSurface.slotID, parentSurface.slotID))
                {
                    GameObject targetItem = TALDAREN.Utility.FindChild(surface, SKILL_SLOT_ITEM_NAME);
                    MakeClone(mParent.gameObject, targetItem);
                    UnityEngine.Object.Destroy(targetItem);
                }
                MakeClone(surface, base.gameObject);
            }
        }
        UnityEngine.Object.Destroy(base.gameObject);
        return false;
    }

    private GameObject MakeClone(GameObject parent, GameObject child)
    {
        // NGUITools.AddChild instantiates the child under the parent. The name is reset so that
        // later FindChild lookups match.
        GameObject gameObject = NGUITools.AddChild(parent, child);
        gameObject.name = SKILL_SLOT_ITEM_NAME;
        return gameObject;
    }

    /// <summary>
    /// Equipped icons turn off their collider during any skill drag, so a drop reaches the slot
    /// surface beneath rather than the icon.
    /// </summary>
    public void OnSkillDragStart()
    {
        if (isEquip)
        {
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            boxCollider.enabled = false;
        }
    }

    public void OnSkillDragFinished()
    {
        if (isEquip)
        {
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            boxCollider.enabled = true;
        }
    }

    public void ForceIsDisableDrag(bool isDisable)
    {
        forceIsDisableDrag = isDisable;
    }
}
