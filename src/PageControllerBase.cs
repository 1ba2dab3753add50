using System.Collections.Generic;
using UnityEngine;
using TALDAREN;
#if UNITY_EDITOR
using UnityEditor;
#endif

public class PageControllerBase<T> : SingletonMonoBehaviour<T>, IPageController, IPageHandle  where T : MonoBehaviour
{

	#region プレイヤー操作関係

	/// <summary>
	/// プレイヤー操作できるかどうか
	/// </summary>
	[HideInInspector]
	public bool isButtonEnable = true;

	#endregion

	#region OnClick関係

	/// <summary>
	/// ボタン毎のOnClickを利用しない場合
	/// </summary>
	[HideInInspector]
	public bool forceDisableOnClickButton;

	private IPageController _beforePageController;

	#endregion


	#region Button系

	/// <summary>
	/// ボタンテーブル
	/// </summary>
	private List<ButtonDesc_> aButtonDesc_ = new List<ButtonDesc_> ();

	#endregion


	#region Label系
	/// <summary>
	/// ラベルで操作を行いたい場合はこれをtrueで
	/// </summary>
	protected bool useLabelControl = false;

	/// <summary>
	/// ラベルテーブル
	/// </summary>
	private Dictionary<string,UILabel> aLabel_ = new Dictionary<string, UILabel> ();

	#endregion


	/// <summary>
	/// activeの切り替え
	/// </summary>
	public void SetActiveInner (bool b)
	{
		if (pageContainer != null)
		{
			pageContainer.SetActive(b);
		}
		if (null != BrisanixGameSystemManager.instance)
		{
			BrisanixGameSystemManager.instance.OnSetPageActive(b, this);
		}
	}

	#region IPageController

	/// <summary>
	/// ページコンテナ
	/// </summary>
	public GameObject pageContainer {
		get;
		set;
	}

	/// <summary>
	/// 元ページコントローラ。
	/// 押された時に一時的に変更させるページ
	/// </summary>
	[HideInInspector]
	public IPageController beforePageController {
		get { return oneTimeBeforePageController ?? _beforePageController; }
		set { _beforePageController = value; }
	}

	/// <summary>
	/// 次のページのみ有効な元ページコントローラ
	/// </summary>
	[HideInInspector]
	public IPageController oneTimeBeforePageController {
		get;
		set;
	}

	/// <summary>
	/// ページが引数で指定されるUIのベースだったら、その処理が行われた後に入りたいページ
	/// </summary>
	[HideInInspector]
	public IPageController basePageController {
		get;
		set;
	}

	/// <summary>
	/// ページコンテナにページ制御のためのスクリプトがついているかチェック
	/// </summary>
	private bool HasPageContainerBehaviour (GameObject page)
	{
		return page != null && page.GetComponent<PageContainerBehaviour>() != null;
	}

	#region 開いているか
	/// <summary>
	/// isOpenは即ナンチャラパターンのために、
	/// ページを開ける為の処理が終わると同時に開くフラグ
	/// </summary>
	public bool isOpen {
		get;
		set;
	}

	/// <summary>
	/// 一度でも開かれたことをチェック
	/// </summary>
	public bool hasOpened {
		get;
		private set;
	}
	#endregion
	/// <summary>
	/// ページを開く
	/// </summary>
	public virtual void Open ()
	{
		isOpen = true;
		hasOpened = true;
		var beforePageObject = beforePageController != null ?
			beforePageController.pageContainer : null;
		if (beforePageObject != null)
		{
			if (!HasPageContainerBehaviour(beforePageObject))
			{
				NGUIBridge.ChangeChildrenActive (beforePageObject, false);
			}
		}
		if (beforePageController != null) {
			//戻るページの条件
			beforePageController.SetActiveInner (false);
		}
		if (basePageController != null)
		{
			//基本となるページを開く
			basePageController.Open();
		}
		SetActiveInner (true);
		if (pageContainer != null) {
			if (HasPageContainerBehaviour(pageContainer)) {
			} else {
				NGUIBridge.ChangeChildrenActive (pageContainer, true);
			}
			ClearButton_();
			UIButton[] uiButtons = pageContainer.transform.GetComponentsInChildren<UIButton> (
				true);
			foreach (var button in uiButtons) {
				var info = new ButtonDesc_ ((IPageController)this, button, forceDisableOnClickButton);
				info.SetEvent();
				aButtonDesc_.Add (info);
			}
			if (useLabelControl) {
				UILabel[] uiLabels = pageContainer.transform.GetComponentsInChildren<UILabel> (true);
				foreach (var label in uiLabels) {
					aLabel_[label.name] = label;
				}
			}
		}
	}

	/// <summary>
	/// ページを閉じる
	/// </summary>
	public void Close ()
	{
		CloseCommon ();
		if (pageContainer != null) {
			if (HasPageContainerBehaviour(pageContainer)) {
			} else {
				NGUIBridge.ChangeChildrenActive (pageContainer, false);
			}
		}
		SetActiveInner (false);
		if (beforePageController != null)
		{
			beforePageController.OnExitFromChildPage();
		}

		InternalCloseCommon ();
	}

	/// <summary>
	/// 戻る
	/// </summary>
	public void Back () {
		CloseCommon ();
		if (pageContainer != null) {
			if (HasPageContainerBehaviour(pageContainer)) {
			} else {
				NGUIBridge.ChangeChildrenActive (pageContainer, false);
			}
		}
		SetActiveInner (false);
		var backPageObject = beforePageController != null ?
			beforePageController.pageContainer : null;
		if (backPageObject != null) {
			if (beforePageController != null)
			{
				beforePageController.SetActiveInner(true);
			}
			if (HasPageContainerBehaviour(backPageObject)) {

			} else {
				NGUIBridge.ChangeChildrenActive (backPageObject, true);
			}
		}
		if (beforePageController != null) {
			beforePageController.OnBackPage ();
		}

		InternalCloseCommon ();
	}
	/// <summary>
	/// 取り消し
	/// </summary>
	public virtual  void Undo () {
		if (beforePageController != null) {
			Back ();
		} else {
			Close();
		}
	}

	/// <summary>
	/// 閉じる
	/// </summary>
	protected virtual void CloseCommon () {
	}

	/// <summary>
	/// 戻ってきたよ
	/// </summary>
	public virtual void OnBackPage () {}

	/// <summary>
	/// 子供のページから抜けてきたよ
	/// </summary>
	public virtual void OnExitFromChildPage () {
		SetActiveInner (false);
		if (beforePageController != null)
		{
			beforePageController.OnExitFromChildPage();
		}
		oneTimeBeforePageController = null;
	}

	/// <summary>
	/// ページを消すときの共通処理
	/// </summary>
	void InternalCloseCommon () {
		isOpen = false;
		oneTimeBeforePageController = null;
	}

	#endregion

	#region Buttonハンドラ

	/// <summary>
	/// ページ内のラベルを更新する。
	/// </summary>
	/// <param name="labelName">変更したいラベル名</param>
	/// <param name="text">変更するテキスト</param>
	protected void ChangeLabel (string labelName, string text)
	{
		if (aLabel_.ContainsKey(labelName)) {
			var label = aLabel_[labelName];
			label.text = text;
		}
	}

	/// <summary>
	/// ページ内のラベルの色を更新する。
	/// </summary>
	/// <param name="labelName">変更したいラベル名</param>
	/// <param name="color">変更する色</param>
	protected void ChangeLabelColor (string labelName, Color color)
	{
		if (aLabel_.ContainsKey(labelName)) {
			var label = aLabel_[labelName];
			label.color = color;
		}
	}

	/// <summary>
	/// ボタンが押されました
	/// </summary>
	public void ClickButtonInner (UIButton uiButton)
	{
		if (isButtonEnable == true) {
			ClickButton (uiButton);
		}
	}

	/// <summary>
	/// ボタンが押されました
	/// </summary>
	public virtual void ClickButton (UIButton uiButton) {}

	/// <summary>
	/// ページ内にあるUIボタンを取得
	/// </summary>
	/// <param name="name">取得したいボタンの名前</param>
	/// <returns>uiボタン</returns>
	protected UIButton GetUIButton (string name)
	{
		foreach (var info in aButtonDesc_) {
			if (info.uiButton != null && info.uiButton.gameObject.name == name) {
				return info.uiButton;
			}
		}
		return null;
	}

	/// <summary>
	/// uiボタンのactive切り替え
	/// </summary>
	/// <param name="name">名前</param>
	/// <param name="b">切り替えるか</param>
	protected void SetActiveUIButtonObject (string name, bool b) {
		var btn = GetUIButton(name);
		if (btn != null)
		{
			btn.gameObject.SetActive(b);
		}
	}

	/// <summary>
	/// ページ内のボタンをクリックしても無反応にするよ
	/// </summary>
	/// <param name="name">ボタン名</param>
	public void RemoveButton (string name)
	{
		for (int i = aButtonDesc_.Count - 1; i >= 0; i--) {
			if (aButtonDesc_[i].uiButton.gameObject.name == name) {
				aButtonDesc_[i].RemoveEvent();
				aButtonDesc_.RemoveAt (i);
				break;
			}
		}
	}

	/// <summary>
	/// ボタンすべてのイベント削除
	/// ページのインスタンス中に何回も実行されることを防ぐ為
	/// </summary>
	void ClearButton_ () {
		foreach (var v in aButtonDesc_) {
			v.RemoveEvent();
		}
		aButtonDesc_.Clear ();
	}

	#endregion


	#region ページ内部編集画面用
	/// <summary>
	/// ゲームオブジェクトの検索
	/// </summary>
	/// <param name="goName">ゲームオブジェクトの名前</param>
	protected void SetActiveGameObject (string goName, bool b)
	{
		var obj = FindGameObject(goName);
		if (obj != null)
		{
			obj.SetActive(b);
		}
	}
	
	Dictionary<string,GameObject> aObjectCache = new Dictionary<string, GameObject>();
	
	protected GameObject FindGameObject (string goName) {
		GameObject ret = null;
		//キャッシュ
		if (aObjectCache.ContainsKey(goName)) {
			ret = aObjectCache[goName].gameObject;
		} else if (pageContainer != null) {
			var obj = Utility.FindChild(pageContainer, goName);
			//検索したらキャッシュする
			if (obj != null) {
				ret = obj;
				aObjectCache[goName] = ret;
			}
		}
		return ret;
	}
	#endregion
	
	//ボタンの実体保持型
	private class ButtonDesc_
	{
		private ButtonDesc_ ()
		{
		}

		public ButtonDesc_ (IPageController parent, UIButton uiButton, bool disableOnClickButton)
		{
			this.parent = parent;
			this.uiButton = uiButton;
			this.disableOnClickButton = disableOnClickButton;
		} 

		/// <summary>
		/// クリック時のイベント登録
		/// </summary>
		public void SetEvent ()
		{
			if (!disableOnClickButton) {
				EventDelegate.Set(uiButton.onClick, OnClick);
			}
		}
		/// <summary>
		/// クリック時のイベント削除
		/// </summary>
		public void RemoveEvent ()
		{
			if (!disableOnClickButton) {
				EventDelegate.Remove(uiButton.onClick, OnClick);
			}
		}

		/// <summary>
		/// クリック時のハンドラ
		/// </summary>
		public void OnClick ()
		{
			parent.ClickButtonInner (uiButton);
		}

		public void ReplaceButtonScript(UIButton uiButton_)
		{
		}

		/// <summary>
		/// デストラクタ相当
		/// </summary>
		void OnDestroy ()
		{
			RemoveEvent();
		}
		
		public UIButton uiButton {
			get; private set;
		}
		public bool disableOnClickButton {
			get; private set;
		}

		IPageController parent;
	}




}
