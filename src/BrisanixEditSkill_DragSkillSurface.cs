/*
 * Marks a drop target as a skill slot with a slotID, or as the Remove area. Slot colliders are on
 * only while a skill drag is in progress.
 */
using UnityEngine;

public class BrisanixEditSkill_DragSkillSurface : MonoBehaviour
{
    public enum Type
    {
        Slot,
        Remove
    }

    public Type type;

    public int slotID;

    public void OnSkillDragStart()
    {
        // Remove surfaces keep their collider state unchanged.
        if (type == Type.Slot)
        {
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            boxCollider.enabled = true;
        }
    }

    public void OnSkillDragFinished()
    {
        if (type == Type.Slot)
        {
            BoxCollider boxCollider = GetComponent<BoxCollider>();
            boxCollider.enabled = false;
        }
    }
}
