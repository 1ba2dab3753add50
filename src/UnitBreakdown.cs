/*
 * Shows a unit's broken-down state. Start loads a rubble prefab sized to the unit, then runs one
 * of two coroutines. For traps, the coroutine polls the used flag: while the trap is used, the
 * model is swapped for a breakdown effect and rubble, and it is restored once the trap is no
 * longer used. For destroyed non-trap units, the children are hidden behind smoke and rubble until
 * the unit's debriTimeRemain is no longer positive; this component never lowers that value. Each
 * coroutine removes this component when it restores the unit.
 */
using System.Collections;
using UnityEngine;

public class UnitBreakdown : MonoBehaviour
{
    private BrisanixUnit unit;

    public GameObject smorkEffectPrefab;

    public GameObject trapBreakdownEffectPrefab;

    private GameObject smorkEffect;

    private GameObject trapBreakdownEffect;

    private GameObject debriPrefab;

    private GameObject debri;

    private GameObject unitModelRoot;

    /// <summary>
    /// Lower and upper bounds of the random rubble time that Start gives to used or destroyed
    /// units.
    /// </summary>
    public float debriTimeMin = 12f;

    public float debriTimeMax = 15f;

    private void Start()
    {
        unit = GetComponent<BrisanixUnit>();
        // Rubble is prepared for used or destroyed units and for traps. The other paths below depend on
        // debriPrefab and unitModelRoot being set here.
        if (IsUsed() || unit.IsDestroy() || unit.buildingType == BrisanixBuildingTypes.Traps)
        {
            // Only used or destroyed units get a new rubble time. A trap that is neither keeps its
            // current value.
            if (IsUsed() || unit.IsDestroy())
                unit.debriTimeRemain = Random.Range(debriTimeMin, debriTimeMax);
            // The first child is taken as the model root, which ExecTrap hides and later shows.
            unitModelRoot = unit.transform.GetChild(0).gameObject;
            int xNum;
            int zNum;
            unit.GetUnitSize(out xNum, out zNum);
            // The prefab name comes from the unit's footprint; for example, a 3 by 2 unit loads
            // Buildings/Bld_rubble_3x2_prefab. When that prefab is not in the cache, the 2x2
            // rubble is used.
            string text = string.Format("Buildings/Bld_rubble_{0}x{1}_prefab", xNum, zNum);
            if (debriPrefab == null)
            {
                debriPrefab = AssetsManager.instance.LoadResourceFromCache(text) as GameObject;
                if (debriPrefab == null)
                {
                    text = "Buildings/Bld_rubble_2x2_prefab";
                    debriPrefab = AssetsManager.instance.LoadResourceFromCache(text) as GameObject;
                }
            }
        }
        if (unit.buildingType != BrisanixBuildingTypes.Traps && unit.IsDestroy())
        {
            SendMessage("ShowGeneralMeter", unit.debriTimeRemain);
        }
        if (unit.buildingType == BrisanixBuildingTypes.Traps)
        {
            unit.ClearDestroyFlag();
            StartCoroutine(ExecTrap());
        }
        else if (unit.IsDestroy())
        {
            unit.ClearDestroyFlag();
            StartCoroutine(Exec());
        }
    }

    private IEnumerator ExecTrap()
    {
        while (true)
        {
            // The effect and rubble are created once, on the first poll where the trap is used.
            // They are parented to the unit, so they move with it and are destroyed with it.
            if (trapBreakdownEffect == null && IsUsed())
            {
                trapBreakdownEffect = (Object.Instantiate(trapBreakdownEffectPrefab, unit.transform.position, Quaternion.identity) as GameObject);
                trapBreakdownEffect.tag = TALDAREN.UnitManager.unitDebriTag;
                debri = (Object.Instantiate(debriPrefab, unit.transform.position, Quaternion.identity) as GameObject);
                debri.tag = TALDAREN.UnitManager.unitDebriTag;
                trapBreakdownEffect.transform.parent = unit.transform;
                debri.transform.parent = unit.transform;
                unitModelRoot.SetActive(false);
            }
            // Once the trap is no longer used after the effect was shown, the loop ends. The
            // effect is faded out and removed, and the model restored, only if a child carrying
            // the rubble tag is still present; the effect and rubble created above carry that tag.
            if (trapBreakdownEffect != null && !IsUsed())
            {
                int tagNum = 0;
                foreach (Transform item in unit.transform)
                {
                    if (item.tag == TALDAREN.UnitManager.unitDebriTag)
                    {
                        tagNum++;
                    }
                }
                if (tagNum > 0)
                {
                    EffectLoopOnOff component = trapBreakdownEffect.GetComponent<EffectLoopOnOff>();
                    component.Off();
                    Object.Destroy(trapBreakdownEffect, 5f);
                    trapBreakdownEffect = null;
                    Object.Destroy(this);
                    Object.Destroy(debri);
                    unitModelRoot.SetActive(true);
                }
                break;
            }
            yield return new WaitForSeconds(0.1f);
        }
    }

    private IEnumerator Exec()
    {
        // Children are captured before the smoke and rubble are added, so only the unit's own
        // children are hidden below.
        GameObject[] children = new GameObject[unit.transform.childCount];
        for (int i = 0; i < children.Length; i++)
        {
            children[i] = unit.transform.GetChild(i).gameObject;
        }
        smorkEffect = (Object.Instantiate(smorkEffectPrefab, unit.transform.position, Quaternion.identity) as GameObject);
        smorkEffect.tag = TALDAREN.UnitManager.unitDebriTag;
        debri = (Object.Instantiate(debriPrefab, unit.transform.position, Quaternion.identity) as GameObject);
        debri.tag = TALDAREN.UnitManager.unitDebriTag;
        smorkEffect.transform.parent = unit.transform;
        debri.transform.parent = unit.transform;
        // For direction 1, the rubble is mirrored on X and turned 90 degrees.
        if (unit.direction == 1)
        {
            debri.transform.localScale = new Vector3(-1f, 1f, 1f);
            debri.transform.localRotation = Quaternion.Euler(0f, 90f, 0f);
        }
        for (int j = 0; j < children.Length; j++)
        {
            children[j].gameObject.SetActive(false);
        }
        // The collider stays off while the rubble is shown and is turned back on when the unit is
        // restored.
        GetComponent<Collider>().enabled = false;
        // Polls every 0.1 seconds. This coroutine never changes debriTimeRemain itself.
        while (unit.debriTimeRemain > 0f)
        {
            yield return new WaitForSeconds(0.1f);
        }
        int tagNum = 0;
        foreach (Transform item in unit.transform)
        {
            if (item.tag == TALDAREN.UnitManager.unitDebriTag)
            {
                tagNum++;
            }
        }
        if (tagNum > 0)
        {
            if (smorkEffect != null)
            {
                EffectLoopOnOff loopOnOff = smorkEffect.GetComponent<EffectLoopOnOff>();
                loopOnOff.Off();
                Object.Destroy(smorkEffect, 5f);
                smorkEffect = null;
            }
            // Children are collected again, so any children added during the wait are activated as
            // well, not only those hidden above.
            children = new GameObject[unit.transform.childCount];
            int k;
            for (k = 0; k < children.Length; k++)
            {
                children[k] = unit.transform.GetChild(k).gameObject;
            }
            for (k = 0; k < children.Length; k++)
            {
                children[k].gameObject.SetActive(true);
            }
            GetComponent<Collider>().enabled = true;
            GameObject gameObject = debri.gameObject;
            Object.Destroy(gameObject);
            Object.Destroy(this);
            BrisanixSoundManager.se.Play(Brisanix.SE.ID_206);
        }
    }

    private bool IsUsed()
    {
        return unit.IsUsed();
    }
}
