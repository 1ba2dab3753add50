/*
 * Runs a character creation page in steps: name and gender, then face, then hair, then a
 * confirmation panel. ClickButton receives every button press. It updates the selected appearance
 * fields, moves between steps through ChangeState, and then refreshes the tab highlights. Any
 * change to a selection starts UpdatePlayerModel, which rebuilds the preview character through
 * PlayerGen with a fixed equipment set. On confirmation the choices are stored in PlayerPrefs; the
 * public AccountCreate coroutine reads them back, clamps them in UserCreate and sends them, with
 * deck and floor data, to user authentication. Setup, started by Open, must finish finding the
 * generator, camera control and tab groups before clicks or Update can use them.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using static TALDAREN.Utility;
using TALDAREN.Logic;
using static GameServer.Protocol.UsersCreater;
using TALDAREN;
using Worker;

public class CharacterEditController : PageControllerBase<CharacterEditController>
{
    /// <summary>
    /// PlayerPrefs keys that carry the finished choices from CharacterEditEnd to AccountCreate, so
    /// both methods must use the same keys; the name is stored Base64-encoded by
    /// UserSetting.ToBase64 and decoded with FromBase64.
    /// </summary>
    public static readonly string PLAYER_PREFS_KEY_NAME = "CharacterEdit.Player.Name";
    public static readonly string PLAYER_PREFS_KEY_GENDER = "CharacterEdit.Player.Gender";
    public static readonly string PLAYER_PREFS_KEY_FACE_TYPE = "CharacterEdit.Player.FaceType";
    public static readonly string PLAYER_PREFS_KEY_FACE_COLOR = "CharacterEdit.Player.FaceColor";
    public static readonly string PLAYER_PREFS_KEY_HAIR_TYPE = "CharacterEdit.Player.HairType";
    public static readonly string PLAYER_PREFS_KEY_HAIR_COLOR = "CharacterEdit.Player.HairColor";

    /// <summary>
    /// Name of the button over the preview area; Setup swaps its UIButton for a
    /// ManipulateAreaButton bound to the player generator, and CloseCommon removes it again.
    /// </summary>
    const string charaAreaButtonName = "CharacterCreationManipulateButton";
    /// <summary>
    /// Threshold on the camera lerp value read in Update: above it the preview weapon is hidden, at
    /// or below it the weapon is shown; the face and hair steps set the lerp to 1.0, so the weapon
    /// disappears there.
    /// </summary>
    const float weaponDisabledDelta = 0.8f;


    /// <summary>
    /// Values start at 1 to match the digit in the button names and the ints sent to the server;
    /// Max is one past the last valid value (here 6, for five hair types) and serves as the
    /// exclusive upper bound in RandomStateSelect and the range checks in UserCreate.
    /// </summary>
    public enum HairType
    {
        //ヘアータイプ設定
        One = 1,
        Two,
        Three,
        Four,
        Five,
        Max,        // タイプ設定決めうち用
    }
    /// <summary>
    /// Six face types, so Max is 7 and the valid range is 1 to 6; the tab index is the value minus
    /// 1.
    /// </summary>
    public enum FaceType
    {
        //正面タイプ設定
        One = 1,
        Two,
        Three,
        Four,
        Five,
        Six,
        Max,        // タイプ設定決めうち用
    }
    /// <summary>
    /// Three hair colors, valid 1 to 3, with Max equal to 4.
    /// </summary>
    public enum HairColor
    {
        //ヘアカラーTYPE設定
        One = 1,
        Two,
        Three,
        Max,        // タイプ設定決めうち用
    }
    /// <summary>
    /// Four face colors, valid 1 to 4, with Max equal to 5; UpdatePlayerModel sends this value as
    /// the figure's skin_color.
    /// </summary>
    public enum FaceColor
    {
        //フェイスカラーTYPE設定
        One = 1,
        Two,
        Three,
        Four,
        Max,        // タイプ設定決めうち用
    }
    /// <summary>
    /// Label holding the entered name; it is read by CheckWord, by the step views and when saving.
    /// If the inspector leaves it unassigned, Setup looks it up.
    /// </summary>
    public UILabel nameLabel;
    /// <summary>
    /// Current selections; UpdatePlayerModel, UpdateHighLight, RandomStateSelect and
    /// CharacterEditEnd all read these fields, so they are the single record of the player's
    /// choices.
    /// </summary>
    CommonDefine.Gender selectGender;
    private FaceType selectFaceType;
    private FaceColor selectFaceColorType;
    private HairType selectHairType;
    private HairColor selectHairColorType;

    public GameObject creationContainer;
    public GameObject BgObject;
    public GameObject nameObject;
    public GameObject faceObject;
    public GameObject hairObject;
    public GameObject confirmObject;

    /// <summary>
    /// One tab group per selectable attribute; the constructor only creates empty groups, and Setup
    /// later fills each group with its buttons and the "SelectedSprite" marker.
    /// </summary>
    public class HighLightButtons
    {
        public UIButtonsAsTab gender;
        public UIButtonsAsTab face;
        public UIButtonsAsTab hair;
        public UIButtonsAsTab faceColor;
        public UIButtonsAsTab hairColor;

        public HighLightButtons()
        {
            this.gender = new UIButtonsAsTab();
            this.face = new UIButtonsAsTab();
            this.hair = new UIButtonsAsTab();
            this.faceColor = new UIButtonsAsTab();
            this.hairColor = new UIButtonsAsTab();
        }
    }
    private HighLightButtons highLightButton = new HighLightButtons();

    PlayerGen playerGenerator;
    private GameObject mainPanelGO;
    /// <summary>
    /// Rotation and position captured from the current model so that a rebuild in UpdatePlayerModel
    /// keeps the character where the player left it.
    /// </summary>
    private float playerRotateY;
    /// <summary>
    /// True while the confirmation panel is shown; ViewNameState, ViewFaceState and ViewHairState
    /// do nothing while it is set. The cancel button and a failed CheckWord clear it.
    /// </summary>
    private bool decideFlag;
    private int inputHandle;
    /// <summary>
    /// Localized text of the name input label, captured in SetCharacterEditPrefab.
    /// </summary>
    private string defaultText;
    private CharacterEditCameraCtrl cameraCtrl;
    private Vector3 playerHeadPosBackup;

    /// <summary>
    /// Page steps in the order the Next buttons walk them; SetView has no case for Num.
    /// </summary>
    enum StateMode
    {
        NameAndGender = 0,
        Face,
        Hair,
        Decide,
        Num,
    }
    /// <summary>
    /// Current step; besides choosing the view, it decides which attributes RandomStateSelect
    /// changes.
    /// </summary>
    StateMode state;

    /// <summary>
    /// Runs every frame once Setup has assigned cameraCtrl; playerGenerator is found earlier in
    /// Setup. The weapon's visibility is checked before it is set, so SetWeaponVisible is called
    /// only on a change. For example, a lerp of 1.0 on the face step hides the weapon, and going
    /// back to 0.0 shows it again.
    /// </summary>
    void Update()
    {
        if (cameraCtrl != null)
        {
            float delta = cameraCtrl.GetLerpCamera();

            if (delta > weaponDisabledDelta)
            {
                if (playerGenerator.GetWeaponVisible())
                {
                    playerGenerator.SetWeaponVisible(false);
                }
            }
            else
            {
                if (playerGenerator.GetWeaponVisible() == false)
                {
                    playerGenerator.SetWeaponVisible(true);
                }
            }
        }
    }

    /// <summary>
    /// 画面初期化・樽出し
    /// </summary>
    private IEnumerator Setup()
    {
        // 画面切り替えで呼ばれる。UI上のVisible切替で透過的に切り替えてるので一度だけ読ばれる。
        selectGender = CommonDefine.Gender.Male;
        // Resets every selection to its first value, so each opening of the page starts from Male
        // with type and color One.
        selectFaceType = FaceType.One;
        selectHairType = HairType.One;
        selectFaceColorType = FaceColor.One;
        selectHairColorType = HairColor.One;

        // Finds the preview generator, the two edit cameras under "World" and the camera
        // controller, then starts the camera at lerp 0.
        playerGenerator = FindObjectOfType(typeof(PlayerGen)) as PlayerGen;
        Camera dstCamera = GameObject.Find("World").FindComponentAll<Camera>("CharaEditScaleCamera");
        Camera normalCamera = GameObject.Find("World").FindComponentAll<Camera>("CharaEditNormalCamera");
        cameraCtrl = GameObject.Find("TutorialMainGameSceneManagers").GetComponent<CharacterEditCameraCtrl>();
        cameraCtrl.SetUp(normalCamera, dstCamera);
        this.ChangeCamera(0.0f);

        // Hides every step panel and then shows only the name panel and the background, so the
        // page opens on the NameAndGender step.
        nameObject.ChangeChildrenActive(false);
        faceObject.ChangeChildrenActive(false);
        hairObject.ChangeChildrenActive(false);
        confirmObject.ChangeChildrenActive(false);
        nameObject.ChangeChildrenActive(true);
        BgObject.ChangeChildrenActive(true);

        {
            // The gender tab is indexed directly by (int)selectGender in UpdateHighLight, so this
            // list order (Female, then Male) must follow Gender's numeric values.
            UIButtonsAsTab tab = highLightButton.gender;
            tab.Setup(new List<UIButton>
            {
                pageContainer.FindComponentAll<UIButton>("CreationNameFemaleButton"),
                pageContainer.FindComponentAll<UIButton>("CreationNameMaleButton"),
            }, "SelectedSprite");

            // Buttons are listed 1 to N so that list index equals enum value minus 1, the same
            // mapping UpdateHighLight uses.
            tab = highLightButton.face;
            tab.Setup(new List<UIButton>
            {
                pageContainer.FindComponentAll<UIButton>("CreationFace1Button"),
                pageContainer.FindComponentAll<UIButton>("CreationFace2Button"),
                pageContainer.FindComponentAll<UIButton>("CreationFace3Button"),
                pageContainer.FindComponentAll<UIButton>("CreationFace4Button"),
                pageContainer.FindComponentAll<UIButton>("CreationFace5Button"),
                pageContainer.FindComponentAll<UIButton>("CreationFace6Button"),
            }, "SelectedSprite");

            tab = highLightButton.hair;
            tab.Setup(new List<UIButton>
            {
                pageContainer.FindComponentAll<UIButton>("CreationHair1Button"),
                pageContainer.FindComponentAll<UIButton>("CreationHair2Button"),
                pageContainer.FindComponentAll<UIButton>("CreationHair3Button"),
                pageContainer.FindComponentAll<UIButton>("CreationHair4Button"),
                pageContainer.FindComponentAll<UIButton>("CreationHair5Button"),
            }, "SelectedSprite");

            tab = highLightButton.faceColor;
            tab.Setup(new List<UIButton>
            {
                pageContainer.FindComponentAll<UIButton>("CreationFaceColor1Button"),
                pageContainer.FindComponentAll<UIButton>("CreationFaceColor2Button"),
                pageContainer.FindComponentAll<UIButton>("CreationFaceColor3Button"),
                pageContainer.FindComponentAll<UIButton>("CreationFaceColor4Button"),
            }, "SelectedSprite");

            tab = highLightButton.hairColor;
            tab.Setup(new List<UIButton>
            {
                pageContainer.FindComponentAll<UIButton>("CreationHairColor1Button"),
                pageContainer.FindComponentAll<UIButton>("CreationHairColor2Button"),
                pageContainer.FindComponentAll<UIButton>("CreationHairColor3Button"),
            }, "SelectedSprite");

            // Shows the reset default selections as highlighted right away.
            UpdateHighLight();
        }

        //NGUI側のInputに文字数を制限しようと思ったけど、フォーカスがないとPrefabLabelと同じ動きをしてしまうのでLabelで制限します。
        {
            // Used only when the inspector did not assign the label: it takes the label under the
            // name input button, resolves it again through ValidateUI, and attaches an IME helper
            // to that input.
            if (nameLabel == null)
            {
                Transform tr = nameObject.transform.FindChild("CreationNameInputButton");
                if (tr != null)
                {
                    nameLabel = ValidateUI<UILabel>(tr.GetComponentInChildren<UILabel>());

                    UIInput input = tr.GetComponentInChildren<UIInput>();

                    TaldarenUIInputImeHelper imeHelper = input.GetOrAddComponent<TaldarenUIInputImeHelper>();
                    imeHelper.Setup(input, 10);
                }
            }
        }

        // Waits for the first model build, because the area button set up below is bound to the
        // generator's model.
        yield return StartCoroutine(UpdatePlayerModel());

        UIButton origButton = GetUIButton(charaAreaButtonName);
        if (origButton != null)
        {
            // The type check keeps a second opening of the page from replacing an already-replaced
            // button. RemoveButton runs before the component swap, so the old UIButton is
            // unregistered before the new ManipulateAreaButton takes its place.
            if (origButton as CharacterViewHelper.ManipulateAreaButton == null)
            {
                RemoveButton(charaAreaButtonName);
                var areaBtn = TaldarenExtensionMethods.ReplaceComponent<UIButton, CharacterViewHelper.ManipulateAreaButton>(origButton.gameObject, origButton);
                areaBtn.Setup(playerGenerator, true);
            }
        }

        //初期化完了したら切り替え
        if (WipeCtrl.instance.IsActive())
        {
            // The fade-in starts only after the whole setup, including the model build, has
            // finished.
            WipeCtrl.instance.FadeIn(2f, 1);
        }
    }

    /// <summary>
    /// Resolves a component by its GameObject name. It first looks for a direct child of this
    /// controller (old page layout) and then falls back to a scene-wide GameObject.Find (new
    /// layout), and returns the T component found on that object.
    /// </summary>
    T ValidateUI<T>(T src) where T : MonoBehaviour
    {
        //旧ペイジ構造
        Transform tr = this.transform.FindChild(src.name);

        //新ページ構造
        GameObject target;
        if (tr != null)
            target = tr.gameObject;
        else
            target = GameObject.Find(src.name);

        return target.GetComponent<T>();
    }

    /// <summary>
    /// Rebuilds the preview only when the gender actually changes, so pressing the already selected
    /// button costs nothing.
    /// </summary>
    public void GenderSelect(CommonDefine.Gender gen)
    {
        if (selectGender != gen)
        {
            selectGender = gen;
            this.StartCoroutine(this.UpdatePlayerModel());
        }
    }

    // リソースの構造を渡される事を保証せよ
    public void SetCharacterEditPrefab(GameObject container)
    {
        this.creationContainer = container;
        Transform conainerTransform = creationContainer.transform;    //Container直下
        this.nameObject = conainerTransform.FindChild("CreationNameObject").gameObject;
        if (nameObject != null)
        {
            Transform nameTransform = nameObject.transform.FindChild("CreationNameInputButton");
            if (nameTransform != null)
            {
                Transform nameInputLabelTransform = nameTransform.FindChild("CreationNameInputLabel");
                if (nameInputLabelTransform != null)
                {
                    UILabel defaultNameLavel = nameInputLabelTransform.GetComponent<UILabel>();
                    if (defaultNameLavel != null)
                    {
                        this.defaultText = defaultNameLavel.text;
                        this.defaultText = LocalizeManager.Get(this.defaultText);
                    }
                }
            }
        }
        this.faceObject = conainerTransform.FindChild("CreationFaceObject").gameObject;
        this.hairObject = conainerTransform.FindChild("CreationHairObject").gameObject;
        this.confirmObject = conainerTransform.FindChild("CreationConfirmObject").gameObject;
        this.BgObject = conainerTransform.FindChild("BgSprite").gameObject;
    }

    /// <summary>
    /// Dispatches on the pressed button's name. The digit in each selection button name becomes the
    /// enum value, for example CreationHair3Button leads to SetHairType(3). After any non-null
    /// click, UpdateHighLight resyncs every tab with the selections.
    /// </summary>
    public override void ClickButton(UIButton uiButton)
    {
        if (uiButton == null) { return; }   // INPUTからはnullが流れてくる

        switch (uiButton.name)
        {
            case "CreationNameMaleButton": GenderSelect(CommonDefine.Gender.Male); break;
            case "CreationNameFemaleButton": GenderSelect(CommonDefine.Gender.Female); break;
            case "CreationNameRandomButton": RandomStateSelect(); break;

            case "CreationFace1Button": SetFaceType(1); break;
            case "CreationFace2Button": SetFaceType(2); break;
            case "CreationFace3Button": SetFaceType(3); break;
            case "CreationFace4Button": SetFaceType(4); break;
            case "CreationFace5Button": SetFaceType(5); break;
            case "CreationFace6Button": SetFaceType(6); break;

            case "CreationFaceColor1Button": SetFaceColorType(1); break;
            case "CreationFaceColor2Button": SetFaceColorType(2); break;
            case "CreationFaceColor3Button": SetFaceColorType(3); break;
            case "CreationFaceColor4Button": SetFaceColorType(4); break;

            case "CreationHair1Button": SetHairType(1); break;
            case "CreationHair2Button": SetHairType(2); break;
            case "CreationHair3Button": SetHairType(3); break;
            case "CreationHair4Button": SetHairType(4); break;
            case "CreationHair5Button": SetHairType(5); break;

            case "CreationHairColor1Button": SetHairColorType(1); break;
            case "CreationHairColor2Button": SetHairColorType(2); break;
            case "CreationHairColor3Button": SetHairColorType(3); break;

            // Shows the confirmation panel directly without changing the state field.
            case "CreationDecideButton": ViewDecideState(); break;
            // Clears decideFlag first; otherwise ViewHairState, called through ChangeState, would
            // ignore the request. The name panel shown here is hidden again by ViewHairState.
            case "CreationConfirmCancelButton":
                this.decideFlag = false;
                confirmObject.ChangeChildrenActive(false);
                confirmObject.ChangeActive("NameLabel", false);
                nameObject.ChangeChildrenActive(true);
                faceObject.ChangeChildrenActive(false);
                hairObject.ChangeChildrenActive(false);
                ChangeState(StateMode.Hair);
                break;
            case "CreationConfirmOkayButton":
                // Fades out, saves the choices and closes the page.
                this.StartCoroutine(CharacterEditEnd());
                break;


            case "CreationNameNextButton":
                // The page leaves the name step only when the name is neither empty nor a flagged
                // word; on failure CheckWord shows a dialog and the step stays put.
                if (CheckWord())
                {
                    ChangeState(StateMode.Face);
                }
                break;
            case "CreationFaceNextButton":
                ChangeState(StateMode.Hair);
                break;
            case "CreationHairNextButton":
                ChangeState(StateMode.Decide);
                break;

            case "CreationFaceBackButton":
                ChangeState(StateMode.NameAndGender);
                break;
            case "CreationHairBackButton":
                ChangeState(StateMode.Face);
                break;
        }

        UpdateHighLight();
    }

    /// <summary>
    /// Undo has no effect on this page.
    /// </summary>
    public override void Undo()
    {
        //とくに何もしない
    }

    /// <summary>
    /// Shows the flagged-word dialog and waits until OK is pressed. The pushflag variable is
    /// captured by the button callback, and the loop keeps waiting if Exec returns before OK is
    /// pressed.
    /// </summary>
    private IEnumerator NGWordDiscovery()
    {
        //OKボタン待機
        bool pushflag = false;
        BrisanixConfirmDialogS dialog = new BrisanixConfirmDialogS(
            LocalizeManager.Get("AboutUser_001_017"),
            LocalizeManager.Get("AboutUser_001_018"),
            null);
        yield return StartCoroutine(DialogManager.instance.Exec(
            dialog, false,
            new Action<string>(btn =>
            {
                if (btn == "OKButton")
                {
                    pushflag = true;
                }
            })));
        //出るまで待つ
        while (!pushflag) { yield return null; }
    }

    /// <summary>
    /// Same wait-for-OK pattern as NGWordDiscovery, but for an empty name.
    /// </summary>
    private IEnumerator IsnotInput()
    {
        //OKボタン待機
        bool pushflag = false;
        BrisanixConfirmDialogS dialog = new BrisanixConfirmDialogS(
            LocalizeManager.Get("AboutUser_001_019"),
            LocalizeManager.Get("AboutUser_001_020"),
            null);
        yield return StartCoroutine(DialogManager.instance.Exec(
            dialog, false,
            new Action<string>(btn =>
            {
                if (btn == "OKButton")
                {
                    pushflag = true;
                }
            })));
        //出るまで待つ
        while (!pushflag) { yield return null; }
    }

    /// <summary>
    /// Random.Range with ints excludes the upper bound, so gender is 0 or 1 and each type is drawn
    /// from 1 to Max-1; for example FaceType.Max is 7, giving 1 to 6. On the name step the gender
    /// change may already start one rebuild, and the rebuild at the end then uses all the new
    /// values. On the decide step nothing changes, but the model is still rebuilt.
    /// </summary>
    void RandomStateSelect()
    {
        int gender_r = UnityEngine.Random.Range(0, 2);
        int face_r = UnityEngine.Random.Range(1, (int)FaceType.Max);
        int face_color_r = UnityEngine.Random.Range(1, (int)FaceColor.Max);
        int hair_r = UnityEngine.Random.Range(1, (int)HairType.Max);
        int hair_color_r = UnityEngine.Random.Range(1, (int)HairColor.Max);

        switch (state)
        {
            case StateMode.NameAndGender:
                GenderSelect((CommonDefine.Gender)gender_r);

                selectFaceType = (FaceType)face_r;
                selectFaceColorType = (FaceColor)face_color_r;
                selectHairType = (HairType)hair_r;
                selectHairColorType = (HairColor)hair_color_r;
                break;

            case StateMode.Face:
                selectFaceType = (FaceType)face_r;
                selectFaceColorType = (FaceColor)face_color_r;
                break;

            case StateMode.Hair:
                selectHairType = (HairType)hair_r;
                selectHairColorType = (HairColor)hair_color_r;
                break;
        }
        this.StartCoroutine(this.UpdatePlayerModel());
    }

    /// <summary>
    /// The choices are saved only after the fade-out completes. Disabling the component afterwards
    /// also stops Update from toggling the weapon.
    /// </summary>
    IEnumerator CharacterEditEnd()
    {
        yield return StartCoroutine(FadeCoroutine());

        PlayerPrefs.SetString(PLAYER_PREFS_KEY_NAME, UserSetting.ToBase64(nameLabel.text));
        PlayerPrefs.SetInt(PLAYER_PREFS_KEY_GENDER, (int)selectGender);
        PlayerPrefs.SetInt(PLAYER_PREFS_KEY_FACE_TYPE, (int)selectFaceType);
        PlayerPrefs.SetInt(PLAYER_PREFS_KEY_FACE_COLOR, (int)selectFaceColorType);
        PlayerPrefs.SetInt(PLAYER_PREFS_KEY_HAIR_TYPE, (int)selectHairType);
        PlayerPrefs.SetInt(PLAYER_PREFS_KEY_HAIR_COLOR, (int)selectHairColorType);

        this.Close();
        this.enabled = false;
    }

    /// <summary>
    /// Reads the saved choices with defaults of Male and type/color One when a key is missing,
    /// creates the user, and then links the platform account if the player is logged in to the
    /// platform. Of the PlatformRegist errors, only PlatformAlreadyConnectedAccount is acted on:
    /// the spinner is stopped and a dialog is shown, and any button on that dialog logs out of
    /// Google Play Games.
    /// </summary>
    public IEnumerator AccountCreate()
    {
        GameSystemManager.instance.StartLoadSpinner(true);
        // 情報を取得
        string selectName = UserSetting.FromBase64(PlayerPrefs.GetString(PLAYER_PREFS_KEY_NAME, string.Empty));
        // These locals shadow the instance fields of the same names; from here on, only the saved
        // values are used.
        int selectGender = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_GENDER, (int)CommonDefine.Gender.Male);
        int selectFaceType = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_FACE_TYPE, (int)FaceType.One);
        int selectFaceColorType = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_FACE_COLOR, (int)FaceColor.One);
        int selectHairType = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_HAIR_TYPE, (int)HairType.One);
        int selectHairColorType = PlayerPrefs.GetInt(PLAYER_PREFS_KEY_HAIR_COLOR, (int)HairColor.One);

        // ユーザー作成
        yield return StartCoroutine(UserCreate(selectName, selectGender,
            selectFaceType, selectFaceColorType, selectHairType, selectHairColorType));

        bool error = false;
        if (SocialNetworkSystemnsManager.instance.IsPlatformLogin())
        {
            // プラットフォーム紐付け（ここでやりたかった紐付けをやる）
            yield return StartCoroutine(UserLoginProcess.instance.PlatformRegist((err) =>
                {
                    if (err != AsyncRequestError.OK)
                    {
                    	if (err == AsyncRequestError.PlatformAlreadyConnectedAccount)
                    	{
		                    error = true;
	    	            }
                    }
            	}));
        }
        GameSystemManager.instance.StopLoadSpinner();

        if (error)
        {
            yield return StartCoroutine(MessageDialog(LocalizeManager.Get("OptionMenu_008_001"), LocalizeManager.GetSplitOS("OptionMenu_008_002"), () =>
            {
                SocialNetworkSystemnsManager.instance.GooglePlayGamesLogout();
            }));
        }
    }

    /// <summary>
    /// Clamps each value before sending: gender is checked only against the number of Gender names,
    /// and each type or color outside 1 to Max-1 falls back to One, so a saved hair type of 7 or 0
    /// becomes 1. Deck, floor and weapon data then come from the player's current deck slot.
    /// </summary>
    private IEnumerator UserCreate(string name, int selectGender,
        int selectFaceType, int selectFaceColorType, int selectHairType, int selectHairColorType)
    {
        BrisanixGameLoad gameLoad = FindObjectOfType(typeof(BrisanixGameLoad)) as BrisanixGameLoad;

        if (selectGender >= Enum.GetNames(typeof(CommonDefine.Gender)).Length)
        {
            selectGender = (int)CommonDefine.Gender.Male;
        }

        if (selectFaceType <= 0 || selectFaceType >= (int)FaceType.Max)
        {
            selectFaceType = (int)FaceType.One;
        }

        if (selectFaceColorType <= 0 || selectFaceColorType >= (int)FaceColor.Max)
        {
            selectFaceColorType = (int)FaceColor.One;
        }

        if (selectHairType <= 0 || selectHairType >= (int)HairType.Max)
        {
            selectHairType = (int)HairType.One;
        }

        if (selectHairColorType <= 0 || selectHairColorType >= (int)HairColor.Max)
        {
            selectHairColorType = (int)HairColor.One;
        }

        // 初期デッキ情報からデッキ位置情報とジョブ情報を取得
        BrisanixLogicPlayerData storage = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        LogicPlayerData.TmpBrisanixDecks deckInfo = storage.brisanixDecks[LogicPlayerData.GetDeckIndex(storage.deck_slot_id)];

        // ユーザー作成の引数に渡すためにデータを加工
        // 床
        GameServer.Protocol.UsersCreater.Floor[] floors = null;
        List<FloorDesc> floorDesc = FloorDataHelper.GetAlllFloorDesc();
        // Floors are built only when the number of floor descriptions matches the initial floor
        // master count; otherwise null is passed as the floors argument.
        if (floorDesc.Count == WorkerMasterData.instance.initialFloorUnits.mst_initial_floors.Length)
        {
            floors = new GameServer.Protocol.UsersCreater.Floor[floorDesc.Count];
            int baseCount = 0;
            foreach (FloorDesc desc in floorDesc)
            {
                floors[baseCount] = new GameServer.Protocol.UsersCreater.Floor();
                floors[baseCount].user_floor_id = desc.id;
                floors[baseCount].place[0] = desc.gridX;
                floors[baseCount].place[1] = desc.gridZ;
                baseCount++;
            }
        }

        // 武器
        int weaponMasterId = storage.brisanixEquipments.GetMasterID(deckInfo.user_weapon_id);
        EquipmentDescMaster equipDesc = null;
        // If the weapon's master entry is missing, equipDesc stays null and the job type below
        // falls back to 2.
        WorkerMasterData.instance.equipmentMaster.TryGetValue(weaponMasterId, out equipDesc);
        yield return StartCoroutine(
            gameLoad.UserAuthentication(
            name, selectGender, selectFaceType, selectFaceColorType, selectHairType, selectHairColorType,
            (BrisanixJobType)(equipDesc != null ? equipDesc.job_type : 2),
            deckInfo.gesture_id,
            floors));
    }

    /// <summary>
    /// Unlike the two dialogs above, the callback runs for whichever button is pressed, and the
    /// coroutine does not wait beyond Exec.
    /// </summary>
    private IEnumerator MessageDialog(string title, string message, Action callback)
    {
        //OKボタン待機
        BrisanixConfirmDialogS dialog = new BrisanixConfirmDialogS(
            title,
            message,
            null);
        yield return StartCoroutine(DialogManager.instance.Exec(
            dialog, false,
            new Action<string>(btn =>
            {
                callback();
            })));
    }

    /// <summary>
    /// Starts a fade-out and yields each frame until WipeCtrl reports it finished.
    /// </summary>
    private IEnumerator FadeCoroutine()
    {
        WipeCtrl.instance.FadeOut(2f, 1);
        while (WipeCtrl.instance.IsFadeingOut())
        {
            yield return null;
        }
    }

    /// <summary>
    /// 外見タイプの変更関数
    /// </summary>
    void SetFaceType(int faceType)
    {
        if (this.selectFaceType != (FaceType)faceType)
        {
            selectFaceType = (FaceType)faceType;
            this.StartCoroutine(this.UpdatePlayerModel());
        }
    }
    void SetHairType(int hairType)
    {
        if (this.selectHairType != (HairType)hairType)
        {
            selectHairType = (HairType)hairType;
            this.StartCoroutine(this.UpdatePlayerModel());
        }
    }
    void SetHairColorType(int hairColorType)
    {
        if (this.selectHairColorType != (HairColor)hairColorType)
        {
            selectHairColorType = (HairColor)hairColorType;
            this.StartCoroutine(this.UpdatePlayerModel());
        }
    }
    void SetFaceColorType(int faceColorType)
    {
        if (this.selectFaceColorType != (FaceColor)faceColorType)
        {
            selectFaceColorType = (FaceColor)faceColorType;
            this.StartCoroutine(this.UpdatePlayerModel());
        }
    }

    /// <summary>
    /// プレイヤーモデル更新関数
    /// </summary>
    private IEnumerator UpdatePlayerModel()
    {
        //プレイヤーの装備は一時装備画面と統合したのでハードコーディングで対応。
        PlayerGen.EquipmentsDesc equipments = new PlayerGen.EquipmentsDesc();
        TALDAREN.Network.CommonResponse.SubDescription.Figure figure = new TALDAREN.Network.CommonResponse.SubDescription.Figure();
        figure.face_type = (int)selectFaceType;
        figure.hair_color = (int)selectHairColorType;
        figure.hair_type = (int)selectHairType;
        figure.sex = (int)selectGender;
        figure.skin_color = (int)selectFaceColorType;
        equipments.hlm = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo(0);
        equipments.glv = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo(230001);
        equipments.bts = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo(240001);
        equipments.bda = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo(220001);
        equipments.weapon = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo(120001);
        equipments.acs = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo(0);

        if (playerGenerator != null)
        {
            if (playerGenerator.GetCharacterStatus() != null)
            {
                playerRotateY = playerGenerator.GetRotateY();
                playerHeadPosBackup = playerGenerator.GetPlayerPos();
                playerGenerator.UpdateMyPlayer(
                    1, equipments, figure,
                    playerHeadPosBackup, playerRotateY);
                while (playerGenerator.isCompleteSetup == false)
                {//playerゲンが完成するまで待機
                    yield return null;
                }
            }
            else
            {
                playerGenerator.UpdateMyPlayer(
                    1, equipments, figure,
                    new Vector3(1000f, 0f, 0f), 0f);
                while (playerGenerator.isCompleteSetup == false)
                {//playerゲンが完成するまで待機
                    yield return null;
                }
            }
        }
        playerGenerator.ChangeStayMotionToStayDeckMotion();
        playerGenerator.SetAnimatorCullingMode(AnimatorCullingMode.AlwaysAnimate);	//見てる/見てないに関わらずアニメーションさせる
    }

    /// <summary>
    /// Setup runs as a coroutine, so the page is open before its initialization and first model
    /// build finish.
    /// </summary>
    public override void Open()
    {
        base.Open();
        StartCoroutine(Setup());
    }

    protected override void CloseCommon()
    {
        // The camera is reset and the model removed only when Setup found a generator. The area
        // button is always removed, so the next Open installs a fresh one.
        if (playerGenerator != null)
        {
            this.ChangeCamera(0f);
            playerGenerator.Remove();
            cameraCtrl.Finalized();
        }

        // アクティブじゃなくても落ちるしそもそも入力部が同じgameObjectにアタッチしてないと相性悪いので根絶する
        RemoveButton(charaAreaButtonName);
        base.CloseCommon();
    }

    /// <summary>
    /// Sets the camera blend; the steps use 0.0 for name and confirmation and 1.0 for face and
    /// hair, and Update reads the same value back to decide the weapon visibility.
    /// </summary>
    public void ChangeCamera(float delta)
    {
        cameraCtrl.SetLerpCamera(delta);
    }

    /// <summary>
    /// Tab indices are zero-based while the type and color enums start at 1, so 1 is subtracted
    /// (HairType.Three, value 3, selects tab 2). Gender needs no offset.
    /// </summary>
    void UpdateHighLight()
    {
        highLightButton.gender.SelectTab((int)selectGender);
        highLightButton.face.SelectTab((int)this.selectFaceType - 1);
        highLightButton.hair.SelectTab((int)this.selectHairType - 1);
        highLightButton.faceColor.SelectTab((int)this.selectFaceColorType - 1);
        highLightButton.hairColor.SelectTab((int)this.selectHairColorType - 1);
    }

    /// <summary>
    /// Does nothing while the confirmation panel is active.
    /// </summary>
    void ViewNameState()
    {
        if (decideFlag == false)
        {
            //名前、性別の表示
            nameObject.ChangeChildrenActive(true);
            faceObject.ChangeChildrenActive(false);
            hairObject.ChangeChildrenActive(false);
            creationContainer.ChangeActive("CreationNameRandomButton", true);	// RANDOMOPTION
            this.ChangeCamera(0.0f);
        }
    }

    /// <summary>
    /// Rewrites the sprite name suffix of all six face buttons to match the gender, for example
    /// "_female" to "_male". Because "_female" does not contain "_male", repeated calls leave
    /// already-matching names unchanged. The loop count of 6 matches FaceType, and the scroll view
    /// is reset so the list starts at its top.
    /// </summary>
    void ViewFaceState()
    {
        if (decideFlag == false)
        {
            // 顔のホバー画像ファイル名の切り替え
            Transform faceScrollViewTransform = faceObject.transform.FindChild("+100_Scroll View");
            if (this.selectGender == CommonDefine.Gender.Male)
            {
                for (int i = 0; i < 6; ++i)
                {
                    string idName = "CreationFace" + (i + 1).ToString() + "Button";
                    UIButton faceTypeButton = faceScrollViewTransform.FindChild(idName).GetComponent<UIButton>();
                    if (faceTypeButton != null)
                    {
                        string sprite = faceTypeButton.normalSprite;
                        faceTypeButton.normalSprite = sprite.Replace("_female", "_male");
                    }
                }
            }
            else
            {
                for (int i = 0; i < 6; ++i)
                {
                    string idName = "CreationFace" + (i + 1).ToString() + "Button";
                    UIButton faceTypeButton = faceScrollViewTransform.FindChild(idName).GetComponent<UIButton>();
                    if (faceTypeButton != null)
                    {
                        string sprite = faceTypeButton.normalSprite;
                        faceTypeButton.normalSprite = sprite.Replace("_male", "_female");
                    }
                }
            }

            //顔、表情の表示
            nameObject.ChangeChildrenActive(false);
            faceObject.ChangeChildrenActive(true);
            hairObject.ChangeChildrenActive(false);
            UIScrollView face_scroll = faceScrollViewTransform.GetComponent<UIScrollView>();
            if (face_scroll != null)
            {
                face_scroll.ResetPosition();
            }
            creationContainer.ChangeActive("CreationNameRandomButton", true);	// RANDOMOPTION
            faceObject.ChangeActive("NameLabel", true);
            // Fills the panel's NameLabel with the localized AboutUser_003_004 text, formatted
            // with the entered name.
            faceObject.ChangeLabelInChildren("NameLabel",
                LocalizeManager.Get("AboutUser_003_004", nameLabel.text));

            this.ChangeCamera(1.0f);
        }
    }

    /// <summary>
    /// Same as ViewFaceState but for the five hair buttons, matching HairType's five values.
    /// </summary>
    void ViewHairState()
    {
        if (decideFlag == false)
        {
            // 髪のホバー画像ファイル名の切り替え
            Transform hairScrollViewTransform = hairObject.transform.FindChild("+100_Scroll View");
            if (this.selectGender == CommonDefine.Gender.Male)
            {
                for (int i = 0; i < 5; ++i)
                {
                    string idName = "CreationHair" + (i + 1).ToString() + "Button";
                    UIButton hairTypeButton = hairScrollViewTransform.FindChild(idName).GetComponent<UIButton>();
                    if (hairTypeButton != null)
                    {
                        string sprite = hairTypeButton.normalSprite;
                        hairTypeButton.normalSprite = sprite.Replace("_female", "_male");
                    }
                }
            }
            else
            {
                for (int i = 0; i < 5; ++i)
                {
                    string idName = "CreationHair" + (i + 1).ToString() + "Button";
                    UIButton hairTypeButton = hairScrollViewTransform.FindChild(idName).GetComponent<UIButton>();
                    if (hairTypeButton != null)
                    {
                        string sprite = hairTypeButton.normalSprite;
                        hairTypeButton.normalSprite = sprite.Replace("_male", "_female");
                    }
                }
            }

            //髪形の表示
            nameObject.ChangeChildrenActive(false);
            faceObject.ChangeChildrenActive(false);
            hairObject.ChangeChildrenActive(true);
            UIScrollView hair_scroll = hairScrollViewTransform.GetComponent<UIScrollView>();
            if (hair_scroll != null)
            {
                hair_scroll.ResetPosition();
            }
            creationContainer.ChangeActive("CreationNameRandomButton", true);	// RANDOMOPTION
            hairObject.ChangeActive("NameLabel", true);
            hairObject.ChangeLabelInChildren("NameLabel",
                LocalizeManager.Get("AboutUser_003_004", nameLabel.text));

            this.ChangeCamera(1.0f);
        }
    }

    /// <summary>
    /// The empty or space-only check runs first, then the flagged-word check. Each failure clears
    /// decideFlag and starts its dialog without waiting for it, so false is returned immediately.
    /// </summary>
    bool CheckWord()
    {
        if (nameLabel != null && NGWordManager.IsOnlySpaceOrNullOrEmpty(nameLabel.text))
        {
            this.decideFlag = false;
            StartCoroutine(IsnotInput());
            return false;
        }

        if (NGWordManager.instance.CheckWord(nameLabel.text))
        {
            this.decideFlag = false;
            StartCoroutine(NGWordDiscovery());
            return false;
        }

        return true;
    }

    /// <summary>
    /// Not gated by decideFlag; it sets the flag so later step views are ignored until cancel. It
    /// also hides the random button, so RandomStateSelect cannot run from the confirmation panel.
    /// </summary>
    void ViewDecideState()
    {
        this.ChangeCamera(0.0f);
        decideFlag = true;
        confirmObject.ChangeChildrenActive(true);
        nameObject.ChangeChildrenActive(false);
        faceObject.ChangeChildrenActive(false);
        hairObject.ChangeChildrenActive(false);
        creationContainer.ChangeActive("CreationNameRandomButton", false);	// RANDOMOPTION
        confirmObject.ChangeActive("NameLabel", true);
        confirmObject.ChangeLabelInChildren("NameLabel", LocalizeManager.Get("AboutUser_003_004", nameLabel.text));
    }

    /// <summary>
    /// The state is stored before the view is switched, so RandomStateSelect sees the new step.
    /// </summary>
    void ChangeState(StateMode _state)
    {
        state = _state;
        SetView(state);
    }

    /// <summary>
    /// Num and any other value fall through without changing the view.
    /// </summary>
    void SetView(StateMode state)
    {
        switch (state)
        {
            case StateMode.NameAndGender: ViewNameState(); break;
            case StateMode.Face: ViewFaceState(); break;
            case StateMode.Hair: ViewHairState(); break;
            case StateMode.Decide: ViewDecideState(); break;
        }
    }
}
