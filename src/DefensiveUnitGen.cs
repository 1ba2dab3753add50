/*
 * Builds one preview of a building unit for display and places it using per-type, per-level
 * inspector settings. Spawn destroys any previous preview and asks GenerateUnit to create the
 * logic and the object through the shared factory and UnitManager. It then starts WaitUnitSetup,
 * which after two frames moves the object onto the GUI layer, applies the position, rotation and
 * camera size from GenerateInfoList, and marks the returned UnitHandle complete. Callers get the
 * handle at once, but its rotation methods do nothing until that completion. Remove drops the
 * logic record by UNIT_ID and destroys the handle's object.
 */
using System.Collections;

using TALDAREN;
using TALDAREN.Logic;

using UnityEngine;

public class DefensiveUnitGen : MonoBehaviour
{
	/// <summary>
	/// Shared key for the logic unit, the UnitManager descriptor, and the LogicDataBase removal in
	/// Remove.
	/// </summary>
	private int UNIT_ID;

	/// <summary>
	/// Inspector-set placement for the preview: world position, Euler rotation in degrees, and the
	/// orthographic size applied to the info camera.
	/// </summary>
	[System.Serializable]
	public class GenerateParameter
	{
		[SerializeField]
		private Vector3 m_Position = Vector3.zero;
		[SerializeField]
		private Vector3 m_Rotation = Vector3.zero;
		[SerializeField]
		private float m_CameraSize = 2.0f;

		public Vector3 position { get { return m_Position; } }
		public Vector3 rotation { get { return m_Rotation; } }
		public float size { get { return m_CameraSize; } }
	}
	/// <summary>
	/// Binds one GenerateParameter to an exact level number; GetParameter matches by equality, not
	/// by range.
	/// </summary>
	[System.Serializable]
	public class GenerateLevelInfo
	{
		[SerializeField]
		private int m_Level;

		[SerializeField]
		private GenerateParameter m_Parameter = new GenerateParameter();

		public int level { get { return m_Level; } }
		public GenerateParameter parameter { get { return m_Parameter; } }
	}
	/// <summary>
	/// Settings for one building kind: level-specific overrides, plus a default used when no level
	/// entry matches.
	/// </summary>
	[System.Serializable]
	public class GenerateInfo
	{
		[SerializeField]
		private GenerateLevelInfo[] m_Levels;

		[SerializeField]
		private GenerateParameter m_Default = new GenerateParameter();

		public GenerateParameter defaultParameter { get { return m_Default; } }
		public GenerateLevelInfo[] levels { get { return m_Levels; } }
	}
	/// <summary>
	/// Holds one GenerateInfo per building kind; GetInfo maps each numeric type to its field.
	/// </summary>
	[System.Serializable]
	public class GenerateInfoList
	{
		[SerializeField]
		private GenerateInfo m_BrisanixStone;
		[SerializeField]
		private GenerateInfo m_PixiesBench;
		[SerializeField]
		private GenerateInfo m_GuildPortal;
		[SerializeField]
		private GenerateInfo m_Forge;
		[SerializeField]
		private GenerateInfo m_Mine;
		[SerializeField]
		private GenerateInfo m_ManaProcessor;
		[SerializeField]
		private GenerateInfo m_EqualProcessor;
		[SerializeField]
		private GenerateInfo m_GoldTank;
		[SerializeField]
		private GenerateInfo m_ManaTank;
		[SerializeField]
		private GenerateInfo m_EqualTank;
		[SerializeField]
		private GenerateInfo m_SummoningPortal;
		[SerializeField]
		private GenerateInfo m_MiniSummoningPortal;
		[SerializeField]
		private GenerateInfo m_LegendarySummoningPortal;
		[SerializeField]
		private GenerateInfo m_MagicLab;
		[SerializeField]
		private GenerateInfo m_Enhancer;
		[SerializeField]
		private GenerateInfo m_AcidCannon;
		[SerializeField]
		private GenerateInfo m_FireStatue;
		[SerializeField]
		private GenerateInfo m_MagneticTower;
		[SerializeField]
		private GenerateInfo m_LightningTower;
		[SerializeField]
		private GenerateInfo m_SpikeBallTower;
		[SerializeField]
		private GenerateInfo m_GroundSaw;
		[SerializeField]
		private GenerateInfo m_SlowMine;
		[SerializeField]
		private GenerateInfo m_GrowthSymbol;
		[SerializeField]
		private GenerateInfo m_SpyEye;
		[SerializeField]
		private GenerateInfo m_SilentChain;
		[SerializeField]
		private GenerateInfo m_LightningTrap;
		[SerializeField]
		private GenerateInfo m_Flag;

		/// <summary>
		/// Returns the parameter of the first non-null level entry whose level equals the request,
		/// else the default. E.g. with entries for levels 1 and 3, level 3 returns that entry's
		/// parameter and level 2 returns defaultParameter. Returns null only when GetInfo yields
		/// null.
		/// </summary>
		public GenerateParameter GetParameter(int type, int level)
		{
			GenerateInfo info = GetInfo(type);
			if(info == null){ return null; }

			GenerateParameter result = info.defaultParameter;
			foreach(var l in info.levels)
			{
				if(l == null){ continue; }

				if(level != l.level){ continue; }

				result = l.parameter;
				break;
			}
			return result;
		}
		private GenerateInfo GetInfo(int type)
		{
			switch(type)
			{
			case 100001:		return m_BrisanixStone;
			case 102001:		return m_PixiesBench;
			case 103001:		return m_GuildPortal;
			case 104001:		return m_Forge;
			case 200001:		return m_Mine;
			case 200002:		return m_ManaProcessor;
			case 200003:		return m_EqualProcessor;
			case 201001:		return m_GoldTank;
			case 201002:		return m_ManaTank;
			case 201003:		return m_EqualTank;
			case 300001:		return m_SummoningPortal;
			case 300002:		return m_MiniSummoningPortal;
			case 300003:		return m_LegendarySummoningPortal;
			case 301001:		return m_MagicLab;
			case 302001:		return m_Enhancer;
			case 400001:		return m_AcidCannon;
			case 400002:		return m_FireStatue;
			case 400003:		return m_MagneticTower;
			case 400004:		return m_LightningTower;
			case 400005:		return m_SpikeBallTower;
			case 400006:		return m_GroundSaw;
			case 500001:		return m_SlowMine;
			case 500002:		return m_GrowthSymbol;
			case 500003:		return m_SpyEye;
			case 500004:		return m_SilentChain;
			case 500005:		return m_LightningTrap;
			default:
				// Every type from 600001 up to, but not including, 700001 shares the Flag
				// settings; any other unlisted type yields null.
				if(600001 <= type && type < 700001)
				{
					return m_Flag;
				}
				break;
			}
			return null;
		}
	}

	/// <summary>
	/// Caller-facing wrapper over the spawned object; its completion flag has a protected setter,
	/// so only a subclass can set it.
	/// </summary>
	public class UnitHandle
	{
		protected GameObject m_GameObject;

		public UnitHandle(GameObject go) { m_GameObject = go; }
		public bool isSetupComplete { get; protected set; }
		public void RotateY(float y)
		{
			// A rotation made before completion would be lost, because the setup callback assigns
			// an absolute rotation, so such calls are dropped instead.
			if(!this.isSetupComplete){ return; }

			if(null == m_GameObject){ return; }

			m_GameObject.transform.Rotate(new Vector3(0.0f, y, 0.0f));
		}
		/// <summary>
		/// Returns 0 until setup completes, and also once the object is gone.
		/// </summary>
		public float GetRotateY()
		{
			if(!this.isSetupComplete){ return 0.0f; }

			if(null == m_GameObject){ return 0.0f; }

			return m_GameObject.transform.rotation.eulerAngles.y;
		}
		/// <summary>
		/// Destroys the object whether or not setup has completed.
		/// </summary>
		public void Remove()
		{
			GameObject.Destroy(m_GameObject);
		}
	}
	/// <summary>
	/// Private, so only this component can call CompleteSetup.
	/// </summary>
	private class UnitHandleExpand : UnitHandle
	{
		public UnitHandleExpand(GameObject go) : base(go) {}
		public void CompleteSetup() { this.isSetupComplete = true; }
	}

	private UnitHandleExpand	m_UnitHandle;
	private GameObject			m_UnitGameObject;

	[SerializeField]
	private GenerateInfoList m_GenerateInfoList = new GenerateInfoList();

	public UnitHandle Spawn(int type, int level)
	{
		// The previous preview is destroyed first, so a new Spawn replaces rather than adds.
		if(null != m_UnitGameObject)
		{
			GameObject.Destroy(m_UnitGameObject);
			m_UnitHandle = null;
			m_UnitGameObject = null;
		}

		// The field is set before the null check, so a failed spawn leaves it null.
		GameObject go = m_UnitGameObject = GenerateUnit(type, level);
		if(null == go){ return null; }

		// Placement is deferred two frames through WaitUnitSetup; the lambda captures type, level
		// and go from this call. Any exception inside it is discarded and CompleteSetup is
		// skipped, leaving the handle not ready.
		StartCoroutine(WaitUnitSetup(
			() => {
				// セッティング完了までちょっと間があるので
				try
				{
					// Moves the whole hierarchy to the GUI layer before positioning.
					this.ChangeLayer(go);

					if(m_GenerateInfoList != null)
					{
						Transform tr		= go.transform;
						// A null parameter (unknown type) falls back to zero position, identity
						// rotation and camera size 2.0 below.
						GenerateParameter parameter = m_GenerateInfoList.GetParameter(type, level);
						tr.position			= (parameter != null) ? parameter.position : Vector3.zero;
						tr.rotation			= Quaternion.Euler((parameter != null) ? parameter.rotation : Vector3.zero);
						
						// The info camera is looked up by name under the World object; when the
						// lookup yields null, its size is left unchanged.
						Camera camera = TALDAREN.Utility.FindComponentAll<Camera>(GameObject.Find("World"), "DefensiveObjInfoCamera");
						if(null != camera)
						{
							camera.orthographicSize = (parameter != null) ? parameter.size : 2.0f;
						}
					}

					// Reads the field at callback time, so it completes whichever handle is
					// current then.
					if(m_UnitHandle != null)
					{
						// もう大丈夫なので完了を伝える
						m_UnitHandle.CompleteSetup();
					}
				}
				catch(System.Exception)
				{
				}
			}
		));

		// The handle is stored after StartCoroutine, but the callback runs two frames later and so
		// already sees it.
		return m_UnitHandle = new UnitHandleExpand(go);
	}
	/// <summary>
	/// Removes the logic record only when LogicDataBase exists, then destroys the preview through
	/// the handle.
	/// </summary>
	public void Remove()
	{
		if(LogicDataBase.instance != null)
		{
			LogicDataBase.instance.RemoveUnitObject(this.UNIT_ID);
		}

		if(m_UnitHandle != null)
		{
			m_UnitHandle.Remove();
		}
	}

	/// <summary>
	/// Sets go and every descendant to the GUI layer, recursing into each child.
	/// </summary>
	private void ChangeLayer(GameObject go)
	{
		if(null == go) { return; }

		// サブの家具やらも含めて書き換える
		Transform[] transforms = go.GetComponentsInChildren<Transform>();
		if(transforms == null) { return; }

		foreach(var tr in transforms)
		{
			if(null == tr) { continue; }

			// GetComponentsInChildren includes go itself; without this skip the call below would
			// recurse on go endlessly.
			if(go == tr.gameObject) { continue; }	// 自身は飛ばす

			this.ChangeLayer(tr.gameObject);
				
			// レイヤだけ書き換える
			tr.gameObject.layer = LayerMask.NameToLayer("GUI");
		}

		go.layer = LayerMask.NameToLayer("GUI");
	}

	/// <summary>
	/// Waits two frames, then runs the callback; a null callback ends without waiting.
	/// </summary>
	private IEnumerator WaitUnitSetup(System.Action callback)
	{
		if(callback == null) yield break;

		// 間隔をあける
		yield return null;
		// もう一本入れる(演出準備)
		yield return null;
		// 完了したよ
		callback();
	}

	// ユニット生成(生成完了は 完了ハンドラを待つこと
	private GameObject GenerateUnit(int type, int lv)
	{
		// マスターに登録されているか実験
		// type じゃなくて masterLogicUnitId なのが移行作業的にダルい
		// 建物としてあつかうべきなので、ロジック生成の方法が違う
		LogicUnit logic = null;
		// Logic is built only when LogicDataBase exists; otherwise logic stays null and the unit
		// below receives a null logic.
		if (LogicDataBase.instance != null)
		{
			// Created through the building factory, then ID, type and level are assigned again on
			// the result.
			logic = BrisanixLogicUnitFactory.instance.CreateBuildingLogic(type, UNIT_ID);

			logic.unitID = UNIT_ID;
			logic.unitType = type;
			logic.level = lv;

			// 各リソースの MAX 値を設定
			logic.SetStock(ResourceType.Gem, long.MaxValue);
			logic.SetStock(ResourceType.Gold, long.MaxValue);
			logic.SetStock(ResourceType.Mana, long.MaxValue);
			logic.SetStock(ResourceType.DarkMana, long.MaxValue);
		}

		// Placed at grid cell 0,0; the shown position comes from the inspector settings applied in
		// Spawn's callback.
		UnitManager.Desc desc = new UnitManager.Desc();

		desc.unitID = UNIT_ID;
		desc.unitType = type;
		desc.x = 0;
		desc.z = 0;
		desc.lv = lv;

		GameObject go = null;
		try
		{
			// If CreateAndMove returns null, GetComponent below throws and the method returns
			// null; a throw after creation destroys the partly set up object.
			go = UnitManager.instance.CreateAndMove(desc);

			var unit = go.GetComponent<Unit>();
			unit.SetLogic(logic);

			// Units carrying VaultCtrl are switched to their preview condition.
			VaultCtrl script = unit.GetComponent<VaultCtrl>();
			if(null != script)
			{
				script.SetPreviewCondition();
			}

			return go;
		}
		catch(System.Exception)
		{
			// とりあえず念のため
			if(null != go) { Destroy(go); }
		}
		return null;
	}
}
