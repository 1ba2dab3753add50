using UnityEngine;

using TALDAREN;

using GameServer;


using Worker;

/// <summary>
/// Screen for placing a newly bought building: creates a temporary unit at screen centre and either
/// builds it or destroys it.
/// </summary>
public class NewBuildingController : PageControllerBase<NewBuildingController>
{
	// 状態
	public bool isOpend = false;

	// 建物生成した場所
	[HideInInspector]
	public GameObject temporaryBuilding;
	[HideInInspector]
	public Unit compTemporaryUnit;

	// 選んだアイテムのInfo
	[HideInInspector]
	public ShopItemInfo itemInfo;

	/// <summary>
	/// Set by the first OK or Cancel press and cleared on Open and close, so repeated taps while a
	/// request is running are ignored.
	/// </summary>
	public bool semaphore;

	/// <summary>
	/// 初期化
	/// </summary>
    void Start()
    {
        // OKボタンのイベントの登録
        GameObject OKbtn = Utility.FindChild(pageContainer, "OKButton");
        if (OKbtn != null)
			OKbtn.GetOrAddComponent<NewBuilding_OKButton>();

        // CancelButtonのイベントの登録
        GameObject NGbtn = Utility.FindChild(pageContainer, "NGButton");
        if (NGbtn != null)
			NGbtn.GetOrAddComponent<NewBuilding_CancelButton>();
    }



	/// <summary>
	/// この画面が開かれた直後の初期化
	/// </summary>
    public override void Open()
	{
		base.Open();

		// 状態を変更
		this.isOpend = true;
		this.semaphore = false;

		// 3Dアイコンを消す
		BrisanixGameSystemManager.instance.Hide3DIcons();

		// 配置する建物を作成
		temporaryBuilding = CreateTemporaryBuilding(BrisanixShopManager.instance.GetSelectItemInfo());
		// Kept so the OK button can ask whether the current position is placeable every frame.
		compTemporaryUnit = temporaryBuilding.GetComponent<Unit>();
			
		// 選択中のオブジェクトを変更
		GameController.instance.SetSelected(temporaryBuilding);

		// モードをショップ選択モードにする
		GameController.instance.SetShopSelectMode();
	}


	/// <summary>
	/// 閉じる際の初期化
	/// </summary>
	protected override void CloseCommon()
	{
		this.isOpend = false;
		this.semaphore = false;

		// 選択状態の後始末
		GameController.instance.selected = null;

		// 3D アイコンの再表示
		BrisanixGameSystemManager.instance.Show3DIcons();

		base.CloseCommon();
	}

	/// <summary>
	/// 戻るボタンの処理
	/// </summary>
	public override void Undo()
	{
		OnNewBuildingSettingCancelButtonClicked();
	}


	/// <summary>
	/// 建物の置き画面用建物を作る
	/// </summary>
	/// <param name="selectedItem">Item.</param>
	public static GameObject CreateTemporaryBuilding(ShopItemInfo selectedItem)
	{
		UnitManager.Desc desc = new UnitManager.Desc();
		desc.unitType = selectedItem.buildingID;
		// Casts from the screen centre onto the ground plane (y = 0) to pick the starting grid
		// cell.
		Ray ray = SingletonMonoBehaviour<CameraCtrl>.instance.GetComponent<Camera>().ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
		Vector3 intersection;
		// If the ray misses the plane, x and z keep the Desc defaults.
		if (MathUtility.LinePlaneIntersection(out intersection, ray.origin, ray.direction, Vector3.up, Vector3.zero))
		{
			GridVector2 grid = GridUtil.WoldToGrid(intersection);
			desc.x = grid.x;
			desc.z = grid.z;
		}
		return UnitManager.instance.CreateAndMove(desc);
	}

	/// <summary>
	/// 建物の置き画面用CanvasのOKボタンのイベント
	/// </summary>
	public void OnNewBuildingSettingOKButtonClicked()
	{
		if (semaphore) return;
		semaphore = true;

		ShopItemInfo info = BrisanixShopManager.instance.GetSelectItemInfo();
		BuildingMaster bm = WorkerMasterData.instance.buildingMaster[info.buildingID];
		Cost cost = bm.buildingCost;
		StartCoroutine(
            BuilderActionProcess.Create().Exec(
			    cost,
				delegate(BuilderActionProcess.Result result) {
				// On any builder result but Success the temporary building is removed and the screen
				// closes.
				if (result != BuilderActionProcess.Result.Success)
				{
					Destroy(temporaryBuilding);
					Close();
				}
				else
				{
					// On a failed build the screen stays open and the semaphore is cleared, so OK
					// and Cancel can be pressed again.
					StartCoroutine(BrisanixCommandManager.instance.Build(compTemporaryUnit, delegate(bool isSuccess) {
							if (isSuccess) {
								BuildersManager.instance.SyncToUnit();
								BrisanixSoundManager.se.Play(Brisanix.SE.ID_185);
								Close();
							} else {
								semaphore = false;
							}
						}));
					// Sync builders before closing so the builder count reflects the new
					// construction.
					return;
				}
			})
		);
    }

	/// <summary>
	/// 建物の置き画面用Canvasのキャンセルボタンのイベント
	/// </summary>
    public void OnNewBuildingSettingCancelButtonClicked()
    {
		if (semaphore) return;
		semaphore = true;

      	Destroy(temporaryBuilding);
		
		// ウィンドウを閉じる
		Close();
    }
}
