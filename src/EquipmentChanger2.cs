/*
 * Builds a character's look by loading equipment prefabs and grafting their skinned meshes onto
 * this object's own skeleton. The overload of Setup that takes slot numbers turns them and the
 * gender into resource paths and names, then either calls the parameterless Setup at once or
 * starts SetupAsync; SetupAsyncUI is a further loader that works in one call. Every loader first
 * destroys the meshes from its previous run. It then tries each slot's named prefab and then its
 * fallback, instantiates a temporary copy, lets Attach rebind its renderers to bones found by name
 * in transformHash, and destroys the copy. isCompleteSetup, isCancelSetup and coroutineCount
 * expose progress to callers and to pending load callbacks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;

public class EquipmentChanger2 : MonoBehaviour
{
	/// <summary>
	/// One slot: where its prefab lives, the name to try first and its fallback, the avatar taken
	/// from a loaded prefab's Animator, and the renderer objects now attached under the character.
	/// </summary>
	[Serializable]
	public class Equipment
	{
		public string path = null;
		public string name = null;
		public string fallbackname = null;
		public Avatar avatar = null;
		/// <summary>
		/// GameObjects moved under the character by Attach for this slot; loaders destroy them and
		/// reset this to null before loading anew.
		/// </summary>
		private GameObject[] objects = null;

		public GameObject[] GetObjects()
		{
			return objects;
		}

		public void SetObjects(GameObject[] objects)
		{
			this.objects = objects;
		}
	}

	/// <summary>
	/// 非同期プロセス中かを判断するためのプロパティ
	/// </summary>
	public bool isCompleteSetup = false;
	/// <summary>
	/// Set by OnDestroy and cleared by Setup; asynchronous load callbacks return early while it is
	/// true.
	/// </summary>
	public bool isCancelSetup = false;
	/// <summary>
	/// Number of asynchronous loads started and not yet answered: raised before each load begins
	/// and lowered first thing in its callback.
	/// </summary>
	public int coroutineCount { get; private set; }

	/// <summary>
	/// ゲームオブジェクトのメッシュを転送するためのHashtable
	/// </summary>
	private Hashtable transformHash;

	[SerializeField]
	private Equipment m_head1;
	[SerializeField]
	private Equipment m_head2;
	[SerializeField]
	private Equipment m_arm;
	[SerializeField]
	private Equipment m_body;
	[SerializeField]
	private Equipment m_leg;
	[SerializeField]
	private Equipment m_weapon;

	public Equipment head1 { 
		get{ return m_head1; }
		set{ m_head1 = value ; }
	}
	public Equipment head2 { 
		get { return m_head2; }
		set { m_head2 = value; }
	}
	public Equipment arm { 
		get{ return m_arm; }
		set{ m_arm = value; }
	}
	public Equipment body { 
		get{ return m_body; }
		set{ m_body = value; }
	}
	public Equipment leg { 
		get{ return m_leg; }
		set{ m_leg = value; }
	}
	public Equipment weapon { 
		get{ return m_weapon; }
		set{ m_weapon = value; }
	}

	/// <summary>
	/// Indexed by weaponCategoryNo together with WeaponCategoryStr, so the two arrays must keep the
	/// same length and order; entry 0 has no folder or code.
	/// </summary>
	string[] WeaponCategoryFolder = {
		string.Empty,
		"Twin Blades",
		"Broadsword",
		"Bow",
		"Staff",
		"Knuckles",
		"Axe",
	};

	string[] WeaponCategoryStr = {
		string.Empty,
		"twb",
		"swd",
		"bow",
		"stf",
		"knk",
		"axe",
	};

	/// <summary>
	/// Maps each GameObject name in this object's hierarchy, itself included, to its Transform so
	/// Attach can find bones by name; it must have run before any loader calls Attach.
	/// </summary>
	void Awake()
	{
		Transform[] allTransform = this.GetComponentsInChildren<Transform>();
		transformHash = new Hashtable();
		for( int i = 0; i < allTransform.Length; ++i )
		{
			Transform transform = allTransform[i];
			 
			//名前が衝突したら、無視する。
			if( transformHash.ContainsKey( transform.gameObject.name ) == false )
			{
				transformHash.Add( transform.gameObject.name, transform );
			}
		}
	}

	#region UNITY_FUNCTION
	void OnDestroy()
	{
		// Lets load callbacks still pending after destruction skip instantiating and attaching.
		this.isCancelSetup = true;
	}
	#endregion

	/// <summary>
	/// 装備をつける。装備できない場合は、何もしない
	/// </summary>
	/// <param name="aGender">キャラクターの性別</param>
	/// <param name="helmetNo">兜の番号 -1で装備無し なしだが顔の変更</param>
	/// <param name="armorNo">鎧の番号 -1で装備無し</param>
	/// <param name="gauntletNo">篭手の番号 -1で装備無し</param>
	/// <param name="bootsNo">ブーツの番号 -1で装備無し</param>
	/// <param name="weaponNo">武器の番号 -1で装備無し</param>
	public void Setup(CommonDefine.Gender aGender, int helmetNo, int armorNo, int gauntletNo, int bootsNo, int weaponCategoryNo, int weaponNo,  int hairNo, int headNo)
	{
		// Reset before choosing names so callers polling isCompleteSetup see the new run as
		// unfinished.
		this.isCompleteSetup = false;
		this.isCancelSetup = false;
		this.coroutineCount = 0;

		// Gender picks the letter used in every resource name, "m" unless FEMALE.
		string prefex = "m";
		if (aGender == CommonDefine.Gender.FEMALE)
		{
			prefex = "f";
		}

		// Helmet numbers above zero name a helmet prefab; female with helmetNo 3 gives
		// Equipments/Helmets/Amr_hlm_f_03_prefab, while a negative number leaves the name empty so
		// the slot is skipped.
		if (helmetNo > 0)
		{
			this.head1.path = "Equipments/Helmets";
			this.head1.name = "Amr_hlm_" + prefex + "_" + string.Format("{0:00}", helmetNo) + "_prefab";
		}
		else
		{
			this.head1.name = string.Empty;
		}
		this.head1.fallbackname = "Amr_hlm_" + prefex + "_01_prefab";

		// Zero puts a hair prefab chosen by hairNo into head1 instead, with its own fallback;
		// hairNo 2 for a male gives Cha_m_hair_02_prefab.
		if (helmetNo == 0)
		{
			this.head1.path = "Equipments/Heads";
			this.head1.name = "Cha_" + prefex + "_hair_" + string.Format("{0:00}", hairNo) + "_prefab";
			this.head1.fallbackname = "Cha_" + prefex + "_hair_01_prefab";
		}

		if (headNo > 0)
		{
			this.head2.path = "Equipments/Heads";
			this.head2.name = "Cha_" + prefex + "_head_" + string.Format("{0:00}", headNo) + "_prefab";
		}
		else
		{
			this.head2.name = string.Empty;
		}
		this.head2.fallbackname = "Cha_" + prefex + "_head_01_prefab";

		// Body-part slots accept zero, which yields an _00_ name, and only negative numbers leave
		// the slot empty; the fallback is always number 01.
		if (gauntletNo >= 0)
		{
			this.arm.path = "Equipments/Gloves";
			this.arm.name = "Amr_glv_" + prefex + "_" + string.Format("{0:00}", gauntletNo) + "_prefab";
		}
		else
		{
			this.arm.name = string.Empty;
		}
		this.arm.fallbackname = "Amr_glv_" + prefex + "_01_prefab";

		if (armorNo >= 0)
		{
			this.body.path = "Equipments/Body Armor";
			this.body.name = "Amr_bda_" + prefex + "_" + string.Format("{0:00}", armorNo) + "_prefab";
		}
		else
		{
			this.body.name = string.Empty;
		}
		this.body.fallbackname = "Amr_bda_" + prefex + "_01_prefab";

		if (bootsNo >= 0)
		{
			this.leg.path = "Equipments/Boots";
			this.leg.name = "Amr_bts_" + prefex + "_" + string.Format("{0:00}", bootsNo) + "_prefab";
		}
		else
		{
			this.leg.name = string.Empty;
		}
		this.leg.fallbackname = "Amr_bts_" + prefex + "_01_prefab";

		// For weaponCategoryNo 2 and weaponNo 5 this gives
		// Equipments/Weapons/Broadsword/Wpn_swd_05_prefab.
		if (weaponNo >= 0)
		{
			this.weapon.path = "Equipments/Weapons/" + WeaponCategoryFolder[weaponCategoryNo];
			this.weapon.name = string.Format("Wpn_{0}_{1:00}_prefab", WeaponCategoryStr[weaponCategoryNo], weaponNo);
		} else
		{
			this.weapon.name = string.Empty;
		}
		// The fallback indexes the category array even when weaponNo is negative, so
		// weaponCategoryNo must be between 0 and 6 on every call.
		this.weapon.fallbackname = string.Format("Wpn_{0}_{1:00}_prefab", WeaponCategoryStr[weaponCategoryNo], 1);

		//箱庭では非同期でキャラクターを生成しない
		if( SceneManager.GetActiveScene().name == "BattleGame_Hakoniwa" && this.gameObject.tag == "Player" )
		{
			// This path finishes within the same frame, so isCompleteSetup can be set right after
			// it.
			this.Setup();
			this.isCompleteSetup = true;
		}
		else
		{
			StartCoroutine(SetupAsync());
		}
		
	}

	/// <summary>
	/// Loads every slot within one frame, in the order head1, head2, arm, body, leg, weapon.
	/// </summary>
	public void Setup()
	{
		Equipment[] equipList = new[]
		{
			this.head1,
			this.head2,
			this.arm,
			this.body,
			this.leg,
			this.weapon,
		};
		
		// Destroys the meshes from the previous setup first so repeated calls do not stack
		// equipment.
		foreach(var equip in equipList)
		{
			if( equip.GetObjects() != null )
			{
				foreach (var go in equip.GetObjects())
				{
					Destroy(go);
				}

				equip.SetObjects(null);
			}
		}

		// Starts true and turns false once a loaded head1 carries an EquipmentProperty with
		// eraceHead set; head1 comes before head2 in the list, so head2 is then skipped.
		bool isEraceHead = true;
		foreach (var equip in equipList)
		{
			if(!isEraceHead && equip == this.head2 ){ continue; }
			if( equip.name == string.Empty ){ continue; }


			GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>( equip.path + "/" + equip.name );
			if( prefab == null )
			{
				prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>( equip.path + "/" + equip.fallbackname );
			}

			// The slot is skipped when both the named and the fallback load return null.
			if( prefab == null ){ continue; }
			// Temporary instance; Attach moves its renderers under this object and the rest is
			// destroyed below.
			GameObject go = Instantiate(prefab, this.transform.position, this.transform.rotation);
			
			EquipmentProperty eq = go.GetComponent<EquipmentProperty>();
			if( eq != null )
			{
				if( eq.eraceHead )
				{
					isEraceHead = false;
				}
			}

			var objects = Attach(go);
			equip.SetObjects(objects);

			var animator = go.GetComponent<Animator>();
			if (animator != null)
			{
				equip.avatar = animator.avatar;
			}
			// Destroying the copy after Attach leaves only the reparented renderer objects alive.
			Destroy(go);
		}
		
		//アニメーションをくっつける
		Animator myAnim = GetComponent<Animator>();
		// Only fills an empty avatar, taking the first slot in list order that supplied one.
		if (myAnim.avatar == null)
		{
			foreach (var equip in equipList)
			{
				if (equip.avatar != null)
				{
					myAnim.avatar = equip.avatar;
					break;
				}
			}
		}
	}

	/// <summary>
	/// 非同期で装備を読み込む
	/// </summary>
	public IEnumerator SetupAsync()
	{
		// Non-head slots, started one per frame through LoadEquipAsysnc; the two head slots are
		// handled by one chained load below.
		var equipList = new[]{
			this.arm,
			this.body,
			this.leg,
			this.weapon,
		};

		// Waits a frame before destroying the old meshes and another after, so clearing and the
		// new loads happen in separate frames.
		yield return null;

		List<Equipment> clearEquip = new List<Equipment> ();
		clearEquip.AddRange (equipList);
		clearEquip.Add (this.head1);
		clearEquip.Add (this.head2);
		foreach (var equip in clearEquip)
		{
			if( equip.GetObjects() != null )
			{
				foreach (var go in equip.GetObjects())
				{
					Destroy(go);
				}

				equip.SetObjects(null);
			}
		}

		yield return null;

		// Counts finished slots; the wait below ends when it reaches six, so every path through
		// the loads must add exactly one per slot.
		int idx = 0;

		foreach (var equip in equipList)
		{
			// An empty slot counts as done at once.
			if( equip.name == string.Empty )
			{
				idx++;
				continue;
			}

			// The callback runs after the load finishes, also when cancelled, so idx still
			// advances.
			StartCoroutine(LoadEquipAsysnc(equip, () =>
			{
				idx++;
			}));
			yield return null;
		}

		//頭装備品
		this.coroutineCount++;
		// head1's callback accounts for two slots: head2 adds one, either in its nested callback
		// or directly when skipped, and head1 adds one; when no prefab can be shown both are added
		// at once.
		StartCoroutine(AssetsManager.instance.LoadResourceFromCacheAsync<GameObject>(this.head1.path + "/" + this.head1.name, (obj) =>
		{
			this.coroutineCount--;

			if( this.isCancelSetup ){ return; }

			GameObject prefab = null;
			// An empty head1 name still takes this path with no prefab, so head2 is then loaded on
			// its own.
			if( this.head1.name == string.Empty )
			{
				prefab = null;
			} else if( obj == null )
			{
				prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(this.head1.path + "/" + this.head1.fallbackname );
			} else
			{
				prefab = obj;
			}

			if( prefab != null || this.head1.name == string.Empty )
			{

				GameObject go = prefab != null ? Instantiate(prefab, this.transform.position, this.transform.rotation) : null;
				var eq = go != null ? go.GetComponent<EquipmentProperty>() : null;
				// head2 is loaded unless the head1 prefab has an EquipmentProperty with eraceHead
				// set; a head1 without that component keeps head2.
				if( eq == null || eq.eraceHead == false )
				{
					this.coroutineCount++;
					StartCoroutine(AssetsManager.instance.LoadResourceFromCacheAsync<GameObject>(this.head2.path + "/" + this.head2.name, (obj2) =>
					{
						this.coroutineCount--;

						if( this.isCancelSetup ){ return; }

						GameObject prefab2 = null;
						// head2's name is not checked here, so an empty name ends in the fallback
						// prefab.
						if( obj2 == null )
						{
							prefab2 = AssetsManager.instance.LoadResourceFromCache<GameObject>(this.head2.path + "/" + this.head2.fallbackname );
						} else
						{
							prefab2 = obj2;
						}

						if( prefab2 != null )
						{
							GameObject go2 = Instantiate(prefab2, this.transform.position, this.transform.rotation);
					
							var objects2 = Attach(go2);
							this.head2.SetObjects(objects2);
							// Hidden until the wait loop below shows all slots together.
							foreach( var o2 in objects2 )
							{
								o2.SetActive(false);
							}
							Destroy(go2);
						}

						idx++;
					}));
				} else
				{
					idx++;
				}

				// head1's renderers are not hidden here, so they can show before the other slots
				// finish.
				if( go != null )
				{
					var objects = Attach(go);
					this.head1.SetObjects(objects);

					Destroy(go);
				}

				idx++;
			} else
			{
				idx += 2;
			}
		}));


		List<Equipment> allEquip = new List<Equipment> ();
		allEquip.AddRange (equipList);
		allEquip.Add (this.head1);
		allEquip.Add (this.head2);
		//アニメーションをくっつける
		{
			// Polls once per frame until all six slots are counted.
			while (idx != allEquip.Count)
			{
				yield return null;
			}
			var myAnim = this.GetComponent<Animator>();
			foreach (var equip in allEquip)
			{
				var objs = equip.GetObjects();
				if( objs != null )
				{
					foreach( var o in objs )
					{
						o.SetActive(true);
					}
				}

				if( myAnim != null )
				{

					// Takes the first avatar found in order arm, body, leg, weapon, head1, head2;
					// in this run only LoadEquipAsysnc sets avatars, for the four non-head slots.
					if( myAnim.avatar == null )
					{
						if (equip.avatar != null)
						{
							myAnim.avatar = equip.avatar;
						}
					}
				}
			}
		}

		this.isCompleteSetup = true;
	}

	/// <summary>
	/// Waits on the load coroutine, so callback runs only once the slot's meshes are attached and
	/// hidden, or once the load has returned while cancelled.
	/// </summary>
	private IEnumerator LoadEquipAsysnc(Equipment eq, Action callback )
	{
		GameObject prefab = null;
		GameObject go = null;

		this.coroutineCount++;
		yield return StartCoroutine(AssetsManager.instance.LoadResourceFromCacheAsync<GameObject>(eq.path + "/" + eq.name, (obj) =>
		{
			this.coroutineCount--;

			if( this.isCancelSetup ){ return; }

			// A null result falls back to the fallback name, loaded from the cache without
			// waiting.
			if( obj == null )
			{
				prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(eq.path + "/" + eq.fallbackname );
			} else
			{
				prefab = obj;
			}

			if( prefab != null )
			{
				go = Instantiate(prefab, this.transform.position, this.transform.rotation);

				var animator = go.GetComponent<Animator>();
				if(animator != null )
				{
					eq.avatar = animator.avatar;
				}
				

				var objects = Attach(go);
				eq.SetObjects(objects);
				foreach( var obj2 in objects )
				{
					obj2.SetActive(false);
				}

				Destroy(go);

			}
		} ) );



		// Invoked whatever the outcome, including cancellation and a missing prefab.
		callback.Invoke();

	}

	/// <summary>
	/// UIでのアタッチ
	/// </summary>
	public void SetupAsyncUI()
	{
		// Loads everything within this one call; nothing is hidden and no avatar is assigned.
		var setupList = new []
		{
			this.arm,
			this.body,
			this.leg,
			this.weapon,
		};

		foreach (var equip in new[] { this.arm, this.body, this.leg, this.weapon, this.head1, this.head2 })
		{
			if( equip.GetObjects() != null )
			{
				foreach (var go in equip.GetObjects())
				{
					Destroy(go);
				}

				equip.SetObjects(null);
			}
		}

		//頭以外の装備
		foreach (var equip in setupList)
		{
			if( equip.name == string.Empty ){ continue; }

			GameObject prefab = null;
			GameObject go = null;

			var p = AssetsManager.instance.LoadResourceFromCache<GameObject>(equip.path + "/" + equip.name );
			if( p == null )
			{
				prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(equip.path + "/" + equip.fallbackname );
			} else
			{
				prefab = p;
			}

			if( prefab != null )
			{
				go = Instantiate(prefab, this.transform.position, this.transform.rotation);

				var objects = Attach(go);
				equip.SetObjects(objects);
				
				Destroy(go);

			}
		}

		//頭
		GameObject pre2 = null;
		GameObject go2 = null;
		
		var head1Prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(this.head1.path + "/" + this.head1.name );
		if( head1Prefab == null )
		{
			pre2 = AssetsManager.instance.LoadResourceFromCache<GameObject>(this.head1.path + "/" + this.head1.fallbackname );
		} else
		{
			pre2 = head1Prefab;
		}

		// Unlike SetupAsync, head2 is added only when the head1 prefab carries an
		// EquipmentProperty whose eraceHead is false; a head1 without the component gets no head2,
		// and an empty head1 name gets neither.
		if( pre2 != null && this.head1.name != string.Empty )
		{
			go2 = Instantiate(pre2, this.transform.position, this.transform.rotation);
			var eq = go2.GetComponent<EquipmentProperty>();
			if( eq != null && eq.eraceHead == false )
			{
				GameObject prefab3 = null;
				GameObject go3 = null;

				var p3 = AssetsManager.instance.LoadResourceFromCache<GameObject>(this.head2.path + "/" + this.head2.name );

				if( p3 == null )
				{
					prefab3 = AssetsManager.instance.LoadResourceFromCache<GameObject>(this.head2.path + "/" + this.head2.fallbackname );
				} else
				{
					prefab3 = p3;
				}

				if( prefab3 != null )
				{
					go3 = Instantiate(prefab3, this.transform.position, this.transform.rotation);
					
					var objects3 = Attach(go3);
					this.head2.SetObjects(objects3);
					Destroy(go3);
				}
			}

			var objects = Attach(go2);
			this.head1.SetObjects(objects);

			Destroy(go2);
		}
	}

	/// <summary>
	/// つける
	/// </summary>
	private GameObject[] Attach(GameObject equip)
	{
		// GetComponentsInChildren without arguments leaves out renderers on inactive objects.
		SkinnedMeshRenderer[] parts = equip.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer part in parts)
		{
			// Each bone is replaced, at the same index, by the character's transform with the same
			// name, keeping the order the mesh's bone weights refer to; a name missing from
			// transformHash leaves null in that slot.
			Transform[] newbones = new Transform[part.bones.Length];
			Transform newRootBone = null;
			int j = 0;
			foreach (Transform currentbone in part.bones)
			{
				Transform gameObject = null;
				//名前で登録されているかチェック
				gameObject = transformHash[currentbone.gameObject.name] as Transform;
				if( gameObject == null )
				{
					j++;
					continue;
				}

				newbones[j] = gameObject;
				// rootBone ends up as the matched transform, or null when the original root had no
				// match.
				if (part.rootBone == currentbone)
				{
					newRootBone = newbones[j];
				}
				j++;
			}


			part.rootBone = newRootBone;
			part.bones = newbones;
		}

		//シルエットを描画されないようにlocalBoundsを狭める（shadow-Castを有効にしていないと無意味だけど
		GameObject[] returnObjects = new GameObject[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			SkinnedMeshRenderer part = parts[i];
			Bounds bounds = part.localBounds;
			// Keeps the center and sets the half-size to 3 on each axis, a box 6 units wide.
			bounds.extents = new Vector3(3f, 3f, 3f);
			part.localBounds = bounds;
			// Reparenting under the character keeps the renderer alive when the caller destroys
			// the temporary instance.
			part.transform.parent = this.transform;

			returnObjects[i] = part.gameObject;
		}
		return returnObjects;
	}
}
