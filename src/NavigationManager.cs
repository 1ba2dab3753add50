/*
 * Builds Apex grid graphs for each floor and hands out obstacle, unit and portal components, as a
 * single shared instance. The floor-level CreateGridGraph makes a parent object and calls the
 * per-grid overload once for each config entry. Each of those calls sizes a grid and starts
 * GridComponent.CreateAndInitialize, raising DoCount until that grid's callback lowers it again,
 * so IsDone tells callers when every started grid has finished. Obstacles report grids whose cells
 * changed through DynamicObstacleUpdate, and LateUpdate clears that list, so
 * isDynamicObstacleUpdated holds only during the frame of a change. PrepareGridJunction searches
 * paths between the portals inside each grid in turn and connects or disconnects each pair by the
 * result.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Apex.WorldGeometry;
using Apex.Common;
using Apex.PathFinding;
using TALDAREN;

/// <summary>
///  ナビゲーション管理用クラス
/// </summary>
public class NavigationManager : MonoBehaviour {
	/// <summary>
	/// Counts grid initializations whose completion callback has not run yet; IsDone treats zero as
	/// finished.
	/// </summary>
	private int DoCount;

	/// <summary>
	/// ナビゲーションマネージャのインスタンス
	/// </summary>
	public static NavigationManager instance { get; private set; }

	/// <summary>歩ける場所の種類(Apex.Common.AttributeMask のビット)</summary>
	[System.Flags]
	public enum AreaMask
	{
		/// <summary>
		/// Each value is a separate bit, so the values can be combined as flags.
		/// </summary>
		Player = 0x01,
		Default = 0x02,
		Enemy = 0x04,
		Dynamic = 0x08,
		Unit = 0x10,
		NonWalkable = 0x20,
		BrisanixStone = 0x40
	}

	/// <summary>
	/// Grid component lists keyed by floor ID, filled through GetOrAddGridList.
	/// </summary>
	protected Dictionary<int, List<GridComponent>> GridDictionary;

	private void Awake() {
		// The first instance to wake becomes the shared one; a later duplicate destroys only its
		// own component, not its GameObject.
		if (instance == null) {
			instance = this;
		} else {
			Destroy(this);
		}
		GridCount = 0;
		GridDictionary = new Dictionary<int, List<GridComponent>>();
	}

	// Use this for initialization
	private void Start () {
	}

	// Update is called once per frame
	private void Update () {
	}

	/// <summary>
	/// On the first request for a floor, an empty list is registered and returned, so callers can
	/// append grids to it.
	/// </summary>
	public List<GridComponent> GetOrAddGridList(int floorID) {
		List<GridComponent> list;
		if (!GridDictionary.TryGetValue(floorID, out list)) {
			list = new List<GridComponent>();
			GridDictionary.Add(floorID, list);
		}
		return list;
	}

	public GridComponent CreateGridGraph(GameObject obj, Vector3 position, float floorSizeX, float floorSizeZ, float size, float sensitivity, string name, LayerMask layerMask, System.Action<Object> call) {
		var obstacleGraph = new GameObject(name);
		obstacleGraph.transform.parent = obj.transform;
		obstacleGraph.transform.localPosition = Vector3.zero;
		obstacleGraph.transform.localRotation = Quaternion.identity;

		var obstacleMap = obstacleGraph;


		GridConfig config = new GridConfig();
		// Cell counts are rounded up and then forced odd: a 16 wide floor with cell size 4 gives 4
		// cells, and the next line raises that to 5; 10 by 4 gives ceil(2.5) = 3, which stays 3.
		int x = (int)System.Math.Ceiling((double)floorSizeX/(double)size);
		int z = (int)System.Math.Ceiling((double)floorSizeZ/(double)size);
		x += 1-x%2;
		z += 1-z%2;

		var floorCenter = position;
		
		config.sizeX = x;
		config.sizeZ = z;
		config.cellSize = size;
		config.generateHeightmap = false;
		config.lowerBoundary = 2f;
		config.origin = floorCenter;
		config.obstacleSensitivityRange = sensitivity;
		config.layerMask = layerMask;


		// DoCount rises before initialization starts, so IsDone stays false until this grid's
		// callback lowers it again.
		++DoCount;
		var retComponent = GridComponent.CreateAndInitialize(obstacleMap, config, 1000, (GridComponent component) => {
			
			--DoCount;

			call.Invoke(component);
		});

		return retComponent;
	}

    /// <summary>
    /// グリッドグラフ作成
    /// </summary>
    public void CreateGridGraph(int floorID, GameObject obj, Vector3 position, float floorSizeX, float floorSizeZ, System.Action<Object> call) {
		// Common parent object for every grid built for this floor.
		var baseObj = new GameObject("gridgraph");
		baseObj.transform.parent = obj.transform;
		baseObj.transform.localPosition = Vector3.zero;
		baseObj.transform.localRotation = Quaternion.identity;

		var gridList = GetOrAddGridList(floorID);

        //地味に8, 4, 1の順番で作らないと駄目
		foreach (var nconfig in config) {
			// One grid per config entry. The same callback is passed every time, so it fires once
			// for each grid, not once per floor.
			var retComponent = CreateGridGraph(baseObj, position, floorSizeX, floorSizeZ, nconfig.cellSize, nconfig.obstacleSensitivity, nconfig.gridname, nconfig.layerMask, call);
			gridList.Add(retComponent);
		}
		// GridCount counts calls to this method, not individual grids.
		++GridCount;
	}

	public NavigationObstacle AddDynamicObstacle(int floorID, GameObject parent, bool enable = true) {
		var retComponent = parent.GetOrAddComponent<NavigationObstacle>();
		// With grid sensitivity turned off, AxisBounds uses the config's
		// dynamicObstacleSensitivity for this obstacle.
		retComponent.useGridObstacleSensitivity = false;
		retComponent.updateMode = DynamicObstacleBase.UpdateMode.OnRequest;
		retComponent.exceptionsMask = AttributeMask.Dynamic;

		int layerMask = 0;
		foreach (var nconfig in config) {
			layerMask |= nconfig.layerMask.value;
		}

		// SetFloor ends by switching the obstacle off, so the Toggle below decides its final
		// state.
		retComponent.SetFloor(floorID);
		retComponent.Toggle(enable);
		return retComponent;
	}

	public void CreatePortal(GameObject parent, Bounds bounds1, Bounds bounds2, string name, int layer) {
		var gameObj = new GameObject(name);
		gameObj.transform.parent = parent.transform;
		gameObj.transform.localPosition = Vector3.zero;
		gameObj.transform.localRotation = Quaternion.identity;
		gameObj.layer = layer;

		// A connector portal between the two bounds that only Enemy-attributed units may use.
		var portal = GridPortalComponent.Create<PortalActionNoneComponent>(gameObj, PortalType.Connector, bounds1, bounds2);
		portal.exclusiveTo = AttributeMask.Enemy;
	}

	public void AddPortal(GameObject parent, Bounds bounds1, Bounds bounds2) {
		var portalGraph = new GameObject("portal");
		portalGraph.transform.parent = parent.transform;
		portalGraph.transform.localPosition = Vector3.zero;
		portalGraph.transform.localRotation = Quaternion.identity;

		// For each config entry, one portal is created on the lowest layer set in its mask. Mask
		// 0b1100 gives layer 2, named gridname plus that layer's name; a mask of 0 creates no
		// portal.
		foreach (var nconfig in config) {
			int bit = 1;
			for (int i = 0; i < 32; ++i) {
				if (((int)nconfig.layerMask & bit) != 0) {
					CreatePortal(portalGraph, bounds1, bounds2, nconfig.gridname + "(" + LayerMask.LayerToName(i) + ")", i);
					break;
				}
				bit += bit;
			}
		}
	}

	public NavigationUnit AddUnit(int floorID, GameObject parent) {
		var retComponent = parent.GetOrAddComponent<NavigationUnit>();
		retComponent.SetFloor(floorID);
		return retComponent;
	}

    /// <summary>
    /// 障害物トライアングルに掛けるサイズの比率取得
    /// </summary>
    public float GetCustomDynamicSensitivity(LayerMask layerMask) {
		foreach (var obj in config) {
			// The whole mask must match exactly; if no entry matches, 0 is returned.
			if ((int)obj.layerMask == (int)layerMask) return obj.dynamicObstacleSensitivity;
		}
		return 0;
    }

    /// <summary>
    /// ナビゲーションマネージャを使用する準備ができているか
    /// </summary>
    /// <returns>準備ができているかどうか</returns> 
	public static bool IsEnable() {
		// The Unity object conversion yields false both for null and for a destroyed instance.
		return instance && instance.enabled;
	}

	[System.Serializable]
	public struct NavigationConfig
	{
		public float cellSize;
		public float obstacleSensitivity;//ex: 0.5f
		public float dynamicObstacleSensitivity;
		public string gridname;//ex: "Grid(Obstacle)"
		public LayerMask layerMask;
	}

	[SerializeField]
	public NavigationConfig[] config;

    /// <summary>
    /// レイヤー単位でのグリッド数
    /// </summary>
    public int GridCount { get; private set; }

    /// <summary>
    /// 作成最終処理を行っていないかどうか
    /// </summary>
    public bool IsDone { get { return DoCount == 0; } }

	/// <summary>
	/// Grids modified during the current frame. The same grid may appear more than once.
	/// </summary>
	public List<IGrid> ChangeDynamicObstacleGrid = new List<IGrid>();
	public bool isDynamicObstacleUpdated { get { return ChangeDynamicObstacleGrid.Count > 0; } }
	public void DynamicObstacleUpdate(IGrid grid) {
		ChangeDynamicObstacleGrid.Add(grid);
	}

	void LateUpdate() {
		ChangeDynamicObstacleGrid.Clear();
	}

	IEnumerator SearchRoutePortalToPortal(GridPortal portalOne, GridPortal portalTwo, int layer, System.Action<PathResult> callback) {
		var pathFinder = new NavigationPathFinder();
		// The midpoint between the centres of the portal's two bounds is the search endpoint.
		var positionOne = (portalOne.portalOneBounds.center + portalOne.portalTwoBounds.center) * 0.5f;
		var positionTwo = (portalTwo.portalOneBounds.center + portalTwo.portalTwoBounds.center) * 0.5f;
		yield return StartCoroutine(pathFinder.SearchCoroutine(positionOne, positionTwo, layer));
		callback(pathFinder.pathResult);
	}

	IEnumerator SearchRouteInternalGrid(IGrid grid, LayerMask layerMask) {
		// Finds the lowest set bit of the mask as a layer index; an empty mask leaves layer at 32.
		int bit = 1, layer = 0;
		for (layer = 0; layer < 32; ++layer) {
			if (((int)layerMask & bit) != 0) break;
			bit += bit;
		}

		var portals = new List<GridPortal>(grid.GetPortal());
		var portalArray = portals.ToArray();
		// Pairs are searched one after another. For 3 portals this gives (0,1), (0,2) and (1,2).
		// The callback can read i and j because the yield waits until that search and its callback
		// have finished.
		for (int i = 0; i < portalArray.Length-1; ++i){
			for (int j = 1; j < portalArray.Length; ++j){
				if (i == j) continue;
				yield return StartCoroutine(SearchRoutePortalToPortal(portalArray[i], portalArray[j], layer, (PathResult res) => {
					if (res.status == PathingStatus.Complete) {
						portalArray[i].ConnectPortal(portalArray[j]);
					} else {
						portalArray[i].DisconnectPortal(portalArray[j]);
					}
				}));
			}
		}
	}

	IEnumerator PrepareGridJunctionCoroutine() {
		foreach (var cfg in config) {
			// Grids are processed one at a time for each config layer.
			foreach (var g in GridManager.instance.grid(cfg.layerMask)) {
				yield return StartCoroutine(SearchRouteInternalGrid(g, cfg.layerMask));
			}
		}
	}

	public void PrepareGridJunction() {
		StartCoroutine(PrepareGridJunctionCoroutine());
	}

	class PortalNode {
		public GridPortal portal;
		public IGrid grid;
		public PortalNode prev;
		public List<PortalNode> link;
		public float cost;
		public Vector3 center;
	}
}
