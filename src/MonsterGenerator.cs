/*
 * Spawns networked monsters through RPCManager.Instantiate in two ways. The first is an RPC that,
 * after its first call, walks the monsters list and spawns each entry's num copies, one per frame,
 * at random points in a rectangle around this object. The second is a direct call that spawns one
 * monster inside a circle sized from the attached SummoningPortalCtrl's building master data. Both
 * build the prefab path from monster master data by id and level, and pass the monster id,
 * summoner id and level as instantiation data. Destroying the generator clears the shared monster
 * container.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// モンスタージェネレータ
/// </summary>
public class MonsterGenerator : Photon.MonoBehaviour
{
	/// <summary>
	/// 半径.
	/// </summary>
	const float Radious = 3f;
	const string MonsterPrefabPath = "Monsters";

	/// <summary>
	/// Set on the first GenerateMonsterOwnerSide call, so every later call returns without spawning
	/// again.
	/// </summary>
	private bool isTriggerd;
	/// <summary>
	/// Width (x) and depth (y) of the spawn rectangle centred on this transform; size (10, 6) gives
	/// x offsets in [-5, 5] and z offsets in [-3, 3].
	/// </summary>
	public Vector2 size;
	public List<Monster> monsters = new List<Monster>();


	void Awake()
	{
	}

	void Start()
	{
	}

	void OnDestroy()
	{
		// The null checks let the generator be destroyed when no AssetsManager or monster
		// container exists.
		AssetsManager assetsManager = AssetsManager.instance;
		if (assetsManager != null) {
			MonsterPrefabCtrl monsterContainer = assetsManager.monsterContainer;
			if (monsterContainer != null) {
				monsterContainer.Clear ();
			}
		}
	}

	public void Add(int id, int lv){
	}


	/// <summary>
	/// モンスター生成.
	/// </summary>
	[PunRPC]
	public void GenerateMonsterOwnerSide()
	{
		if( isTriggerd )
			return;

		isTriggerd = true;

		StartCoroutine(GenerateCoroutine());
	}

	/// <summary>
	/// モンスターを生成。
	/// </summary>
	/// <returns></returns>
	IEnumerator GenerateCoroutine()
	{
		foreach (Monster monster in this.monsters) {
			for (int i = 0; i < monster.num; i++) {
				GenerateMonster (monster);
				// Yielding after each spawn spreads the instantiations over frames, one per frame.
				yield return null;
			}
		}
	}

	private bool GenerateMonster( Monster monster )
	{
		//生成座標決定
		Vector3 spawnVector = new Vector3(
			Random.value * size.x - size.x * 0.5f,
			0.2f,
			Random.value * size.y - size.y * 0.5f) + transform.position;


		// Takes the digits after "Unit_" in this object's name as the summoner id; if the name
		// does not match, id stays 0.
		Regex regex = new Regex( "Unit_(?<id>(\\d+)?)" );
		Match match = regex.Match( gameObject.name );
		int id = 0;
		if( match.Success )
			id = int.Parse( match.Groups[ "id" ].Value );

		int lv = monster.lv;

		// Slot order is monster id, summoner id, level, the same as in the portal overload.
		object[] instantiationData = new object[ 3 ];
		instantiationData [0] = monster.id;
		instantiationData [1] = id;
		instantiationData [2] = lv;
		RPCManager.Instantiate (
			prefabName: MonsterPrefabPath + "/" + IdToPrefabName(monster.id, monster.lv),
			position: spawnVector,
			rotation: Quaternion.Euler (0, UnityEngine.Random.Range (-180f, 180f), 0),
			optdata: instantiationData);

		return true;
	}


	/// <summary>
	/// クエスト用に実データから敵を作る。[各データ参照]
	/// </summary>
	/// <param name="summonerID">召喚者のID。</param>
	/// <param name="monsterID">Monster m ID.</param>
	/// <param name="lv">Levelレベル。</param>
	public EnemyCtrl GenerateMonster(int summonerID, int monsterID, int lv){

		// ポータル見つからなければExceptionを喰らうだろう。
		SummoningPortalCtrl spc = this.GetComponent<SummoningPortalCtrl>();
		//生成座標決定
		Vector2 circle = UnityEngine.Random.insideUnitCircle * (Worker.WorkerMasterData.instance.buildingMaster [spc.unitType].size_x * 0.5f);
		// The circle radius is half the building's size_x, so a size_x of 4 keeps spawns within 2
		// units of the portal.
		Vector3 spawnVector = new Vector3 (circle.x, 0.08f, circle.y) + transform.position;

		string prefab = MonsterPrefabPath + "/" + IdToPrefabName(monsterID, lv);

		object[] instantiationData = new object[ 3 ];
		instantiationData [0] = monsterID;
		instantiationData [1] = summonerID;
		instantiationData [2] = lv;

		GameObject summoned = RPCManager.Instantiate (
			prefabName: prefab,
			position: spawnVector,
			rotation: Quaternion.Euler (0, UnityEngine.Random.Range (-180f, 180f), 0),
			optdata: instantiationData);

		// Returns null if the spawned object has no EnemyCtrl.
		return summoned.GetComponent<EnemyCtrl> ();
	}
	private enum MonsterID
	{
		Warg		= 1001,
		Mst_liz		= 1002,
		Dragon		= 1003
	}

	/// <summary>
	/// 生成する敵の名称取得
	/// </summary>
	/// <returns>The prefab name.</returns>
	/// <param name="id">Identifier.</param>
	/// <param name="level">Level.</param>
	string IdToPrefabName(int id, int level){
		Dictionary<int, MonsterMaster>  mm = Worker.WorkerMasterData.instance.monsterMaster;
		// Level is 1-based: level 1 reads level_info[0].
		return mm [id].level_info [level - 1].prefab;
	}

	public void OnPlayerEnter( GameObject triggerGO, PhotonView playerGO )
	{
	}


	/// <summary>
	/// データ
	/// </summary>
	public class Monster
	{

		/// <summary>
		/// モンスターid
		/// </summary>
		public int id;
		public int num;
		public int lv;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="ID"></param>
		/// <param name="num"></param>
		/// <param name="lv"></param>
		public Monster( int ID, int num, int lv )
		{
			id = ID;
			this.num = num;
			this.lv = lv;
		}
	}
}
