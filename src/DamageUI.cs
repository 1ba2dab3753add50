/*
 * Shows floating battle numbers and labels over a status icon: damage values, misses, criticals,
 * HP/MP recovery and condition notices. Each display object comes from DamageEtcUIManager and is
 * reparented and positioned here directly; nothing is instantiated. Damage numbers rotate through
 * the damagePos slots so that hits in quick succession do not overlap. Recovery amounts are summed
 * into per-type tanks, and conditions are queued. Update flushes the tanks and at most one
 * condition on a fixed frame interval. Every public entry point does nothing unless the attached
 * StatusIconCtrl exists and reports itself visible.
 */
using UnityEngine;
using System.Collections.Generic;

public class DamageUI : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so the null check at the top of every Set/Show method also makes calls
    /// that arrive before Start return early instead of touching the still-unassigned arrays and
    /// manager.
    /// </summary>
    private StatusIconCtrl iconCtrl;
    public enum RecoverUIType
    {
        HP,
        MP
    }

    /// <summary>
    /// One slot per simultaneous damage number; its length also sizes createdObject and sets the
    /// wrap point for currentIndex.
    /// </summary>
    public Transform[] damagePos;

    public Transform recoverValuePos;

    private GameObject[] createdObject;

    /// <summary>
    /// Next damagePos slot to use, always in 0..damagePos.Length-1 after UpdateCurrent.
    /// </summary>
    private int currentIndex;

    private DamageEtcUIManager damageUIManagerCashe;

    /// <summary>
    /// FIFO of condition ids waiting to be shown, drained one per flush interval by UpdateUITank.
    /// </summary>
    private List<int> conditionList = new List<int>();

    /// <summary>
    /// HP recovery summed since the last flush; shown as a single number and then zeroed.
    /// </summary>
    private int recoverHPTank;

    private int recoverMPTank;

    private int tankFrameCount;

    private int recoverHPTankFrameCount;

	// Use this for initialization
	void Start ()
    {
        this.iconCtrl = base.GetComponent<StatusIconCtrl>();
        // Sized from damagePos so createdObject[currentIndex] and damagePos[currentIndex] always
        // index the same slot.
        this.createdObject = new GameObject[this.damagePos.Length];
        this.damageUIManagerCashe = DamageEtcUIManager.instance;
        this.currentIndex = 0;
	}

    void OnDestroy()
    {
        this.conditionList.Clear();
    }

	// Update is called once per frame
	void Update ()
    {
        this.UpdateUITank();
	}

    public void SetMissPanel()
    {
        if ((iconCtrl == null) || (!iconCtrl.IsVisible()))
        {
            return;
        }

        // The returned object is used as is and is attached under this icon, placed at the shared
        // recover/label position.
        GameObject target = this.damageUIManagerCashe.GetMissPrefab();
        if (target == null)
        {
            return;
        }
        GameObject created = target;
        created.transform.SetParent(this.transform);
        created.transform.localScale = Vector3.one;
        created.transform.localPosition = this.recoverValuePos.localPosition;
    }

    /// <summary>
    /// Gradient variant: takes a damage object, optionally adds a critical label first, places the
    /// number at the current slot, then advances the slot.
    /// </summary>
    public void SetDamagePanel(int damage, bool isCritical, Color topColor, Color bottomColor)
    {
        if ((iconCtrl == null) || (!iconCtrl.IsVisible()))
        {
            return;
        }

        GameObject target = this.damageUIManagerCashe.GetDamagePrefab();
        if (target == null)
        {
            return;
        }

        if (isCritical)
        {
            // SetCritical runs its own visibility and null checks, so a missing critical object
            // does not stop the damage number itself.
            this.SetCritical();
        }

        this.createdObject[this.currentIndex] = target;

        this.createdObject[this.currentIndex].transform.SetParent(this.transform);
        this.createdObject[this.currentIndex].transform.localScale = Vector3.one;
        // The local position is copied from the slot's Transform. With three slots, successive
        // hits land at slots 0, 1, 2, then 0 again.
        this.createdObject[this.currentIndex].transform.localPosition = this.damagePos[this.currentIndex].localPosition;

        DamageValueUI valueUI = this.createdObject[this.currentIndex].GetComponent<DamageValueUI>();
        valueUI.SetDamageInfo(damage, topColor, bottomColor);

        this.UpdateCurrent();
    }

    /// <summary>
    /// Single-colour variant; scaleFlag is passed through so DamageValueUI can enlarge the text by
    /// its giveScale.
    /// </summary>
    public void SetDamagePanel(int damage, bool isCritical,Color fontcolor,bool scaleFlag = false)
    {
        if ((iconCtrl == null) || (!iconCtrl.IsVisible()))
        {
            return;
        }

        GameObject target = this.damageUIManagerCashe.GetDamagePrefab();
        if (target == null)
        {
            return;
        }

        if (isCritical)
        {
            this.SetCritical();
        }

        this.createdObject[this.currentIndex] = target;

        this.createdObject[this.currentIndex].transform.SetParent(this.transform);
        this.createdObject[this.currentIndex].transform.localScale = Vector3.one;
        this.createdObject[this.currentIndex].transform.localPosition = this.damagePos[this.currentIndex].localPosition;

        DamageValueUI valueUI = this.createdObject[this.currentIndex].GetComponent<DamageValueUI>();
        valueUI.SetDamageInfo(damage, fontcolor,scaleFlag);

        this.UpdateCurrent();
    }

    /// <summary>
    /// Places a critical label at recoverValuePos. It is called by the damage methods before the
    /// number is placed and can also be called on its own.
    /// </summary>
    public void SetCritical()
    {
        if ((iconCtrl == null) || (!iconCtrl.IsVisible()))
        {
            return;
        }

        GameObject target = this.damageUIManagerCashe.GetCriticalPrefab();
        
        if (target == null)
        {
            return;
        }

        GameObject created = target;
        
        created.transform.SetParent(this.transform);
        created.transform.localScale = Vector3.one;
        created.transform.localPosition = this.recoverValuePos.localPosition;
    }

    /// <summary>
    /// Same as the gradient variant, plus an outline colour applied after the gradient has been
    /// set.
    /// </summary>
    public void SetDamagePanel(int damage, bool isCritical, Color topColor, Color bottomColor, Color outLineColor)
    {
        if ((iconCtrl == null) || (!iconCtrl.IsVisible()))
        {
            return;
        }

        GameObject target = this.damageUIManagerCashe.GetDamagePrefab();
        if (target == null)
        {
            return;
        }

        if (isCritical)
        {
            this.SetCritical();
        }

        this.createdObject[this.currentIndex] = target;

        this.createdObject[this.currentIndex].transform.SetParent(this.transform);
        this.createdObject[this.currentIndex].transform.localScale = Vector3.one;
        this.createdObject[this.currentIndex].transform.localPosition = this.damagePos[this.currentIndex].localPosition;

        DamageValueUI valueUI = this.createdObject[this.currentIndex].GetComponent<DamageValueUI>();
        valueUI.SetDamageInfo(damage, topColor, bottomColor);
        valueUI.ChangeOutLineColor(outLineColor);

        this.UpdateCurrent();
    }

    /// <summary>
    /// Nothing is shown here. The amount is only accumulated, so heals of 30 and 20 within one
    /// interval appear as a single 50 when UpdateUITank flushes.
    /// </summary>
    public void SetRecoverPanel(int damage, RecoverUIType type)
    {
        if ((iconCtrl == null) || (!iconCtrl.IsVisible()))
        {
            return;
        }
        if (type == RecoverUIType.HP)
        {
            this.recoverHPTank += damage;
        }
        else
        {
            this.recoverMPTank += damage;
        }
    }

    /// <summary>
    /// Places a recovery object immediately and passes it the amount to format; UpdateUITank calls
    /// this with the summed HP tank.
    /// </summary>
    public void ShowRecoverHP(int damage)
    {
        if ((iconCtrl == null) || (!iconCtrl.IsVisible()))
        {
            return;
        }
        GameObject created = null;
        GameObject target = this.damageUIManagerCashe.GetRecoverHPPrefab();
        if (target != null)
        {
            created = target;
            created.transform.SetParent(this.transform);
            created.transform.localPosition = this.recoverValuePos.localPosition;
            created.transform.localScale = Vector3.one;

            RecoverValueUI recoverUI = created.GetComponent<RecoverValueUI>();

            recoverUI.SetRecoverInfo(damage);
        }
    }

    public void ShowRecoverMP(int recover)
    {
        if ((iconCtrl == null) || (!iconCtrl.IsVisible()))
        {
            return;
        }

        GameObject created = null;

        GameObject target = this.damageUIManagerCashe.GetRecoverMPPrefab();
        if (target != null)
        {
            created = target;
            created.transform.SetParent(this.transform);
            created.transform.localPosition = this.recoverValuePos.localPosition;
            created.transform.localScale = Vector3.one;

            RecoverValueUI recoverUI = created.GetComponent<RecoverValueUI>();
            recoverUI.SetRecoverInfo(recover);
        }
    }

    /// <summary>
    /// Counts frames and flushes when the counter exceeds
    /// BattleParams.instance.recoverMPValueFrame. With a value of 10, a flush happens on every 11th
    /// frame. One flush shows the HP total and the MP total if they are positive, plus the oldest
    /// queued condition.
    /// </summary>
    private void UpdateUITank()
    {
        this.recoverHPTankFrameCount++;
        if (this.recoverHPTankFrameCount > BattleParams.instance.recoverMPValueFrame)
        {
            this.recoverHPTankFrameCount = 0;

            if (this.recoverHPTank > 0)
            {
                this.ShowRecoverHP(this.recoverHPTank);
                // The tank is cleared even if ShowRecoverHP returned early because the icon was
                // hidden, so that amount is dropped rather than carried over.
                this.recoverHPTank = 0;
            }
            if (this.recoverMPTank > 0)
            {
                this.ShowRecoverMP(this.recoverMPTank);
                this.recoverMPTank = 0;
            }
            if (this.conditionList.Count > 0)
            {
                // Only one condition per interval, so several conditions added together appear one
                // after another.
                this.ShowCondition(this.conditionList[0]);
                this.conditionList.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Queues instead of showing at once; UpdateUITank pops one id per flush.
    /// </summary>
    public void SetConditionPanel(int condition)
    {
        if ((iconCtrl == null) || (!iconCtrl.IsVisible()))
        {
            return;
        }
        this.conditionList.Add(condition);
    }

    public void ShowCondition(int condition)
    {
        if ((iconCtrl == null) || (!iconCtrl.IsVisible()))
        {
            return;
        }

        GameObject target = this.damageUIManagerCashe.GetConditionPrefab();
        if (target == null)
        {
            return;
        }

        GameObject created = target;
        created.transform.SetParent(this.transform);
        created.transform.localScale = Vector3.one;
        created.transform.localPosition = this.recoverValuePos.localPosition;

        ConditionUI condUI = created.GetComponent<ConditionUI>();
        condUI.SetConditionInfo(condition);
    }

    /// <summary>
    /// Wraps to 0 at damagePos.Length. With a length of 3 the sequence is 0 → 1 → 2 → 0.
    /// </summary>
    private void UpdateCurrent()
    {
        this.currentIndex++;
        if (this.currentIndex >= this.damagePos.Length)
        {
            this.currentIndex = 0;
        }
    }

    private bool CheckInstance()
    {
        for (int i = 0; i < this.damagePos.Length; i++)
        {
            if (this.createdObject[i] != null)
            {
                return true;
            }
        }
        return false;
    }
}
