/*
 * Debug overlay that persists across scene loads. Awake keeps a single instance alive, and Start
 * reads build info from a bundled XML resource, destroying the object if charmMode is still
 * MODE_NONE. Each GUI pass, OnGUI draws the touch cursor, the menu launcher or menu window, an
 * equipment-level window and a status line. Opening or closing the menu through menuWindowOpened
 * broadcasts a message to every root GameObject. Other scripts register named button callbacks and
 * menu-drawing delegates, and the button list is replaced with an empty one on every scene load.
 * Setting screenShotFlg hides the whole overlay until DelayCharmActivate clears it about one
 * second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Worker;
using System.Xml;
using System.Text;

public class Charm : MonoBehaviour {
	// Enum
	[System.Serializable]
	public enum Mode {
		/// <summary>
		/// In OnGUI only MODE_FULL draws the cursor and the menu; a mode of MODE_NONE when Start
		/// runs destroys the object.
		/// </summary>
		MODE_FULL,
		MODE_MIN,
		MODE_NONE,
	}

	// Define
	private class TapInfo {
		/// <summary>
		/// Position in Input coordinates (origin bottom-left); DrawCursorSub flips y before
		/// drawing.
		/// </summary>
		public Vector3 screenPos;
		/// <summary>
		/// Seconds since the tap, advanced by ProcessTap; the tap is dropped once this passes 0.5.
		/// </summary>
		public float time;
	}
	private class CharmCustomButtonInfo {
		public string name;
		public CharmButtonCallback callback;
		/// <summary>
		/// Not set by the constructor, only by SetButtonDispName, so it stays null until then.
		/// </summary>
		public string dispName;
		public CharmCustomButtonInfo(string name, CharmButtonCallback callback) {
			this.name = name;
			this.callback = callback;
		}
	}
	public delegate void CharmButtonCallback();
	/// <summary>
	/// Receives the menu button height in pixels, baseLength times buttonSize.
	/// </summary>
	public delegate void DoDrawMenuDelegate(float minButtonSize);

	// Field
	public int windowID = 10000;						//windowのID
	public bool quitByEsc = true;	//Escでゲーム終了
	public bool touchCursorEnabled = true;
	public bool fpsEnabled = true;

	/// <summary>
	/// Filled in Start from the build XML and shown at the start of the status line.
	/// </summary>
	public string buildVersion;		// ブランチ情報ビルド日時
	public string appVersion;		//アプリケーションバージョン

	private float deltaTimeSum = 0;
	private int fpsMeasurementCounter = 0;
	private float fps;
	private Rect fpsRect;
	private float worstFps;
	/// <summary>
	/// Holds the status line; it is only written while empty, so the text built on the first GUI
	/// pass is reused after that.
	/// </summary>
	private StringBuilder fpsBuilder = new StringBuilder(255);

	public bool launchEnabled = true;
	bool isActiveEquipInfo = false;
	bool m_menuWindowOpened = false;

	public Texture2D cursorTexture;
	private Vector2 fpsPos = Vector2.zero;
	/// <summary>
	/// Fractions of screen width and height; e.g. (0.1, 0.05) on 1920x1080 places the status line
	/// at (192, 54).
	/// </summary>
	public Vector2 infoDrawPos;
	Rect rectEquipInfo = new Rect(10, 10, 240, 580);
	public int equipWindowID = 15000;

	public string[] scenes;

	public GUIStyle guiStyle;		// ラベル表示用のguistyle
	public GUIStyle guiStyleFont;		// ラベル表示用のguistyle

	public Charm.Mode charmMode;

	public bool hideMinimap = false;	// ミニマップ非表示フラグ

	/// <summary>
	/// Larger screen side in pixels, set once on the first GUI pass and used to size the menu
	/// window and buttons.
	/// </summary>
	private float baseLength = 0;

	bool useReplaceShader = true;

	ArrayList customButtons = new ArrayList();

	GameObject statusUI;

	int memory = 0;
	int maxMemory = 0;
	int totalMemory = 0;
	/// <summary>
	/// Gen-0 garbage collection count taken in Awake as a baseline.
	/// </summary>
	int unityPerformanceMeasuresGCBaseCount = 0;

	int equipmentEnhanceEffect = 0;

	/// <summary>
	/// Index into grounds; 0 ("default") leaves prefab names unchanged.
	/// </summary>
	int groundTemplateSelect = 0;
	Rect windowRect = new Rect(20, 20, 120, 50);

	public Texture2D bgTex;
	public Font font;
	Vector2 scrollPosition;

	/// <summary>
	/// Static, so it outlives scene loads and lets Awake detect a second copy.
	/// </summary>
	private static bool alradyExist = false;

	/// <summary>
	/// TapInfo entries for the fading tap effect, aged and pruned by ProcessTap and drawn by
	/// DrawCursor.
	/// </summary>
	ArrayList taps = new ArrayList();

	string[] effectLabels = {"None","Success","Great","Excellent"};

	/// <summary>
	/// Ground variant suffixes inserted into prefab names by ChangeNamePrefab and
	/// ChangeUnitNamePrefab.
	/// </summary>
	string[] grounds = {
		"default",
		"01R",	"01G",	"01B",
		"02",	"02R",	"02G",	"02B",
		"03R",	"03G",	"03B",
		"04R",	"04G",	"04B",
		"05"};

	private bool _screenShotFlg = false;
	/// <summary>
	/// DateTime ticks after which the hidden overlay may come back.
	/// </summary>
	long hideFlgEndTime = 0;

	public bool menuWindowOpened {
		get {
			return m_menuWindowOpened;
		}
		set {
			// Broadcasts only on an actual change, so assigning the same value twice sends
			// nothing.
			if (m_menuWindowOpened != value) {
				m_menuWindowOpened = value;
				if (value) {
					BroadcastAll ("Develop_OnOpenCharm");
				} else {
					BroadcastAll ("Develop_OnCloseCharm");
				}
			}
		}
	}

	/// <summary>
	/// Sends the message to each root GameObject found; BroadcastMessage passes it down to the
	/// children, and objects without a matching method are skipped because of DontRequireReceiver.
	/// </summary>
	public static void BroadcastAll(string fun) {
		GameObject[] gos = (GameObject[])FindObjectsOfType (typeof(GameObject));
		foreach (GameObject go in gos) {
			if (go && go.transform.parent == null) {
				go.gameObject.BroadcastMessage (fun, SendMessageOptions.DontRequireReceiver);
			}
		}
	}

	void Awake() {									//Awake関数
		if(alradyExist) {							//相対副bject
			// Destroy is deferred to the end of the frame, so the rest of Awake still runs on the
			// duplicate.
			Destroy(gameObject);
		}
		else {										//最初
			DontDestroyOnLoad(gameObject);			//Sceneが変わって自動で消ないようにする
			alradyExist = true;
		}

		// Start destroys the object if nothing changes this before Start runs.
		charmMode = Charm.Mode.MODE_NONE;

		unityPerformanceMeasuresGCBaseCount = System.GC.CollectionCount(0);
	}

	void Start() {									//Start関数
		UnityPerformanceMeasures.AttachFrontCamera();

		if (charmMode != Charm.Mode.MODE_NONE) {
			// The resource is optional; without it the version fields keep their inspector values.
			TextAsset ta = Resources.Load ("build", typeof(TextAsset)) as TextAsset;
			if (ta != null) {
				XmlDocument xml = new XmlDocument ();
				// With no resolver, external entities and DTDs referenced by the XML are not
				// fetched.
				xml.XmlResolver = null;
				xml.LoadXml (ta.text);
				buildVersion = xml.DocumentElement.GetAttribute ("build_version");
				appVersion = xml.DocumentElement.GetAttribute ("app_version");
				string repositoryUrl = xml.DocumentElement.GetAttribute ("repository_url");
				if (!string.IsNullOrEmpty (repositoryUrl)) {
					// The application version string must parse as a float; e.g. "3.1" takes the
					// else branch.
					float version = float.Parse (BuildInfomation.applicationVersion);
					if (version < 3) {
						// バージョン３アプリでは取得できていないので現状表示できない様にする
						buildVersion = "[under 3.0] ";
					} else {
						string buildTime = xml.DocumentElement.GetAttribute ("build_datetime");
						if (buildTime == null) {
							buildTime = string.Empty;
						}
						// E.g. a build_datetime T, a repository_url "a/b/c" and a build_version V
						// give "T [b] V".
						buildVersion = buildTime + " " + ExtractRepositoryName (repositoryUrl) + " " + buildVersion;
					}
				}
			}
		} else {
			Destroy(gameObject);
		}
	}

	public bool screenShotFlg {				// スクリーンショットOK?
		get {
			return _screenShotFlg;
		}
		set {
			if (value) {							// OKの場合
				// TicksPerSecond is 10,000,000, so the overlay stays hidden for at least one
				// second after this.
				hideFlgEndTime = DateTime.Now.Ticks + TimeSpan.TicksPerSecond;	// ボタン非表示時間
			}
			_screenShotFlg = value;
		}
	}

	/// <summary>
	/// Run as a coroutine after setting screenShotFlg to true; it checks once per frame and clears
	/// the flag when the deadline passes.
	/// </summary>
	public IEnumerator DelayCharmActivate() {	// ボタン再表示実行
		while (hideFlgEndTime > DateTime.Now.Ticks) {			// ボタン再表示時間?
			yield return null;				// 表示とする
		}
		screenShotFlg = false;				// ボタン再表示
	}

	void OnGUI() {						//OnGUI関数
		// While hidden, nothing is drawn, the status line included.
		if (screenShotFlg) {
			return;
		}
		if (font != null) {
			GUI.skin.font = font;
		}

		//*****************************
		// カーソル座標取得
		//*****************************
		if (baseLength == 0) {
			// Measured once; a later change of orientation does not update baseLength.
			if (Screen.width > Screen.height) {
				baseLength = Screen.width;
			}
			else {
				baseLength = Screen.height;
			}
		}

		if (charmMode == Mode.MODE_FULL) {
			if (touchCursorEnabled) {
				DrawCursor();
			}
			DrawMenu();
		}
		if (isActiveEquipInfo) {
			// Reassigning the returned rect keeps the position after the user drags the window.
			rectEquipInfo = GUI.Window(equipWindowID, rectEquipInfo, DrawEquipInfo, labelTextDebugEquipInfo);
		}
		if (fpsEnabled) {
			Texture2D back = null;
			// The box background is swapped in here and restored after the label, so other GUI
			// code keeps the skin's own background.
			if (bgTex != null) {
				back = GUI.skin.box.normal.background;
				GUI.skin.box.normal.background = bgTex;
			}

			// Recomputed each pass while the result is still zero, e.g. when infoDrawPos is (0,
			// 0).
			if (fpsPos == Vector2.zero) {
				fpsPos = new Vector2(infoDrawPos.x * Screen.width, infoDrawPos.y * Screen.height);
				fpsRect = new Rect(fpsPos.x, fpsPos.y, 480, 44);
			}

			guiStyle.normal.textColor = Color.white;
			if (fpsBuilder.Length == 0) {
				// FPS and memory show the fields' values at the moment the builder is first
				// filled.
				fpsBuilder.AppendFormat("Build: {0}  FPS: {1:0.000}, Mem: {2}/{3}/{4}MB AppVer: {5} ", buildVersion, fps, memory, maxMemory, totalMemory, BuildInfomation.applicationVersion);
				// タッチの数と各タッチのFingerIdを取得して表示する
				// FingerIdからどの指でタッチしているのか識別する場合などに使う。
				for (int i = 0; i < Input.touchCount; i++)
				{
					// Finger IDs are appended with no separator, e.g. fingers 0 and 1 give "01".
					fpsBuilder.Append(Input.GetTouch(i).fingerId);
				}
			}
			GUI.Label(fpsRect, fpsBuilder.ToString(), guiStyle);

			if (bgTex != null) {
				GUI.skin.box.normal.background = back;
			}
		}
	}

	/// <summary>
	/// カーソル描画
	/// </summary>
	void DrawCursor() {
		// On Android and iPhone every active touch gets a cursor; elsewhere the mouse position
		// gets one while Fire1 is held.
		if (IsMobilePlatform ()) {
			if (Input.touchCount > 0) {
				for (int i = 0; i < Input.touchCount; i++) {
					Touch t = Input.GetTouch (i);
					Vector2 p = t.position;
					DrawCursorSub (p, 0.06f);
				}
			}
		} else {
			if (Input.GetButton ("Fire1")) {
				Vector2 p = (Vector2)Input.mousePosition;
				DrawCursorSub (p, 0.06f);
			}
		}

		foreach (TapInfo tap in taps) {
			// The tap mark shrinks linearly from 0.12 to 0 over half a second; at time 0.25 the
			// size is 0.12 * (1 - 0.5) = 0.06.
			DrawCursorSub (tap.screenPos, 0.12f * (1 - tap.time / 0.5f));
		}
	}

	void ProcessTap() {
		// Expired taps are collected first and removed after the loop, because an ArrayList cannot
		// be changed while foreach walks it.
		ArrayList deleteTaps = new ArrayList ();
		// タップしたことをエフェクトで分かりやすくする
		foreach (TapInfo tap in taps) {
			tap.time += Time.deltaTime;
			if (tap.time > 0.5f) {
				deleteTaps.Add (tap);
			}
		}
		foreach (TapInfo tap in deleteTaps) {
			taps.Remove (tap);
		}
		// Aging still runs when time is slowed, but no new taps are recorded.
		if (Time.timeScale < 1) {
			return;
		}
		if (IsMobilePlatform ()) {
			if (Input.touchCount > 0) {
				for (int i = 0; i < Input.touchCount; i++) {
					// Only touches that began this frame become taps, so a held finger adds one
					// tap.
					if (Input.GetTouch (i).phase == TouchPhase.Began) {
						TapInfo ti = new TapInfo ();
						ti.time = 0;
						ti.screenPos = Input.GetTouch (i).position;
						taps.Add (ti);
					}
				}
			}
		} else if (Input.GetButtonDown ("Fire1")) {
			TapInfo ti = new TapInfo ();
			ti.time = 0;
			ti.screenPos = Input.mousePosition;

			taps.Add (ti);
		}
	}

	void DrawCursorSub(Vector2 pos, float size) {		//カーソル描画
		if (Time.timeScale < 1) {
			return;
		}
		// Input coordinates start at the bottom-left while GUI coordinates start at the top-left.
		pos.y = Screen.height - pos.y;
		// Size is a fraction of the larger side: 0.06 on a 1920x1080 screen gives a 115.2-pixel
		// square centered on pos, with a radius of 57.6.
		if (Screen.width >= Screen.height) {				//「幅 > 高さ」の場合
			size *= Screen.width;
		} else {
			size *= Screen.height;
		}
		float   rad = size * 0.5f;
		Rect    r = new Rect(pos.x - rad, pos.y - rad, size, size);
		GUI.Label(r, cursorTexture);				//カーソルの描画を表示する
	}

	private void DrawMenu() {
		if (menuWindowOpened) {
			// Only the y and height of this rect survive (top edge, full height); x and width are
			// overwritten so the window is 40% of the larger side wide and touches the right edge,
			// e.g. 768 wide at x 1152 on 1920x1080.
			windowRect = MakeRectFromScreenSpace (0.75f,0f,0.25f,1f);
			windowRect.x = Screen.width - baseLength * 0.4f;
			windowRect.width = baseLength * 0.4f;
			windowRect = GUI.Window(windowID, windowRect, DoDrawMenu, "Charm");
		} else if (launchEnabled) {
			// The launcher sits at 94% of the width and 37% of the height and is 6% of each side
			// in size.
			if (GUI.Button(new Rect(Screen.width * 0.94f, Screen.height * 0.37f , Screen.width * 0.06f, Screen.height * 0.06f)
				, "<<")) {
				// Going through the property sends Develop_OnOpenCharm to every root object.
				menuWindowOpened = true;
			}
		}
	}
	private Rect MakeRectFromScreenSpace(float x, float y, float w, float h) {
		return new Rect(x * Screen.width, y * Screen.height, w * Screen.width, h * Screen.height);
	}

	void DoDrawMenu(int aWindowID) {	//メニューウィンドが生成された際の呼び出し関数
	}

	void QualitySettingTest() {
	}

	/// <summary>
	/// Calls are dropped from builds where the caller does not define DEBUG, leaving the ref
	/// argument unchanged.
	/// </summary>
	[System.Diagnostics.ConditionalAttribute("DEBUG")]
	public void GetEquipmentEffect(ref int equipmentEnhanceEffectIndex) {
		equipmentEnhanceEffectIndex = equipmentEnhanceEffect;
	}

	[System.Diagnostics.ConditionalAttribute("DEBUG")]
	public void GetUseReplaceShaderFlag(ref bool userReplaceShacerFlag) {
		userReplaceShacerFlag = useReplaceShader;
	}

	/// <summary>
	/// Duplicate names are allowed; AddUniqueButton skips names already present.
	/// </summary>
	public void AddButton(string name, CharmButtonCallback callback) {
		CharmCustomButtonInfo info = new CharmCustomButtonInfo(name, callback);
		customButtons.Add (info);
	}
	public void AddUniqueButton(string name, CharmButtonCallback callback) {
		if (ExistButton (name) == false) {
			AddButton(name, callback);
		}
	}
	public void RemoveButton(string name) {
		// Scanning from the end and stopping at the first match removes only the most recently
		// added button with this name.
		for (int i = customButtons.Count - 1; i >= 0; --i) {
			if (((CharmCustomButtonInfo)customButtons [i]).name == name) {
				customButtons.RemoveAt (i);
				break;
			}
		}
	}
	public bool ExistButton(string name) {
		for (int i = customButtons.Count - 1; i >= 0; --i) {
			if (((CharmCustomButtonInfo)customButtons [i]).name == name) {
				return true;
			}
		}
		return false;
	}
	public void SetButtonDispName(string name, string dispName) {
		// Unlike RemoveButton, every button with this name gets the display name.
		for (int i = customButtons.Count - 1; i >= 0; --i) {
			if (((CharmCustomButtonInfo)customButtons [i]).name == name) {
				((CharmCustomButtonInfo)customButtons [i]).dispName = dispName;
			}
		}
	}
	public void PushButton(string name) {
		// Every matching button with a callback is invoked, newest first.
		for (int i = customButtons.Count - 1; i >= 0; --i) {
			CharmCustomButtonInfo info = (CharmCustomButtonInfo)customButtons [i];
			if (info.name == name && info.callback != null) {
				info.callback ();
			}
		}
	}

	HashSet<DoDrawMenuDelegate> doDrawMenus;
	public void AddDoDrawMenuDelegate(DoDrawMenuDelegate method) {
		// The set is created on first use, and adding the same delegate twice keeps one entry.
		if (doDrawMenus == null) {
			doDrawMenus = new HashSet<DoDrawMenuDelegate> ();
		}
		doDrawMenus.Add (method);
	}
	public void RemoveDoDrawMenuDelegate(DoDrawMenuDelegate method) {
		if (doDrawMenus != null && doDrawMenus.Contains (method) == true) {
			doDrawMenus.Remove (method);
		}
	}

	bool IsMobilePlatform() {
		RuntimePlatform platform = Application.platform;
		switch (platform) {
		case RuntimePlatform.Android:
		case RuntimePlatform.IPhonePlayer:
			return true;
		default:
			return false;
		}
	}
	private int lowMemoryWarningCount = 0;

	public static Charm GetCharm() {
		Charm charm = null;
		// Looks the object up by the name "Charm", not by component, so a renamed object yields
		// null.
		GameObject obj = GameObject.Find ("Charm");
		if (obj != null) {
			charm = obj.GetComponent<Charm> ();
		}
		return charm;
	}
		
	/// <summary>
	/// Returns the second-to-last '/'-separated segment in brackets, e.g. "a/b/c" and "a/b/" both
	/// give "[b]"; with no slash it returns an empty string.
	/// </summary>
	string ExtractRepositoryName(string url) {
		string ret = string.Empty;
		string[] items = url.Split('/');
		if (2 <= items.Length) {
			ret = ret + "[" + items [items.Length - 2] + "]";
		}
		return ret;
	}

	IEnumerator SaveMapJson() {
		string json = string.Empty;
		string path = string.Empty;
		// The callback fills json asynchronously; the loop below waits a frame at a time until it
		// is set, and only then does the menu close.
		BrisanixServiceManager.service.gsConnection.RoomsMyself(new GameServer.Protocol.RoomsMyself.Request(), (GameServer.Protocol.RoomsMyself.Response response, AsyncRequestError err) => {
				json = Newtonsoft.Json.JsonConvert.SerializeObject(response, Newtonsoft.Json.Formatting.Indented);
		});
		while (string.IsNullOrEmpty(json)) {
			yield return null;
		}
		menuWindowOpened = false;
	}

	void OnLevelWasLoaded() {
		// A new list is made on each scene load, so buttons registered for the previous scene are
		// dropped.
		customButtons = new ArrayList();
		UnityPerformanceMeasures.AttachFrontCamera();
	}

	//歴戦の王国スキン向けにプレハブ名を差し替える場合に呼ばれる処理
	//fiveTypeOnlyはスキンごとに違う場合有１～５の５種類のスキンなので、１をデフォルトのスキンとし、２～５を新しく使われたスキンとしているので5かどうかで判別
	public string ChangeNamePrefab(string name,bool fiveTypeOnly = true){
		// With fiveTypeOnly false any non-default ground adds its suffix, e.g. index 4 turns
		// "tree_prefab" into "tree_02_prefab"; with true only "05" does. Replace changes every
		// "_prefab" in the name.
		if(fiveTypeOnly == false){
			if(groundTemplateSelect!=0){
				name = name.Replace("_prefab","_" + grounds[groundTemplateSelect] + "_prefab");
			}
		}else{
			if(grounds[groundTemplateSelect] == "05"){
				name = name.Replace("_prefab","_" + grounds[groundTemplateSelect] + "_prefab");
			}
		}
		return name;
	}
	public string ChangeUnitNamePrefab(int unitId,string name){
		// Only units listed in unitList get the "05" suffix; other names come back unchanged.
		if (unitList.Contains (unitId)) {
			if(grounds[groundTemplateSelect] == "05"){
				name = name.Replace("_prefab","_" + grounds[groundTemplateSelect] + "_prefab");
			}
		}
		return name;
	}

	/// <summary>
	/// Unit IDs that get a variant prefab name on the "05" ground.
	/// </summary>
	int[] unitList = new int[]{
		100001,	// orc_a
		600001,
		600002,
		600003,
		600004,
		600005,
		600006,
		600007,
		600008,
		600101,
		700001,
		700002,
		700003,
		700004,
		700005,
		700006,
		700007,
		700008,
		700009,
		800001,
		800002,
	};

	void DrawEquipInfo(int windwID) {
		// Height for the Close button in pixels, e.g. 1920 * 0.06 = 115.2.
		float minButtonSize = baseLength * buttonSize;
		CharacterStatus playerStatus = BattleSceneCtrl.instance.myPlayerCtrl.status;
		WorkerMasterData data = WorkerMasterData.instance;

		float rate = 0;
		int atk = 0;
		int attr = 0;
		float critical = 0;
		GUIStyle baseStyle = new GUIStyle ();
		baseStyle.fontSize = 10;

		WeaponMaster wpn = data.weaponMaster[playerStatus.wpnInfo.id];
		// Level maps linearly onto base-to-max stats: level 5 of max 9 gives rate 0.5, so atk 100
		// and max_atk 200 show 150 with +50. Mathf.Lerp clamps rate to 0..1, so levels above max
		// show the max values.
		rate = (float)(playerStatus.wpnInfo.lv - 1) / (float)(wpn.max_lv - 1);	// 装備の上昇値（%割合）
		atk = Mathf.RoundToInt(Mathf.Lerp((float)wpn.atk, (float)wpn.max_atk, rate));	// 武器基準の攻撃力
		attr = Mathf.RoundToInt(Mathf.Lerp((float)wpn.attr_value, (float)wpn.max_attr_value, rate));
		critical = Mathf.Lerp(wpn.critical_rate, wpn.max_critical_rate, rate);
		GUILayout.Label(string.Format("{0} Lv{1}", wpn.localizeName, playerStatus.wpnInfo.lv));
		GUILayout.Label(string.Format("- ATK:{0}(+{1})", atk, atk - wpn.atk));
		GUILayout.Label(string.Format("- ATR:{0}(+{1})", attr, attr - wpn.attr_value));
		GUILayout.Label(string.Format("- CRT:{0:P2}(+{1:P2})", critical, critical - wpn.critical_rate));

		ArmorMaster bda = data.armorMaster[playerStatus.bdaInfo.id];
		rate = (float)(playerStatus.bdaInfo.lv - 1) / (float)(bda.max_lv - 1);
		// The same steps repeat for each armor piece, with atk holding defense and critical
		// holding evasion.
		atk = Mathf.RoundToInt(Mathf.Lerp((float)bda.def, (float)bda.max_def, rate));
		attr = Mathf.RoundToInt(Mathf.Lerp((float)bda.attr_value, (float)bda.max_attr_value, rate));
		critical = Mathf.Lerp(bda.evasion_rate, bda.max_evasion_rate, rate);
		GUILayout.Label(string.Format("{0} Lv{1}", bda.localizeName, playerStatus.bdaInfo.lv));
		GUILayout.Label(string.Format("- DEF:{0}(+{1})", atk, atk - bda.def));
		GUILayout.Label(string.Format("- ATR:{0}(+{1})", attr, attr - bda.attr_value));
		// The evasion line is shown only when the piece has a base evasion above zero.
		if (bda.evasion_rate > 0) {
			GUILayout.Label(string.Format("- EVA:{0:P2}(+{1:P2})", critical, critical - bda.evasion_rate));
		}

		ArmorMaster hlm = data.armorMaster[playerStatus.hlmInfo.id];
		rate = (float)(playerStatus.hlmInfo.lv - 1) / (float)(hlm.max_lv - 1);
		atk = Mathf.RoundToInt(Mathf.Lerp((float)hlm.def, (float)hlm.max_def, rate));
		attr = Mathf.RoundToInt(Mathf.Lerp((float)hlm.attr_value, (float)hlm.max_attr_value, rate));
		critical = Mathf.Lerp(hlm.evasion_rate, hlm.max_evasion_rate, rate);
		GUILayout.Label(string.Format("{0} Lv{1}", hlm.localizeName, playerStatus.hlmInfo.lv));
		GUILayout.Label(string.Format("- DEF:{0}(+{1})", atk, atk - hlm.def));
		GUILayout.Label(string.Format("- ATR:{0}(+{1})", attr, attr - hlm.attr_value));
		if (hlm.evasion_rate > 0) {
			GUILayout.Label(string.Format("- EVA:{0:P2}(+{1:P2})", critical, critical - hlm.evasion_rate));
		}

		ArmorMaster glv = data.armorMaster[playerStatus.glvInfo.id];
		rate = (float)(playerStatus.glvInfo.lv - 1) / (float)(glv.max_lv - 1);
		atk = Mathf.RoundToInt(Mathf.Lerp((float)glv.def, (float)glv.max_def, rate));
		attr = Mathf.RoundToInt(Mathf.Lerp((float)glv.attr_value, (float)glv.max_attr_value, rate));
		critical = Mathf.Lerp(glv.evasion_rate, glv.max_evasion_rate, rate);
		GUILayout.Label(string.Format("{0} Lv{1}", glv.localizeName, playerStatus.glvInfo.lv));
		GUILayout.Label(string.Format("- DEF:{0}(+{1})", atk, atk - glv.def));
		GUILayout.Label(string.Format("- ATR:{0}(+{1})", attr, attr - glv.attr_value));
		if (glv.evasion_rate > 0) {
			GUILayout.Label(string.Format("- EVA:{0:P2}(+{1:P2})", critical, critical - glv.evasion_rate));
		}

		ArmorMaster bts = data.armorMaster[playerStatus.btsInfo.id];
		rate = (float)(playerStatus.btsInfo.lv - 1) / (float)(bts.max_lv - 1);
		atk = Mathf.RoundToInt(Mathf.Lerp((float)bts.def, (float)bts.max_def, rate));
		attr = Mathf.RoundToInt(Mathf.Lerp((float)bts.attr_value, (float)bts.max_attr_value, rate));
		critical = Mathf.Lerp(bts.evasion_rate, bts.max_evasion_rate, rate);
		GUILayout.Label(string.Format("{0} Lv{1}", bts.localizeName, playerStatus.btsInfo.lv));
		GUILayout.Label(string.Format("- DEF:{0}(+{1})", atk, atk - bts.def));
		GUILayout.Label(string.Format("- ATR:{0}(+{1})", attr, attr - bts.attr_value));
		if (bts.evasion_rate > 0) {
			GUILayout.Label(string.Format("- EVA:{0:P2}(+{1:P2})", critical, critical - bts.evasion_rate));
		}

		if (GUILayout.Button (labelTextClose, GUILayout.MinHeight(minButtonSize) )) {
			isActiveEquipInfo = false;
		}

		// Called last so the whole window area can be dragged.
		GUI.DragWindow();
	}
	string labelTextServer = String.Empty;				// サーバ接続先ラベル
	string labelTextUserId = String.Empty;				// ユーザID
	string labelTextClose = "Close";
	string labelTextReplayChecker = "ReplayChecker";	// リプレイ
	string labelTextSmartBeat = String.Empty;				// デバッグスマートビート
	string labelTextConsoleLog = "DebugConsole";		// デバッグコンソール
	string labelText24h = "Add 24h";					// 電池消費を24時間分
	string labelTextSkillChecker = String.Empty;			// エフェクトビューワー
	string labelTextGridViewer = String.Empty;				// グリッドビューワー
	string labelTextDamageChecker = String.Empty;			// ダメージチェッカー
	string labelTextPlayerHateChecker = String.Empty;		// 近くの敵
	string labelTextMVPChecker = String.Empty;				// MVP Game Result
	string labelTextConditionChecker = String.Empty;		// Condition
	string labelTextParamChecker = String.Empty;			// Parameter
	string labelTextDebugLateStart = String.Empty;			// Debug Wait
	string labelTextClockAdjust = "ClockAdjust";			// 時計合わせ
	string labelTextGoldZero = "Gold 0";				// Gold 0
	string labelTextManaZero = "Mana 0";				// Mana 0
	string labelTextGemZero = "Gem 0";					// Gem
	string labelTextGem8000 = "Gem 8000";				// Gem

	string labelTextBreakTrap = "Break Trap";			// トラップ破壊

	string labelTextSetting = "Setting";				// 設定
	string labelTextTouchCursor = "Touch Cursor";		// カーソル表示
	string labelTextFPS = "FPS";						// FPS表示

	string labelTextChangeScene = "Change Scene";		// シーン切替
	string labelTextCustomButton = "Custom Button";		// カスタムボタン
	string labelTextNoGame = "No Game";					// ゲーム未開始状態

	string labelTextObjectOnOff = "オブジェクトON/OFF";			// オブジェクトON/OFF
	string labelTextObjectMinimap = "ミニマップ";				// ミニマップ
	string labelTextObjectStatusBar = "ステータスバー";			// ステータスバー
	string labelTextObjectEffect = "エフェクト";				// エフェクト

	string labelTextDebugPlatform = "プラットフォームログインデバッグ";	// プラットフォームログインデバッグ
	/// <summary>
	/// Used as the title of the equipment window.
	/// </summary>
	string labelTextDebugEquipInfo = "装備Lv確認 ";
	string sceneNameMainGame = "MainGame";
	string sceneNameBattle = "BattleGame_Hakoniwa";
	/// <summary>
	/// Button height as a fraction of baseLength.
	/// </summary>
	public float buttonSize = 0.06f;
	string styleNameToggle = "Toggle";
	string styleNameBox = "box";
}
