/*
 * Shows up to two announcement panels in a chain: first a version announcement (prefab 0), if the
 * stored bundle version differs from the current one, then an event announcement (prefab 1), if
 * master data enables it, its start time has passed and the stored close time is earlier than that
 * start. OpenAnnounceCoroutine sets processing and then waits. Each open step stores its close
 * handler in onClose, and the prefab's close button calls it through Close. The version close
 * handler always moves on to the event step. Every event exit goes through OnCloseEventAnnounce,
 * which clears processing and ends the wait.
 */
using UnityEngine;
using System;
using System.Collections;

public class BrisanixAnnounceController : MonoBehaviour
{
    /// <summary>
    /// Holds the bundle version string written when a version announcement panel is closed; a
    /// missing value reads back as "0".
    /// </summary>
    const string versionAnnounceKey = "AnnounceVer"; //アプリバージョン記録用int
    /// <summary>
    /// Holds DateTime.Now.ToString() from the last closed event panel; it is read back with
    /// DateTime.Parse and compared with announce_date.
    /// </summary>
    const string eventAnnounceKey = "AnnounceEve";  // お知らせイベント記録用日時yyyy-MM-dd tt:hh:mm
    GameObject containerRoot;
    /// <summary>
    /// Assigned in Awake, so the most recently awakened controller is the one reachable here.
    /// </summary>
    public static BrisanixAnnounceController instance { get; private set; }

    /// <summary>
    /// Selects the prefab through announcePrefabNameFormat: 0 gives Announce_000_Prefab and 1 gives
    /// Announce_001_Prefab.
    /// </summary>
    int currentAnnounce = 0;
    GameObject announcePrefab;
    GameObject maskPrefab;
    /// <summary>
    /// Handler that Close runs for the panel now shown; OpenVersionAnnounce and OpenEventAnnounce
    /// set it before they start OpenAnnounce.
    /// </summary>
    Action onClose;
    public bool isOpen
    {
        // True only while an instantiated panel exists and is active in the hierarchy.
        get { return announcePrefab != null && announcePrefab.activeInHierarchy; }
    }

    DataSaveUtil saveUtil;
    string announcePrefabNameFormat = "Announce_{0:000}_Prefab";

    // 処理中フラグ
    bool processing = false;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // saveUtil and maskPrefab are set here, so Start must run before OpenAnnounceCoroutine or
        // the close handlers are used.
        saveUtil = TALDAREN.UserSetting.dataSaveUtil;

        containerRoot = GameObject.Find("UIRoot/Camera/2000_FrontPanel/AnnounceContainer");
        maskPrefab = GameObject.Find("UIRoot/Camera/2000_FrontPanel/AnnounceContainer/TaldarenScreenMaskButton");

        // The screen mask stays hidden until OpenAnnounce finds a prefab to show.
        maskPrefab.SetActive(false);
    }

    /// <summary>
    /// The chain runs the version announcement first, then the event announcement. processing is
    /// cleared only by the event close handler, so every path must reach it or this waits
    /// forever.
    /// </summary>
    public IEnumerator OpenAnnounceCoroutine()
    {
        processing = true;
        OpenVersionAnnounce();
        // 処理終了まで待つ
        while (processing)
        {
            yield return null;
        }
    }

    /// <summary>
    /// With reopen true, the panel is shown whatever version is stored; otherwise it is shown only
    /// when the stored version differs.
    /// </summary>
    void OpenVersionAnnounce(bool reopen = false)
    {

        //保存済みバージョンを取得しなければ0としておく
        var storedVer = saveUtil.GetString(versionAnnounceKey, "0");
        //保存済みバージョンと比較し
        if (reopen || storedVer != BuildInfomation.bundleVersion)
        {
            //また閉じる処理を
            onClose = OnCloseVersionAnnounce;

            currentAnnounce = 0;
            StartCoroutine(OpenAnnounce());
        }
        else
        {
            // The version was already seen, so control moves straight to the event step, which
            // ends the chain.
            OpenEventAnnounce();
        }
    }

    /// <summary>
    /// With reopen false, the panel is shown only when announce_visible is 1, announce_date is
    /// non-empty and already reached, and the stored close time is earlier than that date. Every
    /// other path calls OnCloseEventAnnounce so processing is cleared.
    /// </summary>
    void OpenEventAnnounce(bool reopen = false)
    {
        //保存済み退避
        var nowstr = UnixDateScript.EpochDate.ToString();
        //開催日時取得
        var startTimeString = Worker.WorkerMasterData.instance.constants.announce_date;
        //有効出表示無効
        var visible = Worker.WorkerMasterData.instance.constants.announce_visible;
        if(visible != 1)
        {
            OnCloseEventAnnounce();
            return;
        }
        if (string.IsNullOrEmpty(startTimeString))
        {
            OnCloseEventAnnounce();
            return;
        }
        // DateTime.Parse reads the string with the current culture and throws on text it cannot
        // parse.
        DateTime startTime = DateTime.Parse(startTimeString);

        // 開催前なら表示しない
        if (DateTime.Now < startTime)
        {
            OnCloseEventAnnounce();
            return;
        }

        //保存済みイベント開始日が無効差があれば記録の日付表示
        var storedHistory = saveUtil.GetString(eventAnnounceKey, nowstr);
        // When nothing is stored, the default nowstr is parsed instead, so the first decision
        // rests on how that value compares with startTime.
        DateTime history = DateTime.Parse(storedHistory);

        //イベント体験時刻より保存済み開催情報が新しいなら表示しない
        if (!reopen && history >= startTime)
        {
            // Example: the event starts at 10:00 and the panel was closed at 10:05, so the stored
            // 10:05 is not earlier and the panel is skipped; a later announce_date makes the
            // stored time older again, and the panel shows.
            OnCloseEventAnnounce();
            return;
        }
        
        //イベント開催以降なら
        if (reopen || DateTime.Now >= startTime)
        {
            //見ていないならイベント開始時刻以降なら表示する
            onClose = OnCloseEventAnnounce;

            // Index 1 loads Announce_001_Prefab.
            currentAnnounce = 1;
            StartCoroutine(OpenAnnounce());
        }
        else
        {
            //開催まできていないなら
            //なにもしない
            OnCloseEventAnnounce();
        }
    }


    /// <summary>
    /// Reopens announcements on request without setting processing. If the event panel is not
    /// currently eligible, the version panel is forced instead, and its close runs the normal event
    /// step without reopen.
    /// </summary>
    public void ReOpenAnnounce()
    {
        //開催日時取得
        var startTimeString = Worker.WorkerMasterData.instance.constants.announce_date;
        //有効出表示無効
        var visible = Worker.WorkerMasterData.instance.constants.announce_visible;
        if (visible != 1)
        {
            OpenVersionAnnounce(true);
            return;
        }
        if (string.IsNullOrEmpty(startTimeString))
        {
            OpenVersionAnnounce(true);
            return;
        }
        DateTime startTime = DateTime.Parse(startTimeString);
        if (DateTime.Now < startTime)
        {
            OpenVersionAnnounce(true);
            return;
        }
        // The event panel is shown whatever close time is stored.
        OpenEventAnnounce(true);
    }

    IEnumerator OpenAnnounce()
    {
		// Loading waits until the game system accepts input again.
		while (!BrisanixGameSystemManager.instance.IsInputEnabled())
		{
			yield return null;
		}
        var prefabName = string.Format(announcePrefabNameFormat, currentAnnounce);
        // Example path: "Announce/Announce_000_Prefab".
        UnityEngine.Object announce = AssetsManager.instance.LoadResourceFromCache("Announce/" + prefabName);
        if (announce != null)
        {
            // The mask is shown one frame before the panel is instantiated.
            maskPrefab.SetActive(true);
            yield return null;

            announcePrefab = Instantiate(announce, Vector3.zero, Quaternion.identity) as GameObject;
            // Parenting under the container and then resetting local position and scale places the
            // panel in the container's space.
            announcePrefab.transform.parent = containerRoot.transform;
            announcePrefab.transform.localPosition = Vector3.zero;
            announcePrefab.transform.localScale = Vector3.one;

            //ボタンセット
            var scrollView = announcePrefab.GetComponentInChildren<UIScrollView>();
            scrollView.ResetPosition();
            UIButton[] buttons = announcePrefab.GetComponentsInChildren<UIButton>();

            foreach (UIButton b in buttons)
            {
                // Buttons are wired by name suffix; buttons matching neither suffix keep whatever
                // events the prefab gave them.
                if (b.gameObject.name.EndsWith("CloseButton"))
                {
                    TALDAREN.NGUIBridge.SetButtonEvent(b.gameObject, () =>
                    {
                        Close();
                    });
                }
                else if (b.gameObject.name.EndsWith("WebButton"))
                {
                    SetWebButton(b);
                }

            }
        }
        else
        {
            // A missing prefab is treated as a close, so the chain still goes on and processing is
            // still cleared.
            Close();
        }
    }

    /// <summary>
    /// Wires a web button: on click it opens the name of each direct child tagged AnnounceUrl as a
    /// URL.
    /// </summary>
    void SetWebButton(UIButton b)
    {
        TALDAREN.NGUIBridge.SetButtonEvent(b.gameObject, () =>
        {
            //きめうちで子を探す
            var root = b.transform;
            var child = root.childCount;
            for (int i = 0; i < child; i++)
            {
                var tr = root.GetChild(i);
                if (tr.tag == "AnnounceUrl")
                {
                    string url = tr.gameObject.name;
                    Application.OpenURL(url);
                    
                }
            }
        });
    }

    void OnCloseVersionAnnounce()
    {
        // The version is recorded only when a panel existed, so a missing prefab leaves the old
        // value and the check runs again next time.
        if (announcePrefab != null)
        {
            // 破棄して記録
            Destroy(announcePrefab);
            // Clearing the reference makes isOpen false and keeps the event close handler from
            // destroying this panel again.
            announcePrefab = null;
            saveUtil.SetString(versionAnnounceKey, BuildInfomation.bundleVersion);
            saveUtil.Save();
        }
        // マスクを無効
        maskPrefab.SetActive(false);
        // Continues the chain whether or not a panel was shown.
        OpenEventAnnounce();
    }

    void OnCloseEventAnnounce()
    {
        // The close time is recorded only when a panel was shown.
        if (announcePrefab != null)
        {
            // 破棄して記録
            Destroy(announcePrefab);
            // The time is stored in local time, matching the local start time it is compared with.
            saveUtil.SetString(eventAnnounceKey, DateTime.Now.ToString());
            saveUtil.Save();
        }
        // マスクを無効
        maskPrefab.SetActive(false);
        // Lets OpenAnnounceCoroutine finish.
        processing = false;
    }

    public void Close()
    {
        // onClose is null only before any announcement has opened; in that case only the mask is
        // hidden.
        if(onClose != null)
        {
            //この前で記録する既読情報の保存を終える
            onClose();
        }
        else
        {
            maskPrefab.SetActive(false);
        }
    }
}
