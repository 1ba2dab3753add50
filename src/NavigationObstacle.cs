/*
 * Marks Apex grid cells covered by this object's collider as dynamically blocked and releases them
 * when it moves away or is switched off. A blocking update waits until NavigationManager reports
 * IsDone, then collects the layer-keyed grids at the object's position and releases the grids from
 * the previous update. It then runs a cached AxisBounds for each grid and layer: Prepare swaps its
 * two cell buffers and returns the cell range covering the old and new footprint. Update collects
 * the cells the collider overlaps, and Resolve adds the obstacle to newly covered cells and
 * removes it from cells it left. Changed grids are reported to NavigationManager, and their
 * sections are touched when causesReplanning is set. SetFloor registers the collider in
 * BattleSceneCtrl's dynamic collider list for the floor and layer.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Apex.Common;
using Apex.DataStructures;
using Apex.WorldGeometry;

public class NavigationObstacle : DynamicObstacleBase {
	/// <summary>
	/// 障害物バウンズ管理クラス
	/// </summary>
	private Dictionary<KeyValuePair<int, IGrid>, IActualBounds> _actualBoundsList;
	/// <summary>
	/// Layer-and-grid pairs blocked by the last update; used to release cells when unblocking or
	/// when a new grid set arrives.
	/// </summary>
	private List<KeyValuePair<int, IGrid>> _lastGrid;

	/// <summary>
	/// レイヤ上にある行動クラスのコライダ   
	/// 行動クラス外から実行している為行動クラスより上のGetComponentはできない
	/// </summary>
	protected Dictionary<int, BattleSceneCtrl.ColliderInfo> coldic;
	/// <summary>
	/// NEで使用していた物 ナビと問題ないよね
	/// 始めて処理実行時に取得する
	/// </summary>
	protected List<Collider> loscollist;

	/// <summary>
	/// Read only by the GridComponent-list overload of UpdateCells.
	/// </summary>
	private int layerMask;

	public void SetLayer(int layerMask) {
		this.layerMask = layerMask;
	}

	public void SetFloor(int floorID) {
		// The collider leaves the previous floor's list before it joins the new one, so a floor
		// change does not leave it registered twice.
		var box = GetComponent<Collider>();
		if (loscollist != null && box != null) {
			loscollist.Remove(box);
		}


		coldic = BattleSceneCtrl.instance.GetOrAddColliderDictionary(floorID);
		loscollist = BattleSceneCtrl.instance.GetOrAddDynamicColliderList(coldic, gameObject.layer);
		if (loscollist != null && box != null) {
			loscollist.Add(box);
		}
		// The obstacle ends up switched off; callers such as AddDynamicObstacle toggle it on
		// afterwards.
		Toggle(false);
	}

	protected override void OnAwake() {
		// Cache of AxisBounds keyed by layer and grid, created on first awake.
		if (_actualBoundsList == null) {
			_actualBoundsList = new Dictionary<KeyValuePair<int, IGrid>, IActualBounds>();
		}
	}

	protected override void OnStartAndEnable () {
		base.OnStartAndEnable();
		// The floor comes from ActorCtrl when present; otherwise it is looked up from the game
		// object.
		var actor = GetComponent<ActorCtrl>();
		if (actor != null) {
			SetFloor(actor.GetFloorID());
		} else {
			SetFloor(GameInfoBrisanix.instance.SearchFloorID(gameObject));
		}
	}

	public void DelayedDestroy(float time) {
		StartCoroutine(DelayedDestroyCoroutine(time));
	}

	protected IEnumerator DelayedDestroyCoroutine(float t) {
		yield return new WaitForSeconds(t);
		// The obstacle is switched off and one frame passes before the GameObject is destroyed.
		Toggle(false);
		yield return null;
		Destroy(gameObject);
	}

	/// <summary>
	/// Visualization is not needed when the grid is rendered separately.
	/// グリッド単位で描画されているので何も行わない
	/// </summary>
	public override void RenderVisualization() {
	}

	protected override void UpdateCells(bool block) {
		// Unblocking releases every grid from the last update and forgets them; the current
		// position plays no part.
		if (!block) {
			if (_lastGrid != null && _lastGrid.Count > 0){
				UpdateCells(_lastGrid, false);
				_lastGrid.Clear();
			}
			return;
		}

		if (_transform == null) {
			return;
		}

		// No cells are blocked until every grid the manager started has finished initializing.
		if (!NavigationManager.instance.IsDone) {
			return;
		}


		var grid = new List<KeyValuePair<int, IGrid>>();
		// If no grids are found here, nothing changes and the previous blocking stays in place.
		if (!GridManager.instance.GetGrids(_transform.position, grid)) {
			return;
		}
		UpdateCellsForGrid(grid, block);
	}

    /// <summary>
    /// グリッドかする障害物状況更新着火
    /// </summary>
    /// <param name="grid">更新するグリッド</param>
    /// <param name="block">True=セルを障害物でブロック, False=すでにブロックされたセルの障害物情報の解除</param> 
	private void UpdateCellsForGrid(List<KeyValuePair<int, IGrid>> grid, bool block) {
		// List.Equals compares references and grid is always a new list, so whenever _lastGrid has
		// entries its cells are released first. As a result, every blocking update releases the
		// previous cells and then marks them again.
		if (_lastGrid != null && !grid.Equals(_lastGrid) && _lastGrid.Count > 0) {
			UpdateCells(_lastGrid, false);
		}

		_lastGrid = grid;
		// An empty grid set only replaces _lastGrid, leaving nothing blocked.
		if (grid.Count > 0) {
			UpdateCells(grid, block);
		}
	}

    /// <summary>
    /// 指定したグリッド内の全てのセルの障害物状況更新
    /// </summary>
    /// <param name="list">更新するグリッド</param>
    /// <param name="block">True=セルを障害物でブロック, False=すでにブロックされたセルの障害物情報の解除</param> 
	private void UpdateCells(List<GridComponent> list, bool block) {
		// Every grid uses the single layer set through SetLayer, rather than a per-grid key.
		foreach (var x in list) {
			UpdateCells(x.grid, (LayerMask)layerMask, block);
		}
	}

	private void UpdateCells(List<KeyValuePair<int, IGrid>> grid, bool block) {
		foreach (var x in grid) {
			UpdateCells(x.Value, (LayerMask)x.Key, block);
		}
	}

    /// <summary>
    /// レイヤーに対する条件情報取得
    /// </summary>
	private IActualBounds GetActualBounds(IGrid grid, LayerMask layerMask) {
		IActualBounds bounds = null;
		// Each layer and grid pair keeps its own AxisBounds, so the previous-cell state survives
		// across updates.
		var key = new KeyValuePair<int, IGrid>((int)layerMask, grid);
		if (!_actualBoundsList.TryGetValue(key, out bounds)) {
			// The collider type decides which collision checker the new bounds use.
			bounds = new AxisBounds(GetComponent<Collider>(), this, layerMask);
			_actualBoundsList.Add(key, bounds);
		}
		return bounds;
	}

    /// <summary>
    /// 指定したグリッド内のセルの障害物情報を更新
    /// コストなどを変更
    /// </summary>
    /// <param name="grid">更新するグリッド</param>
    /// <param name="layerMask">レイヤー</param> 
    /// <param name="block">True=セルを障害物でブロック, False=すでにブロックされたセルの障害物情報の解除</param> 
    private void UpdateCells(IGrid grid, LayerMask layerMask, bool block) {
		var matrix = grid.cellMatrix;
		var actual = GetActualBounds(grid, layerMask);
		// Prepare both swaps the cell buffers and gives the range to scan; when unblocking it
		// returns only the old range.
		var coverage = actual.Prepare(matrix, block);

		var matrixData = matrix.rawMatrix;

		bool modified = false;

		for (var c = coverage.minColumn; c <= coverage.maxColumn; ++c) {
			for (var r = coverage.minRow; r <= coverage.maxRow; ++r) {
				var cell = matrixData[c, r];

				actual.Update(cell);
			}
		}
		// Only Resolve reports changes, because Update always returns false.
		modified = actual.Resolve();
		if (modified && causesReplanning) {
			grid.TouchSections(coverage);
		}

		if (modified) {
			// Reporting the grid makes isDynamicObstacleUpdated true for the rest of this frame.
			NavigationManager.instance.DynamicObstacleUpdate(grid);
		}
    }

    /// <summary>
    /// 指定されたコライダに対する当たり判定
    /// </summary>
	private abstract class ICollisionChecker {
		public abstract bool Intersect(Bounds a, Bounds b);
	}

	/// <summary>
	/// Tests a circle on XZ against cell box b by summing squared distances outside the box on x
	/// and z; a is ignored. Centre x 0 with box min x 0.5 gives d = 0.25, which is below a squared
	/// radius of 1, so it counts as a hit.
	/// </summary>
	private class SphereCollisionChecker : ICollisionChecker {
		private SphereCollider _sphere;

		public SphereCollisionChecker(SphereCollider sphere) {
			_sphere = sphere;
		}

		public override bool Intersect(Bounds a, Bounds b) {
			float d = 0;
			Vector3 p = _sphere.transform.TransformPoint(_sphere.center);
			// The radius is scaled by the transform, and the larger of the x and z results is
			// used.
			Vector3 t = _sphere.transform.TransformVector(new Vector3(_sphere.radius, _sphere.radius, _sphere.radius));
			float tt = Mathf.Max(t.x, t.z);
			float r = tt * tt;

			if (p.x < b.min.x) d += (p.x - b.min.x) * (p.x - b.min.x);
			if (p.x > b.max.x) d += (p.x - b.max.x) * (p.x - b.max.x);
			if (p.z < b.min.z) d += (p.z - b.min.z) * (p.z - b.min.z);
			if (p.z > b.max.z) d += (p.z - b.max.z) * (p.z - b.max.z);
			return d < r;
		}
	}

	/// <summary>
	/// Uses the same XZ circle test as the sphere checker with the capsule's radius; its height and
	/// direction play no part.
	/// </summary>
	private class CapsuleCollisionChecker : ICollisionChecker {
		private CapsuleCollider _capsule;

		public CapsuleCollisionChecker(CapsuleCollider capsule) {
			_capsule = capsule;
		}

		public override bool Intersect(Bounds a, Bounds b) {
			float d = 0;
			Vector3 p = _capsule.transform.TransformPoint(_capsule.center);
			Vector3 t = _capsule.transform.TransformVector(new Vector3(_capsule.radius, _capsule.radius, _capsule.radius));
			float tt = Mathf.Max(t.x, t.z);
			float r = tt * tt;
			if (p.x < b.min.x) d += (p.x - b.min.x) * (p.x - b.min.x);
			if (p.x > b.max.x) d += (p.x - b.max.x) * (p.x - b.max.x);
			if (p.z < b.min.z) d += (p.z - b.min.z) * (p.z - b.min.z);
			if (p.z > b.max.z) d += (p.z - b.max.z) * (p.z - b.max.z);
			return d < r;
		}
	}

	/// <summary>
	/// The collider argument is ignored. Boxes only overlap on XZ when the overlap is strict:
	/// a.max.x 1 against b.min.x 1 counts as no hit.
	/// </summary>
	private class DefaultCollisionChecker : ICollisionChecker {
		public DefaultCollisionChecker(Collider box) {
		}

		public override bool Intersect(Bounds a, Bounds b) {
			float aMinx;
			float aMinz;
			float aMaxx;
			float aMaxz;
			float bMinx;
			float bMinz;
			float bMaxx;
			float bMaxz;

			aMinx = a.min.x;
			aMinz = a.min.z;
			aMaxx = a.max.x;
			aMaxz = a.max.z;
			bMinx = b.min.x;
			bMinz = b.min.z;
			bMaxx = b.max.x;
			bMaxz = b.max.z;
			return !(((aMinx >= bMaxx) || (aMinz >= bMaxz) || (aMaxx <= bMinx)) || (aMaxz <= bMinz));
		}
	}

    /// <summary>
    /// グリッドにかかったか再チェック
    /// でグリッドのかかり状態データ作成
    /// </summary>
	private interface IActualBounds {
		MatrixBounds Prepare(CellMatrix matrix, bool block);
		bool Resolve();
		bool Update(Cell c);
		void Render();
	}

	/// <summary>
	/// Tracks, for one grid and layer, which cells this obstacle covered in the previous update and
	/// which it covers now.
	/// </summary>
	private sealed class AxisBounds : IActualBounds{
		/// <summary>
		/// 障害物のコライダ
		/// </summary>
		private readonly Collider _collider;

		private readonly NavigationObstacle _parent;

		/// <summary>
		/// 最後 障害物がどの範囲に見えたか
		///    更新時に新コリジョン集合で更新される
		///    更新時にないオブジェクトは離れたと判定される
		/// </summary>
		private MatrixBounds _lastCoverage;
		/// <summary>
		/// 現在どの範囲に見えているか
		/// </summary>
		private MatrixBounds _newCoverage;

		private ICollisionChecker _collisionChecker;

		private float _sensitivity;

		private float _cellSize;

		private int _checkIndex;

		/// <summary>
		/// Comes from the config entry whose mask equals this layer exactly, or 0 if none matches.
		/// </summary>
		private float _dynamicSnsitivity;

		/// <summary>
		/// Two cell buffers swapped by _checkIndex: NewList holds the current update's hits and
		/// LastList holds the previous update's hits.
		/// </summary>
		private List<Cell>[] _cellList;

		private Bounds _bounds;

		public AxisBounds(Collider collider, NavigationObstacle parent, LayerMask layerMask) {
			_collider = collider;
			_parent = parent;
			_lastCoverage = _newCoverage = MatrixBounds.nullBounds;
			if (collider is SphereCollider) {
				_collisionChecker = new NavigationObstacle.SphereCollisionChecker(collider as SphereCollider);
			}
			else
			if (collider is CapsuleCollider)
			{
				_collisionChecker = new NavigationObstacle.CapsuleCollisionChecker(collider as CapsuleCollider);
			}
			else {
				_collisionChecker = new NavigationObstacle.DefaultCollisionChecker(collider);
			}
			_checkIndex = 0;

			_cellList = new List<Cell>[2];
			_cellList[0] = new List<Cell>();
			_cellList[1] = new List<Cell>();

			_dynamicSnsitivity = NavigationManager.instance.GetCustomDynamicSensitivity(layerMask);
        }

		public bool Intersect(Bounds a, Bounds b) {
			return _collisionChecker.Intersect(a, b);
		}

		/// <summary>
		/// After the swap, the new buffer still holds hits from two updates back, so it is cleared
		/// before reuse.
		/// </summary>
		public void Flip() {
			_lastCoverage = _newCoverage;
			_checkIndex = _checkIndex == 0 ? 1 : 0;
			var list = NewList();
			list.Clear();
		}

		/// <summary>
		/// グリッドスクリチェック初期化
		/// </summary>
		public MatrixBounds Prepare(CellMatrix matrix, bool block) {
			Flip();
			// When unblocking, the new coverage is empty, so Update adds nothing and Resolve
			// removes the obstacle from every cell in the last list.
			if (!block) {
				_newCoverage = MatrixBounds.nullBounds;
				return _lastCoverage;
			}

			Vector3 velocity = _parent.GetVelocity();

			// With a sensitivity of 0.5 and cell size 1, _sensitivity becomes -0.25 and each cell
			// is tested as a 1.5 cube.
			_sensitivity = -(_parent.useGridObstacleSensitivity ? matrix.obstacleSensitivityRange : _dynamicSnsitivity) / 2;
			_cellSize = matrix.cellSize + (_parent.useGridObstacleSensitivity ? matrix.obstacleSensitivityRange : _dynamicSnsitivity);

			// The scanned range is stretched along the velocity, but per-cell tests use the
			// unstretched _bounds stored below.
			var bounds = GrowBoundsByVelocity(_collider.bounds, velocity);
			_newCoverage = matrix.GetMatrixBounds(bounds, _sensitivity, true);

			_bounds = _collider.bounds;

			// The range spans both the old and the new footprint.
			return MatrixBounds.Combine(_lastCoverage, _newCoverage);
		}

		public List<Cell> NewList() {
			return _cellList[_checkIndex];
		}

		public List<Cell> LastList() {
			return _cellList[_checkIndex == 0 ? 1 : 0];
		}

		/// <summary>
		/// 解析結果と反映
		/// </summary>
		public bool Resolve() {
			bool modified = false;
			var newCells = NewList();
			var lastCells = LastList();
			// Contains is a linear search, so this step costs the product of the two list sizes.
			foreach (var cell in newCells) {
				if (!lastCells.Contains(cell)) {
					modified = true;
					cell.AddDynamicObstacle(_parent);
				}
			}
			foreach (var cell in lastCells) {
				if (!newCells.Contains(cell)) {
					modified = true;
					cell.RemoveDynamicObstacle(_parent);
				}
			}


			return modified;
		}

		/// <summary>
		/// グリッドスクリチェック
		/// </summary>
		public bool Update(Cell c) {
			var cubeSize = new Vector3(_cellSize, _cellSize, _cellSize);
			var cellbounds = new Bounds(c.position, cubeSize);


			// An empty new coverage means no cell counts as a hit.
			bool modified = _newCoverage.isEmpty ? false : Intersect(_bounds, cellbounds);

			if (modified) {
                _cellList[_checkIndex].Add(c);
			}

			return false;
		}

		public void Render() {
		}

		private static Bounds GrowBoundsByVelocity(Bounds bounds, Vector3 velocity) {
			// Only x and z grow, on the side the velocity points to: velocity x 2 raises max.x by
			// 2. Bounds is a struct, so the caller's value is not changed.
			if (velocity.x != 0 || velocity.z != 0) {
				var min = bounds.min;
				var max = bounds.max;

				if (velocity.x < 0) {
					min.x += velocity.x;
				} else if (velocity.x > 0) {
					max.x += velocity.x;
				}

				if (velocity.z < 0) {
					min.z += velocity.z;
				} else if (velocity.z > 0) {
					max.z += velocity.z;
				}

				bounds.SetMinMax(min, max);
			}

			return bounds;
		}
	}
}
