/*
 * Draws countdown meters above a unit each frame: one for construction, upgrade or removal, one
 * for building-specific work (forging, enhancing, magic lab, summoning portals), and a general
 * meter that other code starts through ShowGeneralMeter. Each meter is cloned from
 * upgradeMeterPrefab only when time remains, updated every frame with whole seconds left and a
 * 0..1 value, and destroyed once time reaches zero or its condition ends. While the general meter
 * exists, the other two are hidden, and they are shown again after it is gone. Start must run
 * before Update, because Update reads unit without a null check.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;

namespace TALDAREN
{
    public class UnitUpgrading : MonoBehaviour
    {
        /// <summary>
        /// Found on the same GameObject in Start, so that object needs a Unit component or Update
        /// throws.
        /// </summary>
        private Unit unit;
        public GameObject UpgradeEffectPrefab = null;
        /// <summary>
        /// Cloned for all three meters and must carry an UpgradeMeter component.
        /// </summary>
        public GameObject	upgradeMeterPrefab;
        private UpgradeMeter upgradeMeter;
        /// <summary>
        /// Written by ForgeTime and by Bar. Update's switch takes one branch per unit type, so each
        /// unit has only one writer.
        /// </summary>
        private UpgradeMeter reserchProgress;
        private UpgradeMeter genelarMeter;
        /// <summary>
        /// Total seconds of the general meter. Zero or less means no general meter is running.
        /// </summary>
        private float generalMeterTime;
        /// <summary>
        /// Seconds elapsed since ShowGeneralMeter, added up from Time.deltaTime.
        /// </summary>
        private float generalMeterProgress;

        UISprite icon;
        //resurch progress spirite Vector3 offset.
        public Vector3 enhancerIconPos;
        public Vector3 magicLabIconPos;
        public Vector3 summonPortalIconPos;

        void Start()
        {
            unit = GetComponent<Unit>();
        }

        /// <summary>
        /// Meters are cloned with no parent and are not children of this unit, so they would
        /// outlive it unless destroyed here.
        /// </summary>
        void OnDestroy()
        {
            if(this.upgradeMeter != null)
            {
                Destroy(this.upgradeMeter.gameObject);
                this.upgradeMeter = null;
            }
            if(this.reserchProgress != null)
            {
                Destroy(this.reserchProgress.gameObject);
                this.reserchProgress = null;
            }
            if(this.genelarMeter != null)
            {
                Destroy(this.genelarMeter.gameObject);
                this.genelarMeter = null;
            }
        }

        void Update()
        {

            // Tomb units skip every meter, and any meter that already exists stays as it was.
            if (! unit.isTomb)
            {
                Upgrading();
                Resurrection();


                switch ((BrisanixUnitTypes)unit.unitType)
                {
                    case BrisanixUnitTypes.Enhancer:
                        Enhancer();
                        break;
                    case BrisanixUnitTypes.Forge:
                        ForgeTime();
                        break;
                    case BrisanixUnitTypes.MagicLab:
                        MagicLab();
                        break;
                    case BrisanixUnitTypes.SummoningPortal:
                    case BrisanixUnitTypes.MiniSummoningPortal:
                    case BrisanixUnitTypes.LegendarySummoningPortal:
                        SummonPortal();
                        break;
                }

                // The general meter takes priority. The others are only toggled when their active
                // state differs from the one wanted.
                if (genelarMeter != null)
                {
                    if (reserchProgress != null && reserchProgress.gameObject.GetActive())
                        reserchProgress.gameObject.SetActive(false);

                    if (upgradeMeter != null && upgradeMeter.gameObject.GetActive())
                        upgradeMeter.gameObject.SetActive(false);
                }
                else
                {
                    if (reserchProgress != null && !reserchProgress.gameObject.GetActive())
                        reserchProgress.gameObject.SetActive(true);

                    if (upgradeMeter != null && !upgradeMeter.gameObject.GetActive())
                        upgradeMeter.gameObject.SetActive(true);
                }
            }
        }

        public void Upgrading()
        {
            if (unit.status == LogicUnitStatus.UnderConstruction || unit.status == LogicUnitStatus.Upgrading
                    || unit.status == LogicUnitStatus.Removing)
            {
                // The cast truncates toward zero, so 0.6 s left gives 0 and the meter disappears
                // during the final second.
                int remainTime = (int) unit.GetRemainTime();

                if (upgradeMeter == null) 
                {
                    // Avoids cloning a meter only to destroy it in the same frame.
                    if( remainTime <= 0 )
                        return;
                    GameObject m = (GameObject)GameObject.Instantiate(upgradeMeterPrefab);
                    upgradeMeter = m.GetComponent<UpgradeMeter>();
                    upgradeMeter.target = this.transform;
                }

                upgradeMeter.SetTime(remainTime, unit.GetNormalizedRemainTime());

                if(remainTime <= 0)
                {
                    Destroy(upgradeMeter.gameObject);
                    upgradeMeter = null;
                }
            }
            else if(upgradeMeter != null) 
            {
                Destroy(upgradeMeter.gameObject);
                upgradeMeter = null;
            }
        }

        public void Resurrection()
        {
            // Returns early without touching an existing general meter.
            if (unit.logic == null)
                return;

            if (generalMeterTime > 0f)
            {
                // Example: after ShowGeneralMeter(5) and 2 s of frames, progress is 2, remainTime
                // is 3 and the value passed is 0.4, the elapsed fraction.
                generalMeterProgress += Time.deltaTime;
                float remainTime = generalMeterTime - generalMeterProgress;
                if (genelarMeter == null)
                {
                    if (remainTime <= 0f)
                        return;
                    GameObject m = (GameObject)GameObject.Instantiate(upgradeMeterPrefab);
                    genelarMeter = m.GetComponent<UpgradeMeter>();
                    genelarMeter.target = this.transform;
                }

                genelarMeter.SetTime((int)remainTime, generalMeterProgress / generalMeterTime);

                if (remainTime <= 0f)
                {
                    Destroy(genelarMeter.gameObject);
                    // Resetting the duration stops both branches on later frames, so nothing runs
                    // until ShowGeneralMeter is called again.
                    generalMeterTime = 0;
                    genelarMeter = null;
                }
            }
            else if (genelarMeter != null)
            {
                Destroy(genelarMeter.gameObject);
                genelarMeter = null;
            }
        }

        /// <summary>
        /// Calling again restarts the countdown and reuses any existing meter. A time of zero or
        /// less makes Resurrection destroy the meter on the next frame.
        /// </summary>
        public void ShowGeneralMeter(float time)
        {
            generalMeterTime = time;
            generalMeterProgress = 0f;
        }

        public void ForgeTime()
        {
            if(unit.logic == null)
                return;

            // This is a hard cast, so the unit's logic must be an BrisanixLogicUForge or it throws.
            // Update only calls this for Forge units.
            BrisanixLogicUForge forge = (BrisanixLogicUForge)unit.logic;
            // Any state other than Forging removes the meter.
            if(forge.state == BrisanixLogicUForge.State.Forging)
            {
                // Seconds until the current item's end time on the game Clock, truncated to an
                // int.
                int remainTime = (int)(forge.currentForgingItem.endTime - Clock.instance.GetTime());

                if( reserchProgress == null )
                {
                    if( remainTime <= 0 )
                        return;
                    GameObject m = (GameObject)GameObject.Instantiate(upgradeMeterPrefab);
                    reserchProgress = m.GetComponent<UpgradeMeter>();
                    reserchProgress.target = this.transform;
                }
                reserchProgress.SetTime(remainTime, forge.GetNormalizedRemainTime());

                if( remainTime <= 0 )
                {
                    Destroy(reserchProgress.gameObject);
                    this.reserchProgress = null;
                }
            }
            else if( reserchProgress != null )
            {
                Destroy(reserchProgress.gameObject);
                this.reserchProgress = null;
            }
        }


        /// <summary>
        /// Handles the reserchProgress meter with an icon. When active, it creates the meter only
        /// if time is positive, then sets time, value and icon position. It still sets these on the
        /// frame the meter is destroyed for reaching zero. When inactive, it destroys the meter.
        /// </summary>
        void Bar(bool active, float value, int time, Vector3 pos)
        {

            if (active)
            {
                if (reserchProgress == null)
                {
                    if (time <= 0)
                        return;
                    GameObject m = (GameObject)GameObject.Instantiate(upgradeMeterPrefab);
                    reserchProgress = m.GetComponent<UpgradeMeter>();
                    reserchProgress.target = this.transform;
                }
                reserchProgress.SetTime(time, value);
                reserchProgress.SetIconPosition(pos);
                reserchProgress.EnableIcon();
                if (time <= 0)
                {
                    Destroy(reserchProgress.gameObject);
                    this.reserchProgress = null;
                }
            }
            else if (reserchProgress != null)
            {
                Destroy(reserchProgress.gameObject);
                this.reserchProgress = null;
            }
        }

        #region Unit to extension

        public void Enhancer()
        {
            TALDAREN.Logic.LogicUnit logicUnit = unit.logic;
            if (logicUnit == null)
                return;

            // The argument is true when no meter exists yet. A null result means no progress is
            // shown.
            UnitProgressState progressState = logicUnit.GetProgressState(reserchProgress == null);
            if (progressState != null)
            {
                // Bar may leave reserchProgress null (not created, or just destroyed at zero),
                // hence the check before Set.
                Bar(true, progressState.normalizedTime, progressState.remainingTime, enhancerIconPos);
                if (reserchProgress != null)
                    reserchProgress.Set(unit, progressState.atlas, progressState.spriteName);
            }
            else
                Bar(false, 1, 1, enhancerIconPos);
        }

        public void MagicLab()
        {
            TALDAREN.Logic.LogicUnit logicUnit = unit.logic;
            if (logicUnit == null)
                return;

            // Same flow as Enhancer, with only the icon position different.
            UnitProgressState progressState = logicUnit.GetProgressState(reserchProgress == null);
            if (progressState != null)
            {
                Bar(true, progressState.normalizedTime, progressState.remainingTime, magicLabIconPos);
                if (reserchProgress != null)
                    reserchProgress.Set(unit, progressState.atlas, progressState.spriteName);
            }
            else
                Bar(false, 1, 1, magicLabIconPos);
        }

        public void SummonPortal()
        {
            TALDAREN.Logic.LogicUnit logicUnit = unit.logic;
            if (logicUnit == null)
                return;

            // Shared by all three portal types through the grouped case labels in Update.
            UnitProgressState progressState = logicUnit.GetProgressState(reserchProgress == null);
            if (progressState != null)
            {
                Bar(true, progressState.normalizedTime, progressState.remainingTime, summonPortalIconPos);
                if (reserchProgress != null)
                    reserchProgress.Set(unit, progressState.atlas, progressState.spriteName);
            }
            else
                Bar(false, 1, 1, summonPortalIconPos);
        }
        #endregion

    }
}
