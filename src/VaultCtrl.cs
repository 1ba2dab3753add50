/*
 * Drives a vault's fill animation from how full its stock is. The clip is frozen at speed 0 and
 * its time is set directly to a whole value from 0 to 3. Exec refreshes it every second once
 * OnCreated has found the animation. Unit types other than mana or gold vaults remove the
 * component. Preview mode pins the clip at its full time.
 */
using UnityEngine;

public class VaultCtrl : MonoBehaviour
{
    private const float AnimationTimeFull = 3f;

    private Animation anim;

    private IUnit unit;

    private bool isPreview;

    private bool GetResourceType(BrisanixUnitTypes type, out TALDAREN.ResourceType resType)
    {
        switch (type)
        {
            case BrisanixUnitTypes.ManaVault:
                resType = TALDAREN.ResourceType.Mana;
                return true;
            case BrisanixUnitTypes.GoldVault:
                resType = TALDAREN.ResourceType.Gold;
                return true;
            default:
                resType = (TALDAREN.ResourceType)0;
                return false;
        }
    }

    public void Start()
    {
        StartCoroutine(Exec());
    }

    public void OnCreated()
    {
        anim = GetComponentInChildren<Animation>();
        unit = (base.gameObject.GetComponent(typeof(IUnit)) as IUnit);
        TALDAREN.ResourceType resType;
        if (!GetResourceType((BrisanixUnitTypes)unit.unitType, out resType))
        {
            Object.Destroy(this);
        }
        else if (anim != null)
        {
            // Speed 0 stops playback, so the clip shows only the frame set by time, and Sample
            // applies that frame at once.
            AnimationState animationState = anim[anim.clip.name];
            animationState.speed = 0f;
            anim.Play();
            AnimationUpdate();
            anim.Sample();
        }
    }

    public void OnUpgraded()
    {
        OnCreated();
    }

    private void OnUnitStart(int unitType)
    {
        TALDAREN.ResourceType resType;
        if (!GetResourceType((BrisanixUnitTypes)unitType, out resType))
        {
            Object.Destroy(this);
        }
        else
        {
            AnimationUpdate();
        }
    }

    private System.Collections.IEnumerator Exec()
    {
        while (true)
        {
            if (anim != null)
            {
                AnimationUpdate();
            }
            yield return new WaitForSeconds(1f);
        }
    }

    private void AnimationUpdate()
    {
        if (isPreview)
        {
            // Preview shows time 3, the value the stock ratio maps to when full, without reading
            // any unit.
            anim[anim.clip.name].time = 3f;
            return;
        }
        TALDAREN.ResourceType resType;
        if (GetResourceType((BrisanixUnitTypes)unit.unitType, out resType))
        {
            float stockCapacityRatio = unit.GetStockCapacityRatio(resType);
            // The ratio is multiplied by 3, clamped to 0–3, raised by 0.01 and floored, giving 0,
            // 1, 2 or 3. The 0.01 lets a value just under a whole number reach it. Example: a
            // ratio of 0.5 gives 1.5, floored to 1. A ratio of 0.9999 gives 2.9997 + 0.01 =
            // 3.0097, floored to 3.
            float time = Mathf.Floor(Mathf.Clamp(stockCapacityRatio * 3f, 0f, 3f) + 0.01f);
            anim[anim.clip.name].time = time;
        }
    }

    public void SetPreviewCondition()
    {
        isPreview = true;
    }
}
