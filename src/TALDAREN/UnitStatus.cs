/*
 * Presents one placed map unit and wraps an optional LogicUnit that holds its game state. A unit
 * is in one of three modes. It is a tomb when defaultUnit is a tomb type, temporary when it has no
 * logic and is not a tomb, and otherwise backed by logic. Most properties fall back to master data
 * or fixed values for the first two modes. Setup or SetLogic attaches the logic and routes its
 * level and construction callbacks to virtual hooks. Start then runs a once-per-second loop that
 * advances the logic with the clock, refreshes the balloon and handles a broken unit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;

namespace TALDAREN
{
    public class UnitStatus : MonoBehaviour, IUnit
    {
        /// <summary>
        /// Null for temporary units; a tomb is decided by defaultUnit alone, so the tomb checks run
        /// before any use of this field.
        /// </summary>
        protected LogicUnit _logic;
		/// <summary>
		/// 0 keeps the master size_x/size_z; any other value swaps them.
		/// </summary>
		public int direction;
		public bool changedOrientation;
		/// <summary>
		/// Cleared after a successful Collect.
		/// </summary>
		public bool isSelectActionSemaphore;
		public int defaultUnit;
		public bool isModelChanging = false;
		public CollectEffect compCollectEffect = null;
		[HideInInspector] protected UnitBalloon compBallon;
		protected BoostEffect compBoostEffect = null;
        [HideInInspector]
        public int tombID;

        public LogicUnit logic { get { return _logic; } }

		/// <summary>
		/// Indexed by unitType, so temporary and tomb units look up the master row of their
		/// defaultUnit.
		/// </summary>
		public BuildingMaster info { get { return Worker.WorkerMasterData.instance.buildingMaster [unitType]; } }

		public int gridX { get; protected set; }
		public int gridZ { get; protected set; }
		public GridVector2 viewGrid { get { return new GridVector2 (gridX, gridZ);} }

        /// <summary>
        /// Example: master size 2x3 with direction 1 gives sizeX 3 and sizeZ 2. Tombs are always
        /// 1x1.
        /// </summary>
        public int sizeX { get { return isTomb ? 1 : (direction == 0 ? info.size_x : info.size_z); } }
        public int sizeZ { get { return isTomb ? 1 : (direction == 0 ? info.size_z : info.size_x); } }

		public bool isDelayDestroying { get; set; }
        public bool isTemporary { get { return (_logic == null && !isTomb); } }
        public bool isTomb { get { return this.defaultUnit == (int)BrisanixUnitTypes.Tomb || this.defaultUnit == (int)BrisanixUnitTypes.HighTomb; } }
		public bool hasFloorCost { get { return !(_logic == null); } }

		/// <summary>
		/// Never below 1: temporary, tomb and logic levels of 0 or less all read as 1.
		/// </summary>
		public int level            { get { return (this.isTemporary || this.isTomb || _logic.level <= 0) ?
			                                     1 : _logic.level
		                                     ; } }
		public int unitType         { get { return (this.isTemporary || this.isTomb) ?
			                                     this.defaultUnit : _logic.unitType
		                                     ; } }
		/// <summary>
		/// -1 marks a temporary unit and 0 a tomb, even when a tomb has logic attached.
		/// </summary>
		public int unitID           { get { return this.isTemporary ? -1 : (this.isTomb ? 0 : _logic.unitID); } }
		/// <summary>
		/// Temporary units take the cost from master data, tombs cost 0, and logic-backed units ask
		/// their logic.
		/// </summary>
		public int floorCost        { get { return this.isTemporary ?
			                                     ( Worker.WorkerMasterData.instance.buildingMaster [this.unitType]).floor_cost : (this.isTomb ? 0 : _logic.floorCost)
		                                     ; } }

		public Transform unitTransform { get { return this.transform; } }

		public float debriTimeRemain { get { return this.m_debriTimeRemain; } set { this.m_debriTimeRemain = value; } }
		/// <summary>
		/// Broken down while any debris time remains above zero.
		/// </summary>
		public bool isBreakdown { get { return (this.m_debriTimeRemain > 0.0f ? true : false); } }
		public void SetDefaultUnit(int type)
		{
			this.defaultUnit = type;
		}
        public void Setup(int unitID)
        {
            // If the database has no such unit, _logic stays null and the object is neither
            // renamed nor hooked.
            _logic = LogicDataBase.instance.GetUnitObject(unitID);
            if (_logic == null)
            {
                return;
            }
            // Example: unit 12 of type 5 becomes "Unit_12_5".
            name = "Unit_" + unitID + "_" + unitType;

            // Plain assignment replaces any handlers previously set on this logic object.
            _logic.OnLevelChanged = OnLevelChanged;
            _logic.OnConstructionStart = OnConstructionStart;
            _logic.OnConstructionFinished = OnConstructionFinished;
        }
		/// <summary>
		/// Unlike unitID, this returns the logic's id for a tomb that has logic, and -1 whenever
		/// logic is null.
		/// </summary>
		public int GetUnitID()
        {
            if (_logic == null)
            {
                return -1;
            }
            return _logic.unitID;
        }

        public void GetUnitSize(out int sizeX, out int sizeZ)
        {
            sizeX = this.sizeX;
            sizeZ = this.sizeZ;
        }

        public int buildingType
        {
            get {
                // Temporary units read the building type from master data, and tombs report -1.
                if (isTemporary) {
                    return Worker.WorkerMasterData.instance.buildingMaster[unitType].building_type_id;
                }
                if (isTomb) {
                    return -1;
                }
                return _logic.buildingType;
            }
        }

        public LogicUnitStatus status
        {
            get
            {
                if (isTemporary || isTomb)
                {
                    return LogicUnitStatus.Temporary;
                }
                return _logic.GetStatus();
            }
        }

        //Special
		public bool Collect()
        {
			// Needs logic of type BrisanixLogicUResourceGenerator; any other logic type makes this
			// cast throw.
			BrisanixLogicUResourceGenerator logic = (BrisanixLogicUResourceGenerator)_logic;
			if (logic.CanCollect ()) {

				// Returning true only means the collect request started; the outcome arrives later
				// in the callback.
				StartCoroutine(SingletonMonoBehaviour<BrisanixCommandManager>.instance.Collect(this.logic,
					(bool isSuccess) => {
						if (isSuccess) {
							if (compCollectEffect != null) {
								compCollectEffect.OnCollect ();
							}
							// Only Mine and ManaProcessor play a sound; other generator types
							// collect silently.
							switch (_logic.unitType) {
							case (int)BrisanixUnitTypes.Mine :
								BrisanixSoundManager.se.Play (Brisanix.SE.ID_081);
								break;
							case (int)BrisanixUnitTypes.ManaProcessor :
								BrisanixSoundManager.se.Play (Brisanix.SE.ID_082);
								break;
							}

							// The selection semaphore is released only on success, so a failed
							// collect keeps it set.
							this.isSelectActionSemaphore = false;
						}
					}));
				return true;
			} else {
				return false;
			}
		}
		/// <summary>
		/// Plays only the visual effect; no logic or resource change happens here.
		/// </summary>
		public void CollectTomb () {
			if (compCollectEffect != null) {
				compCollectEffect.OnCollect ();
			}
		}
        public long GetRemainTime()
        {
            return _logic.GetRemainTime(Clock.instance.GetTime());
        }
		/// <summary>
		/// Both remaining-time queries use the shared Clock time and need logic to be attached.
		/// </summary>
		public float GetNormalizedRemainTime () {
			return _logic.GetNormalizedRemainTime (Clock.instance.GetTime());
		}
		public bool IsBoosting () {
			if (this._logic == null)
				return false;
			return this._logic.isBoosting;
		}
		/// <summary>
		/// Unlike IsBoosting, this does not check for missing logic.
		/// </summary>
		public long boostEndTime()
		{
			return this._logic.boostEndTime;
		}

        public float GetStockCapacityRatio(ResourceType resourceType)
        {
            if (_logic == null)
            {
                return 0;
            }
            float capacity = _logic.GetCapacity(resourceType);
            float amount = _logic.GetStock(resourceType);
            // Example: stock 50 against capacity 200 gives 0.25; zero or negative capacity returns
            // 0 instead of dividing.
            if(capacity <= 0)
            {
                return 0 ;
            }
            return amount / capacity;
        }

        /// <summary>
        /// Temporary units and tombs have no menu and return null.
        /// </summary>
        public int[] GetActiveMenu(int modeNo)
        {
            if (isTemporary || isTomb)
            {
                return null;
            }
            return _logic.GetActiveMenu(modeNo);
        }
        public void Awake()
        {
			// Any of these may be absent; the balloon is used without a null check for the
			// balloon-bearing types.
			this.compBallon = this.GetComponent<UnitBalloon>();
			this.compCollectEffect = this.GetComponent<CollectEffect>();
			this.compBoostEffect  = this.GetComponent<BoostEffect> ();
        }
        public void Start()
        {
			// The loop stops when the object is destroyed or deactivated.
			StartCoroutine(Exec());
		}
		IEnumerator Exec()
        {
            while (true)
            {
				UpdateUnit();
                // The first update runs immediately, then once per second.
                yield return new WaitForSeconds(1.0f);
            }
        }

        public void UpdateUnit()
        {
            if (_logic != null)
            {
                // The logic is advanced with the clock before the balloon and boost effect read
                // its state.
                _logic.UpdateUnit(Clock.instance.GetTime());
				UpdateUnitStatus();
				if (this.compBoostEffect != null)  {
					this.compBoostEffect.OnUpdate ();
				}

                // A broken unit is either removed right away or, when isDestroySkip is set, kept
                // and marked for delayed destruction.
                if (_logic.status == LogicUnitStatus.Broken)
				{
                    if (!_logic.isDestroySkip)
                    {
                        // Order matters: the unit leaves the database and its cells are restored
                        // using the floor pattern at its position before listeners are told and
                        // the object is destroyed.
                        LogicDataBase.instance.RemoveUnitObject(GetUnitID());
                        FloorDesc fd = FloorDataHelper.FindFloorDesc(GridType.Logic, _logic.x, _logic.z);
                        LogicGrid.instance.Revert(fd.patternID, _logic.x, _logic.z, _logic.sizeX, _logic.sizeZ);
						// In object edit mode the backup map is restored too, so both grids agree.
						if (SingletonMonoBehaviour<GameController>.instance.isObjectEditMode == true)
						{
							LogicGrid.instance.RevertBackupmap (fd.patternID, _logic.x, _logic.z, _logic.sizeX, _logic.sizeZ);
						}
                        UnitManager.instance.OnUnitStatusChanged(_logic.unitID);
                        GameObject.Destroy(gameObject);
                    }
                    else
                    {
                        // This guard plays the removal effect once; later ticks only set the flag
                        // again.
                        if (!isDelayDestroying)
                        {
                            switch(this.logic.buildingType)
                            {
                                // Obstacles show the freeGem amount and a gem effect, play a
                                // sound, then call the removal hook.
                                case (int)BuildingTypes.Obstacles:
                                    CollectEffectPlayDestroyAttachment destroyAttachment = this.gameObject.AddComponent<CollectEffectPlayDestroyAttachment> ();
                                    destroyAttachment.effectType = ResourceType.Gem;
                                    destroyAttachment.Run ();
									SingletonMonoBehaviour<CollectionValueManager>.instance.SetCollectionValue (this.logic.freeGem.ToString (), this.transform, 2);
                                    BrisanixSoundManager.se.Play (Brisanix.SE.ID_201);
                                    OnRemoveFinished ();
								break;

                                // Accessories play an effect for the sell-payback resource type,
                                // without a sound or hook.
                                case (int)BuildingTypes.Accessories:
                                    CollectEffectPlayDestroyAttachment raidDestroyAttachment = this.gameObject.AddComponent<CollectEffectPlayDestroyAttachment> ();
                                    raidDestroyAttachment.effectType = this.logic.sellPayback.type;
                                    raidDestroyAttachment.Run ();
								break;
							}
                        }
                        isDelayDestroying = true;
                    }
                }
            }
        }

        /// <summary>
        /// Hooks the same callbacks as Setup but does not rename the object, and the argument must
        /// not be null.
        /// </summary>
        public void SetLogic(LogicUnit logic)
        {
            _logic = logic;
            _logic.OnLevelChanged = OnLevelChanged;
            _logic.OnConstructionStart = OnConstructionStart;
            _logic.OnConstructionFinished = OnConstructionFinished;
        }
		
		#region animation
		protected virtual void UpdateUnitStatus()
		{
			// Only the types listed here touch the balloon; all others leave it as it is.
			switch (this._logic.unitType)
			{
				case (int)BrisanixUnitTypes.PixiesBench:
					// The balloon is shown exactly when IsShowPixieBenchBallon returns false.
					if (!SingletonMonoBehaviour<BrisanixShopManager>.instance.IsShowPixieBenchBallon())
					{
						this.compBallon.show = true;
					}
					else
					{
						this.compBallon.show = false;
					}	
				break;
				case (int)BrisanixUnitTypes.GuildPortal:
					this.compBallon.show = true;
				break;
				case (int)BrisanixUnitTypes.Forge:
				{
					BrisanixLogicUForge logic = (BrisanixLogicUForge)_logic; 
					switch (logic.state)
					{
						case BrisanixLogicUForge.State.ForgingFinished:
							// A finished forge shows the balloon only after its finish animation
							// has stopped.
							if (!logic.isFinishedAnimationWorking)
							{
								this.compBallon.show = true;
							}
							else 
							{
								this.compBallon.show = false;
							}
						break;
						case BrisanixLogicUForge.State.Forging:
							this.compBallon.show = false;
						break;
						case BrisanixLogicUForge.State.Waiting:
							this.compBallon.show = false;
						break;
					}
				}
				break;

				case (int)BrisanixUnitTypes.SummoningPortal:
				case (int)BrisanixUnitTypes.MiniSummoningPortal:
				case (int)BrisanixUnitTypes.LegendarySummoningPortal:
				{
					BrisanixLogicUSummonPortal logic = (BrisanixLogicUSummonPortal)_logic;
					bool alreadyFull = false;
					// A full portal shows the Full balloon.
					if(logic.isFullStocked == true)
					{
						this.compBallon.show = true;
						this.compBallon.type = UnitBalloon.BallonType.SummonPortal_Full;
						alreadyFull = true;
					}
					else
					{
						this.compBallon.show = false;
					}
					
					if((logic.unitType)==(int)BrisanixUnitTypes.LegendarySummoningPortal)
					{
						// A legendary portal that is empty, waiting and has a nonzero
						// reRefineMonsterID shows the resummon balloon instead. Example: empty,
						// waiting with reRefineMonsterID 7 shows Resummon.
						if(logic.isEmptyStocked == true && logic.reRefineMonsterID != 0 && logic.state == BrisanixLogicUSummonPortal.State.Waiting)
						{
							this.compBallon.show = true;
							this.compBallon.type = UnitBalloon.BallonType.LegendarySummonPortal_Resummon;
						}
						else{
							// The balloon is hidden only when the Full balloon did not already
							// claim it.
							if(alreadyFull == false)
							{
								this.compBallon.show = false;
							}
						}
					}
					
					break;
				}
			}
		}
		#endregion animation

		/// <summary>
		/// These hooks are empty here and are meant for subclasses; the first three are wired to
		/// the logic callbacks.
		/// </summary>
		public virtual void OnLevelChanged(bool isQuickFinished)
        {
        }

        public virtual void OnConstructionStart()
        {
        }

        public virtual void OnConstructionFinished()
        {
        }

        public virtual void OnRemoveStart()
        {
        }

        public virtual void OnRemoveFinished()
        {
        }

        /// <summary>
        /// Clears the orientation-change flag.
        /// </summary>
        public virtual void OnCursorRefreshed()
        {
            changedOrientation = false;
        }

        public bool IsUsed()
        {
            return _logic == null ? false : _logic.isUsed;
        }

        public bool IsDestroy()
        {
            // After ClearDestroyFlag this always reports false, whatever the logic says.
            return _logic == null ? false : (destroyFlagClear == false && _logic.isDestroyed);
        }

        public void ClearDestroyFlag()
        {
            destroyFlagClear = true;
        }

        private float m_debriTimeRemain = 0.0f;
        /// <summary>
        /// Once set, nothing here clears it again.
        /// </summary>
        private bool destroyFlagClear = false;
    }
}
