/*
 * Spawns a configured effect when a unit starts and again when it is upgraded. OnUnitStart picks
 * the first setting that matches either the building's type ID (when useBuildingType is set) or
 * the unit type, and remembers it. Play instantiates the effect and moves it to the unit's
 * UnitModel child if one exists. It can also call a named method on this component with the new
 * object.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(IUnit))]
public class UnitEffectGen : MonoBehaviour
{
    [Serializable]
    public class EffectSetting
    {
        public BrisanixUnitTypes unitType;

        public bool useBuildingType;

        /// <summary>
        /// Compared with the building master's building_type_id for the started unit type.
        /// </summary>
        public int buildingType;		// BrisanixBuildingTypes

        public GameObject effect;

        public Vector3 offset;

        public bool attach;

        /// <summary>
        /// Name of a method on this component that takes a GameObject, such as
        /// Effect_BrisanixStone. It is bound once and cached in methodCache.
        /// </summary>
        public string method;

        [NonSerialized]
        public Action<GameObject> methodCache;

        [NonSerialized]
        public GameObject effectInstance;
    }

    public EffectSetting[] settings;

    private EffectSetting activeSet;

    private IUnit unit;

    private UnitBlinker _chacheUnitBlinker;

    private UnitBlinker chacheUnitBlinker
    {
        get
        {
            if (_chacheUnitBlinker == null)
            {
                _chacheUnitBlinker = GetComponent<UnitBlinker>();
            }
            return _chacheUnitBlinker;
        }
    }

    private void Awake()
    {
        unit = (base.gameObject.GetComponent(typeof(IUnit)) as IUnit);
    }

    private void OnUnitStart(int unitType)
    {
        foreach (EffectSetting effectSetting in settings)
        {
            if (effectSetting.useBuildingType)
            {
                BuildingMaster buildingMaster = Worker.WorkerMasterData.instance.buildingMaster[unitType];
                if (buildingMaster.building_type_id == (int)effectSetting.buildingType)
                {
                    activeSet = effectSetting;
                    Play(effectSetting);
                    break;
                }
            }
            else if (unitType == (int)effectSetting.unitType)
            {
                activeSet = effectSetting;
                Play(effectSetting);
                break;
            }
        }
    }

    private void OnUpgraded()
    {
        if (activeSet != null)
        {
            Play(activeSet);
        }
    }

    private void Play(EffectSetting setting)
    {
        // The effect is spawned at the unit's position plus the offset. When a UnitModel child
        // exists, the position is replaced by that child's position and the offset is dropped.
        GameObject gameObject = UnityEngine.Object.Instantiate(setting.effect, base.transform.position + setting.offset, Quaternion.identity) as GameObject;
        if (setting.attach)
        {
            gameObject.transform.parent = base.transform;
        }
        if (unit != null)
        {
            Transform x = unit.unitTransform.FindChild("UnitModel");
            if (x != null)
            {
                gameObject.transform.position = x.position;
            }
        }
        // Binding is attempted only while nothing is cached. A name that does not bind as
        // Action<GameObject> on this component makes CreateDelegate throw, and the exception is
        // swallowed. No method is called, and binding is tried again on the next Play.
        if (!string.IsNullOrEmpty(setting.method) && setting.methodCache == null)
        {
            try
            {
                Action<GameObject> methodCache = (Delegate.CreateDelegate(typeof(Action<GameObject>), this, setting.method) as Action<GameObject>);
                setting.methodCache = methodCache;
            }
            catch (Exception)
            {
            }
        }
        if (setting.methodCache != null)
        {
            setting.methodCache(gameObject);
        }
    }

    private void Effect_BrisanixStone(GameObject obj)
    {
        EffectLoopOnOff effectLoopOnOff = obj.GetComponent<EffectLoopOnOff>();
        if (!(effectLoopOnOff == null))
        {
            effectLoopOnOff.Off();
            // The effect keeps looping only above level 2. At level 1 or 2 it is destroyed right
            // away.
            if (unit.level > 2)
            {
                effectLoopOnOff.On();
            }
            else
            {
                UnityEngine.Object.Destroy(obj);
            }
        }
    }
}
