/*
 * Shows one skill icon and its equip, lock, disable and level markers. Press and click events are
 * passed to the page controller. Child widgets are found by name in Awake. UpdateInfo sets the
 * static look, and PlayUnlockTween and StopUnlockTween run or cancel the unlock effect on the same
 * cached tweeners.
 */
using UnityEngine;

public class BrisanixEditSkill_SkillInfo : MonoBehaviour
{
    private UISprite compIconSprite;

    private UILabel compLvLabel;

    private UISprite compEquipMark;

    private UISprite compDisableSprite;

    private UISprite compLockMark;

    private GameObject goUnlockTween;

    private GameObject goUnlockAndLvUpTween;

    private UITweener[] compTweens;

    [HideInInspector]
    public SkillMaster masterInfo;

    private void Awake()
    {
        compIconSprite = GetComponent<UISprite>();
        compLvLabel = TALDAREN.Utility.GetComponentDeep<UILabel>(base.gameObject, "LvLabel");
        compEquipMark = TALDAREN.Utility.FindComponentAll<UISprite>(base.gameObject, "EquipSprite");
        compDisableSprite = TALDAREN.Utility.FindComponentAll<UISprite>(base.gameObject, "DisableSprite");
        compLockMark = TALDAREN.Utility.FindComponentAll<UISprite>(base.gameObject, "Skl_LockSprite");
        goUnlockTween = TALDAREN.Utility.FindChild(base.gameObject, "Skl_Lock2Sprite");
        goUnlockAndLvUpTween = TALDAREN.Utility.FindChild(base.gameObject, "UnlockLightContainer");
        // The unlock effects start hidden and all tweeners start stopped. Passing true to
        // GetComponentsInChildren also collects tweeners under inactive children.
        goUnlockTween.SetActive(false);
        goUnlockAndLvUpTween.SetActive(false);
        compTweens = base.gameObject.GetComponentsInChildren<UITweener>(true);
        UITweener[] array = compTweens;
        foreach (UITweener uITweener in array)
        {
            uITweener.enabled = false;
        }
    }

    /// <summary>
    /// Selection fires on press-down, before the click event that OnClick forwards.
    /// </summary>
    private void OnPress(bool isDown)
    {
        if (isDown)
        {
            TALDAREN.SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.OnSkillItemSelected(this);
        }
    }

    private void OnClick()
    {
        TALDAREN.SingletonMonoBehaviour<BrisanixEditSkill_EditSkillPage2Controller>.instance.OnSkillItemClicked(this);
    }

    public void SetSkillIcon(UIAtlasCache atlasCache)
    {
        BattleMenuUtility.SetSkillIcon(compIconSprite, masterInfo, atlasCache);
    }

    /// <summary>
    /// Outside the list every marker is hidden. In the list, the equip mark shows for equipped
    /// skills and for unlocked passive skills, the lock mark shows while locked, and the disable
    /// sprite shows while equipped. The level label is always hidden.
    /// </summary>
    public void UpdateInfo(bool isInList, bool isEquip, bool isUnlock)
    {
        if (!isInList)
        {
            if (compEquipMark != null)
            {
                compEquipMark.gameObject.SetActive(false);
            }
            if (compLockMark != null)
            {
                compLockMark.gameObject.SetActive(false);
            }
            if (compLvLabel != null)
            {
                compLvLabel.gameObject.SetActive(false);
            }
            if (compDisableSprite != null)
            {
                compDisableSprite.gameObject.SetActive(false);
            }
        }
        else
        {
            if (compEquipMark != null)
            {
                compEquipMark.gameObject.SetActive(isEquip || (masterInfo.skill_type == BrisanixSkillType.Passive && isUnlock));
            }
            if (compLockMark != null)
            {
                compLockMark.gameObject.SetActive(!isUnlock);
            }
            if (compLvLabel != null)
            {
                compLvLabel.gameObject.SetActive(false);
            }
            if (compDisableSprite != null)
            {
                compDisableSprite.gameObject.SetActive(isEquip);
            }
        }
        // Only tweeners on objects active at this point are reset. The effect containers are
        // hidden afterwards, so tweeners under them are reset before they go inactive.
        UITweener[] array = compTweens;
        foreach (UITweener uITweener in array)
        {
            if (uITweener.gameObject.activeInHierarchy)
            {
                uITweener.ResetToBeginning();
                uITweener.enabled = false;
            }
        }
        goUnlockTween.SetActive(false);
        goUnlockAndLvUpTween.SetActive(false);
    }

    /// <summary>
    /// The lock sprite and the lock effect follow lockMark, and the light container is always
    /// shown. These objects are activated first, so their tweeners count as activeInHierarchy and
    /// restart from the beginning.
    /// </summary>
    public void PlayUnlockTween(bool lockMark)
    {
        compLockMark.gameObject.SetActive(lockMark);
        goUnlockTween.SetActive(lockMark);
        goUnlockAndLvUpTween.SetActive(true);
        UITweener[] array = compTweens;
        foreach (UITweener uITweener in array)
        {
            if (uITweener.gameObject.activeInHierarchy)
            {
                uITweener.ResetToBeginning();
                uITweener.PlayForward();
            }
        }
    }

    public void StopUnlockTween()
    {
        goUnlockTween.SetActive(false);
        goUnlockAndLvUpTween.SetActive(false);
        compLockMark.gameObject.SetActive(false);
        // Unlike UpdateInfo, every tweener is reset here, including those under objects that are
        // already inactive.
        UITweener[] array = compTweens;
        foreach (UITweener uITweener in array)
        {
            uITweener.ResetToBeginning();
            uITweener.enabled = false;
        }
    }
}
