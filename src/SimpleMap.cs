/*
 * Draws a 5-by-5 minimap around the local player as child sprites of this object and refreshes it
 * every frame. Each Update re-reads the battle scene's player and copies its seek status unless a
 * replay is running. PosObjectUpdate then builds a bit mask per cell from the floors of players,
 * portals, enemies and targets, and picks each cell's sprite name by that mask. GetActorMapPos
 * turns floor IDs into grid cells by scanning the scene's floor mapping. The first time the player
 * reaches a cell, that cell also gets a floor sprite and door sprites, and mapInfo records the
 * visit.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimpleMap : MonoBehaviour {
	
	public GameObject posDefaultSpriteObj;
	/// <summary>
	/// Indexed by the OR of the four cell flags in PosObjectUpdate, so it needs an entry for every
	/// value from 0 to 15.
	/// </summary>
	public string[] posSpriteNames;
	public GameObject developedFloorSpriteObj;
	public GameObject mapDoorUpSpriteObj;
	public GameObject mapDoorDownSpriteObj;
	public GameObject mapDoorLeftSpriteObj;
	public GameObject mapDoorRightSpriteObj;
	/// <summary>
	/// Pixel spacing between cells, with cell index 2 at the centre; with 24, index 0 is placed at
	/// +48 and index 4 at -48.
	/// </summary>
	public int squareSize = 24;
	
	// シーク対象のユニットid
	public int[] seekTargetUnit;
	
	/// <summary>
	/// Records which of a visited cell's four neighbours in the floor mapping hold a value.
	/// </summary>
	protected class MapDoorInfo
	{
		public bool up;
		public bool down;
		public bool left;
		public bool right;
		public MapDoorInfo(bool up, bool down, bool left, bool right)
		{
			this.up = up;
			this.down = down;
			this.left = left;
			this.right = right;
		}
	}
	
	/// <summary>
	/// A null entry means the cell has not yet been drawn; a non-null entry stops
	/// UpdateFloorObjects from drawing it again.
	/// </summary>
	protected MapDoorInfo[,] mapInfo;
	
	protected List<GameObject> floorObjects;
	protected List<GameObject> doorObjects;
	protected GameObject myPlayer;
	protected PlayerCtrl myPlayerCtrl;
	protected GameObject[,] posObjects;
	protected UISprite[,] posObjectSprites;
	protected bool skilling;
	
	/// <summary>
	/// Only the first call for a cell does work. It reads the four neighbours in the floor mapping,
	/// adding 1 to undo the border shift from GetActorMapPos, and spawns a floor sprite plus one
	/// door sprite per occupied neighbour at the position sprite's offset. The spawned objects stay
	/// in floorObjects and doorObjects.
	/// </summary>
	protected virtual void UpdateFloorObjects(int px, int pz)
	{
		BattleSceneCtrl battle = BattleSceneCtrl.instance;
		BattleFloorMap floorMap = battle.floorMap;
		
		if (mapInfo[pz, px] == null)
		{
			int?[,] mapping = floorMap.floorMapping;
			mapInfo[pz, px] = new MapDoorInfo(
				mapping[px + 1,	pz + 1 - 1].HasValue,
				mapping[px + 1,	pz + 1 + 1].HasValue,
				mapping[px + 1 - 1,	pz + 1].HasValue,
				mapping[px + 1 + 1,	pz + 1].HasValue);
			
			GameObject floorObj = GameObject.Instantiate(developedFloorSpriteObj) as GameObject;
			// The 2 here equals mapW / 2 in PosObjectUpdate, so floor and door sprites line up
			// with the position grid.
			int posOffX = px * squareSize - 2 * squareSize;
			int posOffZ = pz * squareSize - 2 * squareSize;
			
			floorObj.transform.parent = transform;
			floorObj.transform.localScale = new Vector3(1f, 1f, 1f);
			floorObj.transform.localPosition = new Vector3(-posOffX, -posOffZ, 0f);
			floorObjects.Add(floorObj);

			GameObject[] prefabs = new GameObject[]{mapDoorUpSpriteObj, mapDoorDownSpriteObj, mapDoorLeftSpriteObj, mapDoorRightSpriteObj};
			bool[] exits = new bool[]{mapInfo[pz, px].up, mapInfo[pz, px].down, mapInfo[pz, px].right, mapInfo[pz, px].left};
			for (int i = 0; i < 4; i++)
			{
				if (exits[i])
				{
					GameObject mapDoor = GameObject.Instantiate(prefabs[i]) as GameObject;
					
					mapDoor.transform.parent = transform;
					mapDoor.transform.localScale = new Vector3(1f, 1f, 1f);
					mapDoor.transform.localPosition = new Vector3(-posOffX, -posOffZ, 0f);
					doorObjects.Add(mapDoor);
				}
			}
		}
	}
	
	protected virtual void PosObjectUpdate()
	{
		int mapH = 5;
		int mapW = 5;
		// Rebuilt each frame, so marks from the previous frame do not linger.
		int[,] spriteTable = new int[mapH, mapW];
		
		// The 25 position sprites are created on the first call and reused after that.
		if (posObjects == null)
		{
			posObjects = new GameObject[mapH, mapW];
			posObjectSprites = new UISprite[mapH, mapW];
			
			for (int z = 0; z < mapH; z++)
			{
				for (int x = 0; x < mapW; x++)
				{
					GameObject obj = GameObject.Instantiate(posDefaultSpriteObj) as GameObject;
					posObjects[z, x] = obj;
					int posOffX = x * squareSize - mapW / 2 * squareSize;
					int posOffZ = z * squareSize - mapH / 2 * squareSize;
					obj.transform.parent = transform;
					obj.transform.localPosition = new Vector3(-posOffX, -posOffZ, 0f);
					obj.transform.localScale = new Vector3(1f, 1f, 1f);
					posObjectSprites[z, x] = obj.GetComponent<UISprite>();
				}
			}
		}
		
		// Flags are OR-ed per cell. For example, the player's cell also holding a seek target
		// gives 1 | 4 = 5, so posSpriteNames[5] is shown.
		const int POS_CUR = 1;
		const int POS_UNIT = 2;
		const int POS_SEEK = 4;
		const int POS_HIGHLIGHT = 8;
				
		// 今いる場所
		int pFloorID = myPlayerCtrl.onFloor;
		SimpleMap.Point curPoint = GetActorMapPos(pFloorID);
		// Null when the player's floor is not in the mapping; the cell is then left unmarked and
		// no floor sprite is added below.
		if (curPoint != null)
		{
			spriteTable[curPoint.y,curPoint.x] |= POS_CUR;
		}
		
		// ユニットのいる場所
		List<PlayerCtrl> players = PlayerCtrl.GetPlayerList();
		foreach (PlayerCtrl pCtrl in players)
		{
			if (pCtrl != myPlayerCtrl)
			{
				int floorID = pCtrl.onFloor;
				SimpleMap.Point point = GetActorMapPos(floorID);
				if (point != null)
				{
					spriteTable[point.y,point.x] |= POS_UNIT;
				}
			}
		}
		
		
		// ポータルのいる場所
		// 敵のいる場所
		// ターゲットのいる場所
		if (skilling)
		{
			// Seek marks are gathered only while skilling is true, and a portal group counts only
			// when it holds at least one portal.
			DictionaryList2<int, SummoningPortalCtrl> summoningGroup = BattleSceneCtrl.instance.summoningManager.getGroup();
			int[] keysSummoningGroup = summoningGroup.GetKeys();
			for (int i = 0; i < keysSummoningGroup.Length; i++) {
				if(summoningGroup[keysSummoningGroup[i]].Count > 0){
					int floorID = keysSummoningGroup[i];
					SimpleMap.Point point = GetActorMapPos(floorID);
					if (point != null)
					{
						spriteTable[point.y,point.x] |= POS_SEEK;
					}
				}
			}
			List<GameObject> enemyList = TALDAREN.SingletonMonoBehaviour<EnemyManager>.instance.enemyList;
			for (int i = 0; i < enemyList.Count; i++) {
				int floorId = GameInfoBrisanix.instance.SearchFloorID(enemyList[i]);
				SimpleMap.Point point = GetActorMapPos(floorId);
				if (point != null)
				{
					spriteTable[point.y,point.x] |= POS_SEEK;
				}
			}
			List<EnemyUnitCtrl> targets = BattleSceneCtrl.instance.targetableUnits;
			foreach (EnemyUnitCtrl p in targets) {
				// Stops comparing ids after the first match, since OR-ing the flag again would
				// change nothing.
				for (int j = 0; j < seekTargetUnit.Length; j++) {
					if (p.getBuildingId == seekTargetUnit[j]) {
						int floorID = p.GetFloorID();
						SimpleMap.Point point = GetActorMapPos(floorID);
						if (point != null)
						{
							spriteTable[point.y,point.x] |= POS_HIGHLIGHT;
						}
						break;
					}
				}
			}
		}
		
		// curPoint.x goes in as px and curPoint.y as pz, matching the [y, x] order used for
		// spriteTable and mapInfo.
		if (curPoint != null)
			UpdateFloorObjects(curPoint.x, curPoint.y);
				
		int spriteTableH = spriteTable.GetLength(0);
		int spriteTableW = spriteTable.GetLength(1);
		for (int z = 0; z < spriteTableH; z++)
		{
			for (int x = 0; x < spriteTableW; x++)
			{
				// The combined mask is used directly as the sprite-name index.
				string spr = posSpriteNames[spriteTable[z, x]];
				posObjectSprites[z, x].spriteName = spr;
			}
		}
	}
	
	public class Point
	{
		public int x;
		public int y;
		public Point(int x, int y) { this.x = x; this.y = y; }
	}
	
	// フロアIDからマップチップ座標に変換する
	// なければnullを返す
	private SimpleMap.Point GetActorMapPos(int floorIdInActor)
	{
		// Scans the mapping row by row and returns the first cell equal to the floor ID. The
		// result is shifted by one to drop the mapping's border, and it stores the row in x and
		// the column in y.
		BattleSceneCtrl battle = BattleSceneCtrl.instance;
		BattleFloorMap floorMap = battle.floorMap;
		int?[,] map = floorMap.floorMapping;
		int lh = map.GetLength(0);
		int lw = map.GetLength(1);
		for (int z = 0; z < lh; z++)
		{
			for (int x = 0; x < lw; x++)
			{
				if (map[z, x].HasValue && floorIdInActor == map[z, x])
				{
					return new SimpleMap.Point(z - 1, x - 1);
				}
			}
		}
		return null;
	}
	
	public static SimpleMap instance = null;
	
	protected virtual void Awake() {
		// Unity's bool test on an Object is true for a live one, so a second SimpleMap removes
		// only its own component and the first stays as instance.
		if (instance)
		{
			Destroy(this);
			return;
		}
		instance = this;
		floorObjects = new List<GameObject>();
		doorObjects = new List<GameObject>();
	}
	
	// Use this for initialization
	protected virtual void Start () {
		// Sized to the same 5-by-5 cell coordinates as the position grid.
		mapInfo = new MapDoorInfo[5, 5];
		
		myPlayer = BattleSceneCtrl.instance.myPlayer;
		if (myPlayer != null)
		{
			myPlayerCtrl = myPlayer.GetComponent<PlayerCtrl>();
		}	
	}
	
	// Update is called once per frame
	protected virtual void Update () {
		// Re-fetches the controller whenever the scene's player object differs from the cached
		// one.
		if (myPlayer == null || myPlayer != BattleSceneCtrl.instance.myPlayer)
		{
			myPlayer = BattleSceneCtrl.instance.myPlayer;
			if (myPlayer != null)
			{
				myPlayerCtrl = myPlayer.GetComponent<PlayerCtrl>();
			}	
		}
		if (myPlayerCtrl != null)
		{
			checkSeekCondition();
			PosObjectUpdate();
		}
	}
	
	protected void checkSeekCondition()
	{
		// During a replay, skilling keeps its last value instead of reading the player's status.
		if (!GameInfoBrisanix.instance.IsReplay())
		{
			skilling = myPlayerCtrl.status._seek;
		}
	}
}
