/*
 * Drives the tutorial overlay: a talk window, a tip balloon, a pointing-hand arrow, attention
 * frames, and coroutines that wait until the player taps one chosen button. Start must run first,
 * because it builds the TalkWindowPlayer that every talk method forwards to and it finds the
 * attention frame container. The wait coroutines follow one pattern: enable only the target
 * button, wait one frame, show the arrow, poll each frame until a click or until the button is
 * switched off, then hide the arrow. The arrow and the tip balloon are shared by all callers, and
 * each new Show call replaces the current one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

/// <summary>
/// チュートリアル画面制御
/// </summary>
public class TutorialPlayer : MonoBehaviour
{
#region 定数
	/// <summary>
	/// MakeTalk adds these values to a talker's tweenGroup, so the explicit numbers matter. Appear
	/// is 0, Disappear 1 and Unique1 to Unique3 are 5 to 7. None (-1) is never added: MakeTalk
	/// turns it into a null tween group.
	/// </summary>
	public enum Action
	{
		Appear = 0,
		Disappear,

		Unique1 = 5,
		Unique2,
		Unique3,

		None = -1,
	}

    /// <summary>
    /// 矢印方向タイプ
    /// </summary>
    public enum ArrowType {
        /// <summary>
        /// 上向き
        /// </summary>
        Up    = 0,
        
        /// <summary>
        /// 下向き
        /// </summary>
        Down,
        
        /// <summary>
        /// 上左向き
        /// </summary>
        UpLeft,
        
        /// <summary>
        /// 上右向き
        /// </summary>
        UpRight,
        
        /// <summary>
        /// 下左向き
        /// </summary>
        DownLeft,
        
        /// <summary>
        /// 下右向き
        /// </summary>
        DownRight,
        
        /// <summary>
        /// 左向き
        /// </summary>
        Left,
        
        /// <summary>
        /// 右向き
        /// </summary>
        Right,
        
        /// <summary>
        /// 中央指定
        /// </summary>
        Center
    };
    
    /// <summary>
    /// Cached after the first ShowArrow call loads it from arrowPrefabPath. Later arrows are
    /// instantiated from this reference without loading again.
    /// </summary>
    private GameObject arrowPrefab;
    /// <summary>
    /// The single live arrow instance. ShowArrow destroys the previous one before creating a new
    /// one, and IsShowArrow reports whether this is non-null.
    /// </summary>
    private GameObject currentArrowObject;
    /// <summary>
    /// 矢印方向スケール配列
    /// </summary>
    private Vector2[] arrowTypeScales = {
        new Vector2( 0f, -1),   // Up
        new Vector2( 0f,  1),   // Down
        new Vector2( 1f, -1),   // UpLeft
        new Vector2(-1f, -1),   // UpRight
        new Vector2( 1f,  1),   // DownLeft
        new Vector2(-1f,  1),   // DownRight
        new Vector2( 1f,  0),   // Left
        new Vector2(-1f,  0),   // Right
        new Vector2( 0.5f, -0.5f) // Center
    };
    
    /// <summary>
    /// 補足文章吹き出し矢印スプライト名配列
    /// </summary>
    private string[] tipTextArrowSpriteNames = {
        "TutorialWindowArrowTopLSprite",   // Up
        "TutorialWindowArrowBottomLSprite",   // Down
        "TutorialWindowArrowTopLSprite",    // UpLeft
        "TutorialWindowArrowTopRSprite",   // UpRight
        "TutorialWindowArrowBottomLSprite", // DownLeft
        "TutorialWindowArrowBottomRSprite", // DownRight
        "TutorialWindowArrowLSprite", // Left
        "TutorialWindowArrowRSprite", // Right
        "TutorialWindowArrowTopLSprite", // Center
    };

    /// <summary>
    /// 補足文章吹き出しオフセット配列
    /// </summary>
    private Vector2[] tipTextArrowOffsets = {
        new Vector2( 80,-100),   // Up
        new Vector2(180, 100),   // Down
        new Vector2( 80,-100),    // UpLeft
        new Vector2(-80,-100),   // UpRight
        new Vector2(180, 100), // DownLeft
        new Vector2(-180,100), // DownRight
        new Vector2(280,  50), // Left
        new Vector2(-280,-50), // Right
        new Vector2(0,0), // Center
    };
    
    /// <summary>
    /// 矢印スプライト名配列
    /// </summary>
    private string[] arrowSpriteNames = {
        "TutorialLevelTapIcon",   // Up
        "TutorialLevelTapIcon",   // Down
        "TutorialLevelTapIcon",    // UpLeft
        "TutorialLevelTapIcon",   // UpRight
        "TutorialLevelTapIcon", // DownLeft
        "TutorialLevelTapIcon", // DownRight
        "TutorialLevelTapIcon", // Left
        "TutorialLevelTapIcon", // Right
        "TutorialLevelTapIcon", // Center
    };
    
    /// <summary>
    /// 矢印スケール配列
    /// </summary>
    private Vector3[] arrowTypeHandScales = {
        new Vector3( 1, 1, 1),   // Up
        new Vector3( 1,-1, 1),   // Down
        new Vector3( 1, 1, 1),   // UpLeft
        new Vector3(-1, 1, 1),   // UpRight
        new Vector3( 1,-1, 1), // DownLeft
        new Vector3(-1,-1, 1), // DownRight
        new Vector3( 1, 1, 1), // Left
        new Vector3(-1, 1, 1), // Right
        new Vector3( 1,1, 1), // Center
    };
#endregion

	/// <summary>
	/// Every member is a key in talkerTable. MakeTalk reads it with the Dictionary indexer, so a
	/// member added here without a table entry throws KeyNotFoundException.
	/// </summary>
	public enum TalkerEmotion
	{
		TUTOR_NORMAL = 0,
		TUTOR_HAPPY,
		TUTOR_ANGRY,
		KNIGHT_NORMAL,
		TUTOR_NONE,
		KNIGHT_NONE,
	}

	/// <summary>
	/// TUTOR (1) and KNIGHT (2) are the ids Start passes to SetTalkerParam, putting talker 1 on the
	/// left side and talker 2 on the right.
	/// </summary>
	public enum TalkerId
	{
		TUTOR = 1,
		KNIGHT = 2,
	}

	/// <summary>
	/// The numeric value picks a child named "Frame_" plus two digits. FloorCost gives "Frame_01"
	/// and Free gives "Frame_99", so a new member needs a child with the matching name.
	/// </summary>
	public enum AttentionFrameType
	{
		FloorCost = 1,
		Battle_BrisanixStone = 2,
		Battle_ManaVault = 3,
		Battle_GoldVault = 4,
		Battle_SummoningPortal = 5,

		ResourcesUI = 6,
		DeckWeapon = 7,

		Free = 99,
	};

	/// <summary>
	/// 共通のインスタンス管理用
	/// </summary>
	private static TutorialPlayer instance = null;

	/// <summary>
	/// コンテナオブジェクト
	/// </summary>
	private GameObject myselfContainer;

	/// <summary>
	/// アタッションフレームのコンテナオブジェクト
	/// </summary>
	private GameObject attentionFramesContainer;

	/// <summary>
	/// TalkWindoePlayerの管理インスタンス
	/// </summary>
	private TalkWindowPlayer talkPlayer;

	/// <summary>
	/// Templates that MakeTalk copies rather than changes. The tweenGroup bases are 10 apart and
	/// Action offsets reach at most 7, so the groups do not overlap: KNIGHT_NORMAL uses 30 to 37
	/// and TUTOR_NORMAL 40 to 47. The NONE entries have a null group, and adding any action to null
	/// stays null.
	/// </summary>
	private static readonly Dictionary<TalkerEmotion, TalkWindowPlayer.Talk> talkerTable = new Dictionary<TalkerEmotion, TalkWindowPlayer.Talk> {
		{ TalkerEmotion.TUTOR_NORMAL, new TalkWindowPlayer.Talk{ talkerId = (int)TalkerId.TUTOR, spriteName = "NormalContainer", tweenGroup = 40, text = string.Empty, voiceId = 0 }},
		{ TalkerEmotion.TUTOR_HAPPY , new TalkWindowPlayer.Talk{ talkerId = (int)TalkerId.TUTOR, spriteName = "HappyContainer" , tweenGroup = 50, text = string.Empty, voiceId = 0 }},
		{ TalkerEmotion.TUTOR_ANGRY , new TalkWindowPlayer.Talk{ talkerId = (int)TalkerId.TUTOR, spriteName = "AngryContainer" , tweenGroup = 60, text = string.Empty, voiceId = 0 }},
		{ TalkerEmotion.KNIGHT_NORMAL, new TalkWindowPlayer.Talk{ talkerId = (int)TalkerId.KNIGHT, spriteName = "knightContainer", tweenGroup = 30, text = string.Empty, voiceId = 0 }},
		{ TalkerEmotion.TUTOR_NONE, new TalkWindowPlayer.Talk{ talkerId = (int)TalkerId.TUTOR, spriteName = string.Empty, tweenGroup = null, text = string.Empty, voiceId = 0 }},
		{ TalkerEmotion.KNIGHT_NONE, new TalkWindowPlayer.Talk{ talkerId = (int)TalkerId.KNIGHT, spriteName = string.Empty, tweenGroup = null, text = string.Empty, voiceId = 0 }},
	};
	public static readonly float TALK_WAIT_SEC = 0.8f;

	private static readonly string arrowPrefabPath = "Prefabs/UI/Tutorial/ArrowHandContainer";

#region インスタンス管理
	/// <summary>
	/// 共通処理にアクセスするための準備
	/// </summary>
	/// <returns>The instance.</returns>
	public static TutorialPlayer FindInstance()
	{
		// The cached reference is only refreshed when it compares equal to null, which for Unity
		// objects includes destroyed ones. If no TutorialPlayer exists the method returns null and
		// searches again on the next call.
		if (instance == null) {
			instance = FindObjectOfType<TutorialPlayer>();
		}

		return instance;
	}
#endregion

#region Unity関数
	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		myselfContainer = this.gameObject;

		// The frame container is searched under this object's parent, not under this object. The
		// container is switched on but all its children are switched off, so frames appear only
		// through ShowAttentionFrame.
		attentionFramesContainer = Utility.FindChild(this.transform.parent.gameObject, "AttentionFramesContainer");
		if (attentionFramesContainer != null) {
			attentionFramesContainer.SetActive(true);
			NGUIBridge.ChangeChildrenActive(attentionFramesContainer, false);
		}

		// Every talk method (PlayTalk, OpenTalk, CloseTalk, SetTalkerParam, TalkFadeIn/Out, info
		// texture) forwards to this instance. They fail if they are called before Start has
		// assigned it.
		talkPlayer = new TalkWindowPlayer();
		talkPlayer.characterContainer = Utility.FindChild(myselfContainer, "CharacterContainer");
		talkPlayer.characterContainer.SetActive(true);
		talkPlayer.textWindow = Utility.FindChild(myselfContainer, "CharacterWindowSprite");
		talkPlayer.textSendButton = Utility.FindComponentAll<UIButton>(myselfContainer, "CharacterWindowSprite");
		talkPlayer.nextArrow = Utility.FindComponentAll<UISprite>(talkPlayer.textWindow, "ArrowNextSprite");
		talkPlayer.textLabel = Utility.FindComponentAll<UILabel>(talkPlayer.textWindow, "CharacterWindowLabel");
		talkPlayer.tweener = myselfContainer.GetComponent<UIPlayTween>();
		talkPlayer.leftNameLabel = Utility.FindChild(myselfContainer, "CharaLeftLabel");
		talkPlayer.rightNameLabel = Utility.FindChild(myselfContainer, "CharaRightLabel");
		talkPlayer.fadeTexture = Utility.FindChild(myselfContainer, "FadeTexture");
		talkPlayer.infoTexture = Utility.FindChild(myselfContainer, "DefeatSSSprite");

		// The `true` argument includes inactive children, so every character tween, visible or
		// not, returns to its start pose and stays off until the talk player plays it.
		foreach(var tweener in talkPlayer.characterContainer.GetComponentsInChildren<UITweener>(true)) {
			tweener.ResetToBeginning();
			tweener.enabled = false;
		}

		// Closes the window after all references are wired, so the first PlayTalk or OpenTalk
		// starts from a closed window.
		talkPlayer.Close();

		// Talker ids 1 and 2 match TalkerId.TUTOR and TalkerId.KNIGHT. The tutor's name goes on
		// the left label and the knight's on the right.
		SetTalkerParam(1, LocalizeManager.Get("Tutorial1_Name_002"), true);
		SetTalkerParam(2, LocalizeManager.Get("Tutorial1_Name_004"), false);
	}
#endregion


	/// <summary>
	/// Copies the talker's id and sprite from talkerTable and derives the tween group from the
	/// action. For example, TUTOR_HAPPY (base 50) with Unique2 (6) gives group 56. TUTOR_NORMAL
	/// with Appear gives 40. Action.None gives null, and so does any action on a NONE talker,
	/// because its base is null.
	/// </summary>
	public static TalkWindowPlayer.Talk MakeTalk(TalkerEmotion talker, string text, Action action=Action.None, int voiceId=0, float waitSec=0.0f)
	{
		TalkWindowPlayer.Talk template = talkerTable[talker];
		return new TalkWindowPlayer.Talk(
			template.talkerId,
			template.spriteName,
			((action != Action.None) ? template.tweenGroup + (int)action : default(int?)),
			(action == Action.Appear || action == Action.Disappear),		// アニメ終了後にポーズしないのは現時点では Appear/Disappear だけ
			text,
			voiceId,
			waitSec
		);
	}


#region セリフ関連
	/// <summary>
	/// 喋る
	/// </summary>
	/// <param name="talkList">喋るセリフのデータ</param>
	public IEnumerator PlayTalk(List<TalkWindowPlayer.Talk> talkList)
	{
		// Runs the talk player's coroutine on this MonoBehaviour, so the caller resumes only after
		// the whole list has played.
		yield return StartCoroutine(talkPlayer.Play(talkList));
	}

	public IEnumerator PlayTalk(TalkWindowPlayer.Talk talk)
	{
		// Wraps a single line in a one-item list so it takes the same path as the list overload.
		yield return StartCoroutine(talkPlayer.Play(new List<TalkWindowPlayer.Talk>{talk}));
	}

	public void OpenTalk(TalkWindowPlayer.Talk talk)
	{
		// Opens the window with the line and returns at once, without waiting for the player.
		// CloseTalk is the matching call.
		talkPlayer.Open(talk, false);
	}

	public void CloseTalk()
	{
		talkPlayer.Close();
	}

	/// <summary>
	/// 名前を変更
	/// </summary>
	/// <param name="talkerId"></param>
	/// <param name="name"></param>
	/// <param name="isLeftSide"></param>
	public void SetTalkerParam(int talkerId, string name, bool isLeftSide = true)
	{
		// A new TalkerParam is built on each call and handed to the talk player with the id.
		TalkWindowPlayer.TalkerParam param = new TalkWindowPlayer.TalkerParam();
		param.name = name;
		param.isLeftSide = isLeftSide;

		talkPlayer.SetTalkerParam(talkerId, param);
	}

	public void TalkFadeIn(float sec)
	{
		talkPlayer.FadeIn(sec);
	}

	public void TalkFadeOut(float sec)
	{
		talkPlayer.FadeOut(sec);
	}
#endregion


#region 補足文章表示関連
	/// <summary>
	/// 座標を計算
	/// </summary>
	/// <param name="targetWidget"></param>
	/// <returns></returns>
	public Vector2 CalcRealPosition(UIWidget targetWidget)
	{
		// A null target gives the container origin, so callers that pass a missing widget still
		// get a position.
		if (targetWidget == null) {
			return Vector2.zero;
		}

		// Sums the widget's localPosition and each ancestor's, up to and including the first
		// ancestor that has a UICamera. If none is found, it sums up to the root. Only
		// translations are added; ancestor scale and rotation are not applied.
		Vector3 pos = targetWidget.transform.localPosition;
		Transform parent = targetWidget.transform.parent;
		while (parent != null) {
			pos += parent.transform.localPosition;

			if (parent.GetComponent<UICamera>() != null) {
				break;
			}

			parent = parent.transform.parent;
		}

		return pos;
	}

	/// <summary>
	/// ターゲットの位置とサイズから向きに沿った画面上の座標を割り出す
	/// </summary>
	/// <param name="arrowType">向き</param>
	/// <param name="targetWidget">矢印を向けるWidget(UIButton等)</param>
	/// <returns>矢印の画面上での座標</returns>
	public Vector2 CalcTargetPosition(ArrowType arrowType, UIWidget targetWidget) {
		// A null widget returns the origin without applying any direction offset.
		if (targetWidget == null) {
			return Vector2.zero;
		}

		// Widgetの矢印座標移動量を計算
		var diffPos = new Vector2((float)(targetWidget.width / 2), (float)(targetWidget.height / 2));
		// Moves from the widget's position by half its width and height, scaled by the direction.
		// For example, width 200, height 100 and UpRight (-1,-1) give (-100,-50). Center
		// (0.5,-0.5) gives (50,-25). width/2 is integer division, so 201 halves to 100. This array
		// and the other direction arrays are indexed by ArrowType ordinal, so each must keep the
		// Up to Center order.
		diffPos.x *= arrowTypeScales[(int)arrowType].x;
		diffPos.y *= arrowTypeScales[(int)arrowType].y;

		// Widgetのベース座標取得
		Vector2 objectPos = CalcRealPosition(targetWidget);
		
		return new Vector2(objectPos.x + diffPos.x, objectPos.y + diffPos.y);
	}
	
	/// <summary>
	/// 指定したWidgetオブジェクトに補足文章吹き出しを表示する
	/// </summary>
	/// <param name="arrowType">吹き出しの表示位置</param>
	/// <param name="text">補足文章</param>
	/// <param name="obj">参照の基準になるオブジェクト</param>
	public void ShowTipText(string text, ArrowType arrowType, GameObject obj) {
		// Passes the GameObject's UIWidget on. If it has none, the widget is null and the balloon
		// is placed from the origin.
		ShowTipText(text, arrowType, obj.GetComponent<UIWidget>());
	}
	
	/// <summary>
	/// 指定したWidgetオブジェクトに補足文章吹き出しを表示する
	/// </summary>
	/// <param name="arrowType">吹き出しの表示位置</param>
	/// <param name="text">補足文章</param>
	/// <param name="targetWidget">参照の基準になるオブジェクト</param>
	public void ShowTipText(string text, ArrowType arrowType, UIWidget targetWidget) {
		// The same arrowType both picks the edge of the widget and later picks the balloon offset
		// and arrow sprite.
		ShowTipText(text, arrowType, CalcTargetPosition(arrowType, targetWidget));
	}
	
	/// <summary>
	/// 指定したWidgetオブジェクトに補足文章吹き出しを表示する
	/// </summary>
	/// <param name="arrowType">吹き出しの表示位置</param>
	/// <param name="text">補足文章</param>
	/// <param name="targetPosision">吹き出しを指したい座標</param>
	public void ShowTipText(string text, ArrowType arrowType, Vector2 targetPosision) {
		// Hides any current balloon first, so only one tip is shown at a time.
		HideTipText();
		
		GameObject tipTextWindow = Utility.FindChild(this.myselfContainer, "TutorialWindowSprite");
		tipTextWindow.SetActive(true);
		
		// Shifts the balloon from the target by the direction's offset, so its arrow tip lands on
		// the target. For example, Right with target (300,100) adds (-280,-50), giving (20,50). z
		// comes from the window's world position.
		tipTextWindow.transform.localPosition = new Vector3(
			targetPosision.x + tipTextArrowOffsets[(int)arrowType].x,
			targetPosision.y + tipTextArrowOffsets[(int)arrowType].y,
			tipTextWindow.transform.position.z
		);
		
		NGUIBridge.ChangeLabel(this.myselfContainer, "TutorialWindowLabel", text);
		
		// Several directions share a sprite name, e.g. Up, UpLeft and Center all use TopL. Each
		// entry is compared by sprite name, so every entry sharing the chosen arrow keeps it shown.
		for (int i = 0; i < tipTextArrowSpriteNames.Length; ++i) {
			GameObject arrowObject = Utility.FindChild(this.myselfContainer, tipTextArrowSpriteNames[i]);
			
			// Arrow sprites that are not found under the container are skipped rather than failing
			// the loop.
			if (arrowObject != null) {
				arrowObject.SetActive(tipTextArrowSpriteNames[i] == tipTextArrowSpriteNames[(int)arrowType]);
			}
		}
	}
	
	/// <summary>
	/// 補足文章吹き出しを閉じる
	/// </summary>
	public void HideTipText() {
		GameObject tipTextWindow = Utility.FindChild(this.myselfContainer, "TutorialWindowSprite");
		
		// If the window is not found, nothing happens, so HideTipText can be called before any tip
		// was shown.
		if (tipTextWindow != null) {
			tipTextWindow.SetActive(false);
		}
	}
#endregion
	
#region 矢印表示関連
	/// <summary>
	/// 指定したGameObjectに矢印を表示する
	/// </summary>
	/// <param name="arrowType">矢印方向タイプ</param>
	/// <param name="obj">表示先のGameObject</param>
	public void ShowArrow(ArrowType arrowType, GameObject obj) {
		// A null GameObject becomes a null widget, which places the arrow at the container origin.
		ShowArrow(arrowType, (obj != null ? obj.GetComponent<UIWidget>() : null));
	}
	
	/// <summary>
	/// 指定したWidgetオブジェクトに矢印を表示する
	/// </summary>
	/// <param name="arrowType">矢印方向タイプ</param>
	/// <param name="compWidget">表示先のWidgetオブジェクト</param>
	public void ShowArrow(ArrowType arrowType, UIWidget compWidget) {
		// The arrow is created and positioned in this object's space first. Then, if the target is
		// on another layer, it moves every arrow widget to that layer at target depth + 1, so it
		// draws above the target. Setting Transform.parent keeps the world position, so the arrow
		// stays where it was placed. On the same layer it remains a child of this object.
		ShowArrow(arrowType, CalcTargetPosition(arrowType, compWidget));
		
		if (currentArrowObject != null && compWidget != null && currentArrowObject.layer != compWidget.gameObject.layer) {
			// 矢印のレイヤを変更する
			foreach (var widget in currentArrowObject.GetComponentsInChildren<UIWidget>(true)) {
				widget.gameObject.layer = compWidget.gameObject.layer;
				widget.depth = compWidget.depth + 1;
			}
			// ペアレントを変更する
			currentArrowObject.transform.parent = compWidget.gameObject.transform;
		}
	}
	
	/// <summary>
	/// 指定したローカル座標に矢印を表示する
	/// </summary>
	/// <param name="arrowType">矢印方向タイプ</param>
	/// <param name="targetPosision">表示先のローカル座標</param>
	public void ShowArrow(ArrowType arrowType, Vector2 targetPosision) {
		// Clears the previous arrow, so at most one exists.
		HideArrow();
		
		if (arrowPrefab == null) {
			arrowPrefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(arrowPrefabPath);
		}
		
		// Instantiates the prefab as a child of this GameObject. If that fails, currentArrowObject
		// stays null and IsShowArrow reports false.
		currentArrowObject = NGUITools.AddChild(gameObject, arrowPrefab);
		
		if (currentArrowObject == null) {
			return;
		}
		
		currentArrowObject.SetActive(true);
		
		// Every entry of arrowSpriteNames is the same, so the direction is shown through the scale
		// below, not through the sprite.
		NGUIBridge.ChangeSprite(currentArrowObject, "ArrowDownSprite", arrowSpriteNames[(int)arrowType]);
		
		currentArrowObject.transform.localPosition = new Vector3(targetPosision.x, targetPosision.y, currentArrowObject.transform.position.z);
		// Direction comes from mirroring. For example, DownRight (-1,-1,1) flips both axes and
		// Down (1,-1,1) flips only y.
		currentArrowObject.transform.localScale = arrowTypeHandScales[(int)arrowType];
	}
	
	/// <summary>
	/// 矢印を隠す
	/// </summary>
	public void HideArrow() {
		if (currentArrowObject != null) {
			// Destroy takes effect at the end of the frame, but the reference is cleared at once,
			// so IsShowArrow turns false immediately.
			Destroy(currentArrowObject);
			currentArrowObject = null;
		}
	}
	
	/// <summary>
	/// 矢印を表示しているか
	/// </summary>
	/// <returns><c>true</c> 表示している <c>false</c> 表示していない</returns>
	public bool IsShowArrow() {
		return currentArrowObject != null;
	}
#endregion

#region ボタンをクリックさせる
	/// <summary>
	/// ボタンをクリックされるまで待機する
	/// </summary>
	/// <returns>The click button. 表示するボタン</returns>
	/// <param name="button">WidGetでクリックされた判定をする</param>
	/// <param name="callback">終了時コールバック</param>
	public IEnumerator WaitClickButton(GameObject button, System.Action callback = null)
	{
		// If the object has no UIButton, GetComponent returns null and the inner overload ends at
		// once.
		yield return StartCoroutine(WaitClickButton(button.GetComponent<UIButton>(), callback));
	}

	/// <summary>
	/// ボタンをクリックされるまで待機する
	/// </summary>
	/// <returns>The click button. 表示するボタン</returns>
	/// <param name="compButton">WidGetでクリックされた判定をする</param>
	/// <param name="callback">終了時コールバック</param>
	public IEnumerator WaitClickButton(UIButton compButton, System.Action callback = null)
	{
		// A null button ends the wait immediately and the callback never runs.
		if (compButton == null) {
			yield break;
		}

		// Forces the button active and enabled, since ActivateOnlyButton or earlier steps may have
		// switched it off.
		compButton.gameObject.SetActive(true);
		compButton.enabled = true;
		
		bool isClick = false;
		// EventDelegate.Set replaces the existing onClick handlers with this one. The callback
		// runs before isClick is set, so it finishes before the coroutine resumes.
		EventDelegate.Set(compButton.onClick, delegate() {
			if (callback != null) {
				callback();
			}
			isClick = true;
		});
		
		// クリック待ち
		while (!isClick) {
			// オフになっていたら止める
			if (compButton.gameObject.activeInHierarchy == false ||
			    compButton.enabled == false ||
			    compButton.isEnabled == false) {
				yield break;
			}
			
			// Polls once per frame until the click handler sets isClick.
			yield return null;
		}
	}
	
	/// <summary>
	/// 矢印を表示中にボタンをクリックさせる
	/// </summary>
	/// <returns>The click button.</returns>
	/// <param name="button">.</param>
	/// <param name="arrowType">.</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator WaitClickButton(GameObject button, ArrowType arrowType, System.Action callback = null)
	{
		if (button == null) {
			yield break;
		}
		
		// コンポーネントを取得するまで待機
		yield return null;
		// The arrow is removed after the inner wait, whether it ended by click or because the
		// button was switched off.
		ShowArrow(arrowType, button.GetComponent<UIWidget>());

		yield return StartCoroutine(WaitClickButton(button, callback));
		
		HideArrow();
	}
	
	/// <summary>
	/// 矢印を表示中にボタンをクリックさせる
	/// </summary>
	/// <returns>The button click.</returns>
	/// <param name="arrowType">矢印の方向</param>
	/// <param name="compButton">ボタンコンポーネント</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator WaitClickButton(UIButton compButton, ArrowType arrowType, System.Action callback = null)
	{
		if (compButton == null) {
			yield break;
		}
		
		// コンポーネントを取得するまで待機
		yield return null;
		// Same flow as the GameObject overload, taking the UIWidget from the given button.
		ShowArrow(arrowType, compButton.GetComponent<UIWidget>());

		yield return StartCoroutine(WaitClickButton(compButton, callback));
		
		HideArrow();
	}
#endregion
	
#region 画面全体をタッチさせる
	/// <summary>
	/// 画面全体をタッチするまで待機する
	/// </summary>
	/// <returns>The click invisible center button.</returns>
	/// <param name="callback">Callback.</param>
	public IEnumerator WaitClickInvisibleCenterButton(System.Action callback = null)
	{
		// Waits on the full-screen invisible button found under the container, then switches it
		// off so it no longer blocks input.
		UIButton compButton = Utility.FindComponentAll<UIButton>(myselfContainer, "InvisibleCenterButton");
		
		yield return StartCoroutine(WaitClickButton(compButton, callback));
		
		CloseInvisibleCenterButton();
	}

	/// <summary>
	/// 矢印を表示しながら画面全体をタッチするまで待機する
	/// </summary>
	/// <returns>The click invisible center button.</returns>
	/// <param name="arrowType">矢印の方向</param>
	/// <param name="callback">Callback.</param>
	public IEnumerator WaitClickInvisibleCenterButton(ArrowType arrowType, System.Action callback = null)
	{
		// Vector2.zero places the arrow at the container origin, with only the direction's scale
		// applied.
		ShowArrow(arrowType, Vector2.zero);

		yield return StartCoroutine(WaitClickInvisibleCenterButton(callback));
		
		HideArrow();
	}
	
	/// <summary>
	/// 画面全体タッチのボタンを有効化させる
	/// </summary>
	/// <param name="callback">Callback.</param>
	public void OpenInvisibleCenterButton(System.Action callback) {
		// Does not wait. The button stays active and calls the callback on every click until
		// CloseInvisibleCenterButton switches it off.
		UIButton compButton = Utility.FindComponentAll<UIButton>(myselfContainer, "InvisibleCenterButton");
		compButton.gameObject.SetActive(true);
		compButton.enabled = true;
		
		EventDelegate.Set(compButton.onClick, delegate() {
			callback();
		});
	}

	/// <summary>
	/// 画面全体タッチのボタンを無効化させる
	/// </summary>
	public void CloseInvisibleCenterButton() {
		// Only deactivates the GameObject; the onClick handler set by Open stays in place.
		UIButton compButton = Utility.FindComponentAll<UIButton>(myselfContainer, "InvisibleCenterButton");
		compButton.gameObject.SetActive(false);
	}
#endregion

#region チュートリアルで表示するUIの有効化/無効化
	/// <summary>
	/// ルーム編集UISceneから指定したGameObjectのみ有効化する
	/// </summary>
	/// <param name="name">GameObject名</param>
	/// <param name="isActive">活性状態</param>
	public void SetActiveInEditRoomUI(string name, bool isActive = true)
	{
		// Wraps the single name in a list for the list overload.
		var names = new List<string>();
		names.Add(name);
		SetActiveInEditRoomUI(names, isActive);
	}
	
	/// <summary>
	/// ルーム編集UISceneから指定したGameObjectのみ有効化する
	/// </summary>
	/// <param name="names">GameObject名リスト</param>
	/// <param name="isActive">活性状態</param>
	public void SetActiveInEditRoomUI(List<string> names, bool isActive = true)
	{
		// Only direct children of the edit-room UI controller's object are matched by exact name.
		// Deeper objects and unmatched children are left as they are, and a repeated name just
		// sets the same child twice.
		GameObject editRoomUI = EditRoom_SceneUIController.instance.gameObject;
		for (int i = 0; i < editRoomUI.transform.childCount; i++) {
			var child = editRoomUI.transform.GetChild(i);
			if (names.Exists(name => name == child.name)) {
				child.gameObject.SetActive(isActive);
			}
		}
	}
	
	/// <summary>
	/// ルーム編集UISceneの全GameObjectを有効化する
	/// </summary>
	public void SetActiveAllEditRoomUI()
	{
		// Activates every direct child of the edit-room UI root, undoing HideAllEditRoomUI or
		// earlier selective calls.
		GameObject editRoomUI = EditRoom_SceneUIController.instance.gameObject;
		for (int i = 0; i < editRoomUI.transform.childCount; i++) {
			var child = editRoomUI.transform.GetChild(i);
			child.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// ルーム編集UISceneの全GameObjectを無効化する
	/// </summary>
	public void HideAllEditRoomUI()
	{
		// Deactivates every direct child of the edit-room UI root. Deeper objects follow only
		// through their parents.
		GameObject editRoomUI = EditRoom_SceneUIController.instance.gameObject;
		for (int i = 0; i < editRoomUI.transform.childCount; i++) {
			var child = editRoomUI.transform.GetChild(i);
			child.gameObject.SetActive(false);
		}
	}
#endregion

#region ルーム内のUnitを扱う
	/// <summary>
	/// ルーム内のUnit内から指定のUnitを検索する
	/// </summary>
	/// <param name="unitType">Unit種別</param>
	/// <returns>Unit</returns>
	public Unit FindUnit(BrisanixUnitTypes unitType)
	{
		GameObject folderObject = UnitManager.instance.GetDefaultUnitFolder();
		// Without includeInactive, units on inactive objects are not searched. The first match in
		// hierarchy order is returned, and null is returned when none matches.
		var allUnit = folderObject.GetComponentsInChildren<TALDAREN.Unit>();
		foreach (var unit in allUnit) {
			if (unit.unitType == (int)unitType) {
				return unit;
			}
		}
		return null;
	}
#endregion
	
#region ダイアログのボタンを制御する
	/// <summary>
	/// UIButtonのクリック可能状態を制御する
	/// </summary>
	/// <param name="uiButton">UIButtonコンポーネント</param>
	/// <param name="active">クリック有効</param>
	public void ActivateButton(UIButton uiButton, bool active)
	{
		// The same flag both toggles the component and is passed to NGUIBridge.ChangeDisabled for
		// the button's object.
		uiButton.enabled = active;
		NGUIBridge.ChangeDisabled(uiButton.gameObject, active);
	}
	
	/// <summary>
	/// UIButtonを１つだけ有効に、他は無効にする
	/// </summary>
	/// <remarks>１つしか有効にならないので注意</remarks>
	/// <param name="obj">UIButtonが含まれる親Object</param>
	/// <param name="button">有効にするUIButtonのコンポーネント</param>
	/// <returns>The only button.有効にしたUIButton</returns>
	public UIButton ActivateOnlyButton(GameObject obj, UIButton button)
	{
		// The UIButton list overload returns its input list, so this returns the given button even
		// if it is not under obj or not active.
		var list = ActivateOnlyButton(obj, new List<UIButton>{ button });
		return (list.Count > 0) ? list[0] : (UIButton)null;
	}
	
	/// <summary>
	/// UIButtonを名前から１つだけ有効に、他は無効にする
	/// </summary>
	/// <remarks>１つしか有効にならないので注意</remarks>
	/// <param name="obj">UIButtonが含まれる親Object</param>
	/// <param name="enableButtonName">有効にするUIButtonのオブジェクト名</param>
	/// <returns>The only button.有効にしたUIButton</returns>
	public UIButton ActivateOnlyButton(GameObject obj, string enableButtonName)
	{
		// Returns the first active button whose name matches, or null. Callers treat null as
		// "nothing to wait for".
		var list = ActivateOnlyButton(obj, new List<string>{ enableButtonName });
		return (list.Count > 0) ? list[0] : (UIButton)null;
	}

	/// <summary>
	/// UIButtonを指定して有効に、他は無効にする
	/// </summary>
	/// <param name="obj">UIButtonが含まれる親Object</param>
	/// <param name="buttons">有効にするUIButtonのコンポーネントリスト</param>
	/// <returns>有効にしたUIButtonリスト</returns>
	public List<UIButton> ActivateOnlyButton(GameObject obj, List<UIButton> buttons)
	{
		// includeInactive is true, so hidden buttons are also switched off and stay off if they
		// appear later.
		UIButton[] allButtons = obj.GetComponentsInChildren<UIButton>(true);
		
		foreach (var uiButton in allButtons) {
			// Matches by reference, so only the exact given components are enabled.
			bool enable = buttons.Exists(button => button == uiButton);

			ActivateButton(uiButton, enable);
		}

		return buttons;
	}
	
	/// <summary>
	/// UIButtonを指定して有効に、他は無効にする
	/// </summary>
	/// <param name="obj">UIButtonが含まれる親Object</param>
	/// <param name="enableButtonNames">有効にするUIButtonのオブジェクト名リスト</param>
	/// <returns>有効にしたUIButtonリスト</returns>
	public List<UIButton> ActivateOnlyButton(GameObject obj, List<string> enableButtonNames)
	{
		UIButton[] buttons = obj.GetComponentsInChildren<UIButton>(true);

		var list = new List<UIButton>();
		foreach (var uiButton in buttons) {
			// Matches by GameObject name, so every button sharing that name is enabled.
			bool enable = enableButtonNames.Exists(name => name == uiButton.name);

			ActivateButton(uiButton, enable);

			// A matching button that is inactive is still enabled but not returned. Single-name
			// callers then get null and skip waiting.
			if (enable && uiButton.gameObject.activeInHierarchy) {
				list.Add(uiButton);
			}
		}

		return list;
	}

	/// <summary>
	/// UIButtonをすべて無効にする
	/// </summary>
	/// <param name="obj">UIButtonが含まれる親Object</param>
	public void DisableAllButtons(GameObject obj)
	{
		ActivateOnlyButton(obj, string.Empty);
	}
	
	/// <summary>
	/// ダイアログボタンをクリップするまで待機する
	/// </summary>
	/// <param name="dialog">ダイアログの表示情報</param>
	/// <param name="enableButtonName">有効にするボタン名</param>
	/// <param name="arrowType">矢印のタイプ</param>
	public IEnumerator WaitOnlyButtonDialog(TALDAREN.DialogManager.DialogBase dialog, string enableButtonName, ArrowType arrowType)
	{
		// Returns before the back button setting is touched when no active button matches.
		UIButton uiButton = ActivateOnlyButton(dialog.dialogGameObject, enableButtonName);
		if (uiButton == null) {
			yield break;
		}
		
		// バックボタンのせいで不正解ボタンを押してチュートリアルが飛ばないようにする
		bool isBackButtonAvailable = AndroidBackButtonController.isAvailable;
		// The earlier value is restored after the arrow is hidden, once the dialog reports a
		// button.
		AndroidBackButtonController.isAvailable = false;
		
		bool finish = false;
		// The dialog runs as its own coroutine and is not awaited. Its callback sets finish for
		// any button name, which only the enabled button can produce.
		StartCoroutine(DialogManager.instance.Exec(dialog, false, delegate(string buttonName) {
			finish = true;
		}));

		// Waits one frame after the dialog starts before placing the arrow on its button.
		yield return null;
		ShowArrow(arrowType, uiButton.GetComponent<UIWidget>());

		while (!finish) {
			yield return null;
		}
		
		// Hides the arrow first, then restores the back button setting saved above.
		HideArrow();
		
		AndroidBackButtonController.isAvailable = isBackButtonAvailable;
	}

	/// <summary>
	/// 子要素を含むボタンをクリップするまで待機する
	/// </summary>
	/// <param name="parent">ボタン全部の親要素</param>
	/// <param name="enableButtonName">有効にするボタン名</param>
	/// <param name="arrowType">矢印のタイプ</param>
	/// <param name="callback">終了時コールバック</param>
	public IEnumerator WaitOnlyButtonInChildren(GameObject parent, string enableButtonName, ArrowType arrowType, System.Action callback = null)
	{
		// Enables only the named button under parent, then follows the arrow-and-wait pattern. It
		// ends early when no active button has that name.
		UIButton uiButton = ActivateOnlyButton(parent, enableButtonName);
		if (uiButton == null) {
			yield break;
		}

		// コンポーネントを取得するまで待機
		yield return null;
		ShowArrow(arrowType, uiButton.GetComponent<UIWidget>());

		yield return StartCoroutine(WaitClickButton(uiButton, callback));
		
		HideArrow();
	}
	
	/// <summary>
	/// 子要素を含むボタンをクリップするまで待機する
	/// </summary>
	/// <param name="parent">ボタン全部の親要素</param>
	/// <param name="enableButton">有効にするボタン</param>
	/// <param name="arrowType">矢印のタイプ</param>
	/// <param name="callback">終了時コールバック</param>
	public IEnumerator WaitOnlyButtonInChildren(GameObject parent, UIButton enableButton, ArrowType arrowType, System.Action callback = null)
	{
		// The returned button is the one passed in, so uiButton is null only when enableButton is
		// null, even if it is not under parent.
		UIButton uiButton = ActivateOnlyButton(parent, enableButton);
		if (uiButton == null) {
			yield break;
		}
		
		// コンポーネントを取得するまで待機
		yield return null;
		ShowArrow(arrowType, uiButton.GetComponent<UIWidget>());
		
		yield return StartCoroutine(WaitClickButton(uiButton, callback));
		
		HideArrow();
	}
#endregion

#region アタッションフレーム
	/// <summary>
	/// アタッションフレームを表示する
	/// </summary>
	/// <param name="type">表示するアタッションフレームのタイプ</param>
	public void ShowAttentionFrame(AttentionFrameType type)
	{
		// Hides every frame first, so only the requested frame is visible.
		HideAttentionFrame();

		if (attentionFramesContainer != null) {
			// For example, ResourcesUI (6) activates the child "Frame_06".
			NGUIBridge.ChangeActive(attentionFramesContainer, string.Format("Frame_{0:00}", (int)type), true);
		}
	}
	
	/// <summary>
	/// アタッションフレームを隠す
	/// </summary>
	public void HideAttentionFrame()
	{
		// Unity's implicit bool on UnityEngine.Object is false for null or destroyed objects,
		// matching the != null checks used elsewhere.
		if (attentionFramesContainer ) {
			NGUIBridge.ChangeChildrenActive(attentionFramesContainer, false);
		}
	}

	/// <summary>
	/// 指定されたものに合わせてアタッションフレームのサイズをする
	/// </summary>
	/// <param name="type">表示するアタッションフレームのタイプ</param>
	/// <param name="targetWidget">基のWidget</param>
	public void SetAttentionFrameSize(AttentionFrameType type, UIWidget targetWidget)
	{
		if (attentionFramesContainer != null) {
			// The frame's UISprite is searched anywhere under the frame named "Frame_" plus the
			// two-digit type value.
			GameObject attentionFrame = Utility.FindChild(attentionFramesContainer, string.Format("Frame_{0:00}", (int)type));
			UISprite sprite = Utility.FindComponentAll<UISprite>(attentionFrame);
			UISpriteData sizeData = sprite.GetAtlasSprite();
			
			// Frameの座標を移動
			sprite.transform.localPosition = targetWidget.transform.localPosition;
			
			// Frameのサイズ変更
			sprite.width = targetWidget.width + ((sizeData.borderLeft + sizeData.borderRight) / 2);
			// Adds half the combined sprite borders, using integer division. For example, height
			// 100 with top 21 and bottom 20 gives 100 + 41/2 = 120. Width is done the same way
			// with the left and right borders.
			sprite.height = targetWidget.height + ((sizeData.borderTop + sizeData.borderBottom) / 2);
		}
	}
#endregion

#region ダンジョンボスのミニ情報
	/// <summary>
	/// ダンジョンボスのミニ情報を表示する
	/// </summary>
	public void ShowMaterialInfoTexture()
	{
		// Shows the info texture that Start found by name and handed to the talk player.
		talkPlayer.SetActiveInfoTexture(true);
	}

	/// <summary>
	/// ダンジョンボスのミニ情報を閉じる
	/// </summary>
	public void HideMaterialInfoTexture()
	{
		// Hides the same info texture through the talk player.
		talkPlayer.SetActiveInfoTexture(false);
	}
#endregion
}
