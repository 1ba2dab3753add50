using UnityEngine;

using TALDAREN;

/// <summary>
/// Screen shown while a newly bought floor is placed: its OK button builds the floor where it lies
/// and its cancel button gives it up, both through the running BuildFloorTask.
/// </summary>
public class NewFloorController : PageControllerBase<NewFloorController>
{
	// 状態
	public bool isOpend = false;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		// OKボタンのイベントの登録
		GameObject OKbtn = Utility.FindChild(pageContainer, "OKButton");
		if (OKbtn != null)
			OKbtn.GetOrAddComponent<NewFloor_OKButton>();

		// CancelButtonのイベントの登録
		GameObject NGbtn = Utility.FindChild(pageContainer, "NGButton");
		if (NGbtn != null)
			NGbtn.GetOrAddComponent<NewFloor_CancelButton>();
	}

	public override void Open()
	{
		base.Open();
		this.isOpend = true;
	}

	protected override void CloseCommon()
	{
		this.isOpend = false;
		base.CloseCommon();
	}

	/// <summary>
	/// 戻るボタンの処理
	/// </summary>
	public override void Undo()
	{
		OnNewFloorCancelButtonClicked();
	}

	public void OnNewFloorSettingOKButtonClicked()
	{
		if (!isOpend)
			return;
		SingletonMonoBehaviour<EditFloorProcess>.instance.OnApplyBuildFloorButtonCliced();
		Close();
	}

	public void OnNewFloorCancelButtonClicked()
	{
		if (!isOpend)
			return;
		SingletonMonoBehaviour<EditFloorProcess>.instance.OnCancelBuildFloorButtonCliced();
		Close();
	}
}
