using UnityEngine;
using System.Collections.Generic;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class DebriManagerForBattleScene : MonoBehaviour
{
	#region Variable

	public static DebriManagerForBattleScene instance = null;

	public class DebriDesc
	{
		public string unitName;        // ユニット名 
		public int sizeX;          // Ｘ方向の大きさ
		public int sizeZ;          // Ｚ方向の大きさ
		public Vector3 position;    // 作成座標
		public Quaternion rotation;  // 向き
		public Vector3 scale;       // スケール
		public bool droppedMaterial; // 素材紙吹雪を落とすか
		public int floorID;        // 作成場所
		public int x;               // グリッドＸ座標
		public int z;               // グリッドＺ座標
		public int rotX;          // Ｘ方向の回転
		public int rotZ;          // Ｚ方向の回転
	}

	public List<DebriDesc> createRequests = new List<DebriDesc>();

	private Dictionary<int, DebriGrid> floorCount = new Dictionary<int, DebriGrid>();

	private GameObject folder;

	public GameObject dropEffectPrefab;

	#endregion

	#region Private Class
	private class DebriGrid
	{
		public byte[,] count;

		public DebriGrid(int sizeX, int sizeZ)
		{
			count = new byte[sizeX, sizeZ];
		}

		public byte this[int x, int z]
		{
			get { return count[x, z]; }
			set { count[x, z] = value; }
		}
	}
	#endregion

	#region Main Functions

	// Awake is called when the script instance is being loaded.
	void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		else
		{
			Destroy(this);
		}
	}

	void Start()
	{
		folder = GameObject.FindWithTag("Unit Folder");
	}

	void Update()
	{
		if (createRequests.Count > 0)
		{
			foreach (var desc in createRequests)
			{
				CreateDebri(desc);
			}
			createRequests.Clear();
		}
	}

	#endregion

	#region Private Functions

	private void CreateDebri(DebriDesc desc)
	{
		// プレファブ読み込み
		string fileName = string.Format("Buildings/Bld_rubble_{0}x{1}_prefab", desc.sizeZ, desc.sizeX);
		GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(fileName);

		if (prefab != null)
		{
			int count = 1;
			int minXIdx = desc.x;
			int maxXIdx = desc.x + desc.rotX + 1;
			int minZIdx = desc.z;
			int maxZIdx = desc.z + desc.rotZ + 1;

			bool[] count_check = new bool[16];

			if (floorCount.ContainsKey(desc.floorID))
			{
				DebriGrid dfc = floorCount[desc.floorID];
				for (int x = minXIdx; x <= maxXIdx; x++)
				{
					for (int z = minZIdx; z <= maxZIdx;z++)
					{

						int c = dfc[x, z];
						if (c < count_check.Length)
						{
							count_check[c] = true;
						}
					}
				}

				int idx = System.Array.IndexOf(count_check, false, 1);
				if (idx >= 0)
				{
					count = idx;
				}
			}
			else
			{
				DebriGrid debrigrid = new DebriGrid(18, 18);
				floorCount.Add(desc.floorID, debrigrid);
			}

			for (int x = desc.x + 1; x <= desc.x + desc.rotX; x++)
			{
				for (int z = desc.z + 1; z <= desc.z + desc.rotZ; z++)
				{
					floorCount[desc.floorID][x, z] = (byte)count;
				}
			}

			float offsetZ = (count - 1) * 0.00390625f;
			
			var position = new Vector3(desc.position.x, desc.position.y + offsetZ, desc.position.z);
			GameObject rubble = Instantiate(prefab, position, desc.rotation);
			rubble.transform.localScale = desc.scale;
			rubble.transform.parent = folder.transform;
			rubble.name = desc.unitName + "_rubble";

			if (desc.droppedMaterial)
			{
				var materialGO = new GameObject(this.name + "_material");
				materialGO.transform.position = desc.position;
				materialGO.transform.rotation = Quaternion.identity;

				var effect = Instantiate(dropEffectPrefab, Vector3.zero, Quaternion.identity);
				effect.transform.parent = materialGO.transform;
				effect.transform.localPosition = Vector3.zero;
				effect.transform.localRotation = Quaternion.identity;
				effect.AddComponent<MaterialDropEventReceiver>();
			}
		}
	}
	#endregion

	#region Public Functions

	public void Add(DebriDesc desc)
	{
		createRequests.Add(desc);
	}

	#endregion
}
