/*
 * Drives the placement cursor that follows the unit selected in DevelopGameController. When the
 * selection or its orientation changes, it sizes the highlight quad and arrows to the unit's
 * footprint and asks DrawGrid to show a placement grid; raid boss and raid entrance buildings get
 * neither arrows nor grid. Each frame it tints the highlight by CanPlaceUnit, then UpdateGrid
 * rebuilds the grid texture when the unit enters a new cell or floor. After each texture build the
 * grid fades. DrawGrid, UpdateGrid and UpdateGridTexture share gridActive, gridReflesh,
 * prevGridPos, prevFloor and the fade fields.
 */
using UnityEngine;
using System.Collections;

namespace TALDAREN
{
    public class DevelopCursor : SingletonMonoBehaviour<DevelopCursor>
    {
        /// <summary>
        /// Tints for ChangeColor: placeableColor when CanPlaceUnit returns Success,
        /// inplaceableColor otherwise.
        /// </summary>
        public Color placeableColor = Color.green;
        public Color inplaceableColor = Color.red;
        /// <summary>
        /// Distance the grid quad is pulled from the floor centre toward the main camera.
        /// </summary>
        public float hoverLength = 19.8f;

        Renderer[] renderers;
        public Transform[] arrows;
        public Transform quad;

        public GameObject gridQuad;

        public float speed = 1f;

        private DevelopUnit activeUnit;
        /// <summary>
        /// Instance id of the unit shown last frame, or 0. A non-zero value while no unit is active
        /// triggers hiding the renderers.
        /// </summary>
        private int beforeInstanceID;

        /// <summary>
        /// Base grid colours read from the material in Start; the fade changes only their alpha.
        /// </summary>
        Color gridColor1;
        Color gridColor2;

        /// <summary>
        /// Floor cell the grid texture was last built for. An x of floorXMin marks it as unknown,
        /// so the next rebuild treats the floor as changed.
        /// </summary>
        private GridVector2 prevFloor;

        //グリッド表示設定
		bool       gridActive;

		GridVector2 prevGridPos;

        /// <summary>
        /// Fade state: alpha is reset to maxAlpha when a texture is applied and falls toward
        /// minAlpha as larpTIme grows.
        /// </summary>
        float alpha = 0.0f;
        float larpTIme = 0.0f;
        /// <summary>
        /// Set by DrawGrid to force the next UpdateGrid call to redraw even if the unit has not
        /// moved.
        /// </summary>
        bool gridReflesh = false;

        const int floorXMin = -999999999;

        /// <summary>
        /// The shown alpha is clamped to 0.2 to 1.0, so starting at 1.5 keeps the grid fully opaque
        /// for a while before it fades.
        /// </summary>
        const float minAlpha = 0.2f;
        const float maxAlpha = 1.5f;

        /// <summary>
        /// Pending delayed texture build. It is stopped before a new one starts, so only the latest
        /// floor's texture is applied.
        /// </summary>
        Coroutine gridTexCoroutine;

        void Start()
        {
            renderers = GetComponentsInChildren<Renderer>();
            // Marks the floor as unknown so the first grid rebuild builds a texture.
            prevFloor.x = floorXMin;

            gridColor1 = gridQuad.GetComponent<Renderer>().material.GetColor("_GridColor1");
            gridColor2 = gridQuad.GetComponent<Renderer>().material.GetColor("_GridColor2");
        }

        [SerializeField]
        private GameObject quadPlane_develop;   // アイテムをハイライトさせるため

		// Update is called once per frame
		void Update() {
			// The cursor follows the selected unit every frame. Its layout is rebuilt only when
			// the selection changes or the unit reports a new orientation.
			if( SingletonMonoBehaviour<DevelopGameController>.instance.selected != null ) {
				transform.position = SingletonMonoBehaviour<DevelopGameController>.instance.selected.transform.position;

				/////////////////////////////////////////////////////////////////////
				// 装飾品の見た目幅に合わせてスケールを調整する
				if(activeUnit == null || activeUnit != SingletonMonoBehaviour<DevelopGameController>.instance.selected || 
						SingletonMonoBehaviour<DevelopGameController>.instance.selected.changedOrientation )
				{
					activeUnit = SingletonMonoBehaviour<DevelopGameController>.instance.selected;

                    // Turns the renderers back on, since the deselect path below may have turned
                    // them off.
                    foreach (Renderer r in renderers)
                    {
                        r.enabled = true;
                    }

					int sizeX = activeUnit.viewPosition.sizeX;
					// The unit's Z size is used as the cursor's second axis.
					int sizeY = activeUnit.viewPosition.sizeZ;
					float GridSize = GridUtil.gridSize;

					BuildingMaster master = Worker.WorkerMasterData.instance.buildingMaster[SingletonMonoBehaviour<DevelopGameController>.instance.selected.unitType];

                    // Raid boss and raid entrance buildings get no arrows and no grid. Every other
                    // building gets arrows at its footprint edges and a grid drawn at its
                    // position.
                    if ( master.building_type_id != (int)global::BuildingType.RaidBossBuilding &&
                        master.building_type_id != (int)global::BuildingType.RaidEntranceBuilding)
                    {
                        foreach (Transform t in arrows)
                        {
                            t.gameObject.SetActive(true);
                        }

                        // Each arrow sits half the footprint out from the centre on its side,
                        // facing outward. For example, sizeX 3 puts arrows[0] at +1.5 grid sizes
                        // on X and arrows[1] at -1.5, turned 180 degrees.
                        arrows[0].localPosition = new Vector3(sizeX * 0.5f, 0, 0) * GridSize;
                        arrows[0].eulerAngles = new Vector3(0, 0, 0);
                        arrows[1].localPosition = new Vector3(-sizeX * 0.5f, 0, 0) * GridSize;
                        arrows[1].eulerAngles = new Vector3(0, 180.0f, 0);
                        arrows[2].localPosition = new Vector3(0, 0, sizeY * 0.5f) * GridSize;
                        arrows[2].eulerAngles = new Vector3(0, -90, 0);
                        arrows[3].localPosition = new Vector3(0, 0, -sizeY * 0.5f) * GridSize;
                        arrows[3].eulerAngles = new Vector3(0, 90, 0);

						DrawGrid( SingletonMonoBehaviour<DevelopGameController>.instance.selected.transform.position, true );
                    }
                    else
                    {
                        foreach (Transform t in arrows)
                        {
                            t.gameObject.SetActive(false);
                        }

						DrawGrid( Vector3.zero, false );
                    }

					// Scales the highlight quad to the footprint, and ChangeTile then repeats its
					// texture once per cell.
					quad.localScale = new Vector3(sizeX, 1, sizeY) * GridSize;
						
					ChangeTile(sizeX, sizeY);
				}

				// 配置できるかどうかによって色を変える
				if (SingletonMonoBehaviour<DevelopGameController>.instance.selected.CanPlaceUnit() == DevelopUnitBase.PlaceResult.Success)
				{
					ChangeColor(placeableColor);
				}
				else
				{
					ChangeColor(inplaceableColor);
				}

                // An orientation change or a pending DrawGrid request forces the grid to rebuild.
                bool changeOrientation = SingletonMonoBehaviour<DevelopGameController>.instance.selected.changedOrientation || gridReflesh;
                // グリッド描画
				UpdateGrid(SingletonMonoBehaviour<DevelopGameController>.instance.selected.viewPosition.grid, 
												SingletonMonoBehaviour<DevelopGameController>.instance.selected.unitID,
												changeOrientation);

                // Cleared after use so the forced redraw happens only once.
                gridReflesh = false;

                SingletonMonoBehaviour<DevelopGameController>.instance.selected.OnCursorRefreshed();
			}else
			{
                if (activeUnit != null)
                {
                    activeUnit = null;
                }

                // With nothing selected the grid is hidden at once; the renderers are hidden
                // below.
                gridQuad.SetActive(false);
            }

            // アイテムが非表示であったら、非表示にする
            if ( activeUnit == null )
			{
                // Renderers are hidden only when a unit was shown last frame, so this work runs
                // once per deselection rather than every idle frame.
                if ( beforeInstanceID != 0  )
                {
                    foreach (Renderer r in renderers)
                    {
                        r.enabled = false;
                    }
                }
                beforeInstanceID = 0;

				// グリッドの描画情報をクリア
				DrawGrid( Vector3.zero, false );
            }else
			{
                beforeInstanceID = activeUnit.GetInstanceID();
            }
		}

		/// <summary>
		/// Turning the grid off only clears gridActive, and UpdateGrid then hides the quad. Turning
		/// it on resets prevFloor so the texture is rebuilt, records the unit's cell and requests a
		/// forced refresh.
		/// </summary>
		void DrawGrid( Vector3 pos, bool draw )
		{
			// カーソル位置からグリッドを描画する
			if( draw == false )
			{
				gridActive = false;
				return;
			}
			gridActive = true;
			prevFloor.x = floorXMin;

			// 前回座標をロジック上の値に変更。
			GridVector2 currentLogicGrid = GridUtil.WoldToGrid( pos );
			prevGridPos = currentLogicGrid;
			gridReflesh = true;
		}

        //グリッドの描画をするよ
        void UpdateGrid( GridVector2 unitViewGrid, int unitId, bool refresh = false )
        {
            // alpha = Lerp(1.5, 0.2, t²), where t is seconds since the last build. Lerp clamps t
            // at 1, so alpha reaches 0.2 after one second. With the 1.0 clamp, the grid stays
            // opaque until about 0.62 s (1.5 - 1.3·t² = 1). Since alpha starts at 0, nothing fades
            // before the first build.
            if (alpha > minAlpha)
            {
                larpTIme += Time.deltaTime;
                alpha = Mathf.Lerp(maxAlpha, minAlpha, (larpTIme * larpTIme));
                float a = Mathf.Clamp(alpha, minAlpha, 1.0f);
                gridColor1.a = a;
                gridColor2.a = a;

            }

            // The colours are written to the material every frame, whether or not they are fading.
            gridQuad.GetComponent<Renderer>().material.SetColor("_GridColor1", gridColor1);
            gridQuad.GetComponent<Renderer>().material.SetColor("_GridColor2", gridColor2);


			// グリッドの描画がアクティブであったら、 gridQuad を描画する。
			if( gridActive == true )
			{
	            // Rebuilds only when the unit has moved to another cell or a refresh is forced.
	            if (unitViewGrid.x != prevGridPos.x || unitViewGrid.z != prevGridPos.z || refresh)
	            {
	                //unitのlogicGridを元に描画領域のグリッドを求める
	                GridVector2 floorGrid = FloorGridUtil.LogicGrid2FloorGrid(unitViewGrid.x, unitViewGrid.z);

					//床がない場合は初期化しない
					if( FloorGridUtil.GetFloorID( floorGrid.x, floorGrid.z, SingletonMonoBehaviour<DevelopEditMapController>.instance.editFlooMap ) == 0 ) 
					{
						gridQuad.SetActive(false);
					}
					else
					{
	                // Camera forward times -hoverLength moves the quad from the floor centre
	                // toward the camera.
	                Vector3 cameraVec = Camera.main.transform.TransformDirection(Vector3.forward) * -hoverLength;
	                gridQuad.transform.position = FloorGridUtil.FloorGrid2FloorCenterWorldPosition(floorGrid) + cameraVec;

	                //床依存が変更なければ再度床生成しないでそのまま使い回す
	                if (!prevFloor.Equals(floorGrid))
	                {
	                    if (floorGrid.x != floorXMin)
	                    {
	                        gridQuad.SetActive(false); 
	                    }

	                    if (gridTexCoroutine != null)
	                    {                           
	                        StopCoroutine(gridTexCoroutine);
	                    }
                        gridTexCoroutine = StartCoroutine(DelayCountCallbackCoroutine(() =>
                        {
                            UpdateGridTexture(floorGrid, unitId);
                        }, 2));
	                }
	                else 
	                {                        
	                    UpdateGridTexture(floorGrid, unitId);
	                }

	                prevFloor = floorGrid;
					}
	            }
	            // Updated every frame while the grid is active, so movement is detected against
	            // the previous frame's cell.
	            prevGridPos = unitViewGrid;
			} else {
				gridQuad.SetActive(false);
			}

        }

        void UpdateGridTexture(GridVector2 floorGrid, int unitId)
        {
            int minX, minY, maxX, maxY;

            FloorGridUtil.GetFloorGridArea(floorGrid, out minX, out minY, out maxX, out maxY);

            // A negative unit id is replaced with a fixed large id before the texture is
            // requested.
            if (unitId < 0)
            {
                unitId = 999999999;
            }

            Texture2D gridTexture = GridUtil.GetGridTexture(minY, minX, maxX, maxY, unitId, SingletonMonoBehaviour<DevelopEditMapController>.instance.logicGrid.map);
            gridQuad.GetComponent<Renderer>().material.SetTexture("_GridTex", gridTexture);

            // Applying a texture restarts the fade from maxAlpha and shows the quad.
            alpha = maxAlpha;

            gridQuad.SetActive(true);
            larpTIme = 0.0f;
        }

		// アイテムの色を変更する
		public void ChangeColor(Color color)
		{
            quadPlane_develop.GetComponent<Renderer>().material.SetColor("_TintColor", color);
		}

		// アイテムの見た目幅に合わせてタイルの貼られ方を変える
		public void ChangeTile(float x, float y)
		{
            // Scaling by the footprint repeats the texture once per cell; for example, a 2 by 3
            // unit shows 2 by 3 tiles.
            quadPlane_develop.GetComponent<Renderer>().material.mainTextureScale = new Vector2(x, y);
		}

        /// <summary>
        /// Yields null once per frame for count frames, then runs the callback. A count of 0 or
        /// less runs it on the first step.
        /// </summary>
        public IEnumerator DelayCountCallbackCoroutine(System.Action callback, int count = 1)
        {
            for(int i = 0; i < count; i++)
            {
                yield return (null);
            }
            callback();
        }

        /// <summary>
        /// Resets the tracking state as if nothing had been selected: both prevFloor coordinates go
        /// to the sentinel and the grid is turned off.
        /// </summary>
        public void Clear()
        {
            prevFloor.x = floorXMin;
            prevFloor.z = floorXMin;
            beforeInstanceID = 0;
            activeUnit = null;

            if (activeUnit == null)
            {
                if (beforeInstanceID != 0)
                {
                    foreach (Renderer r in renderers)
                    {
                        r.enabled = false;
                    }
                }
                beforeInstanceID = 0;

				// グリッドの描画情報をクリア
				DrawGrid( Vector3.zero, false );
            }
        }
    }
}
