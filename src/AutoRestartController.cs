using UnityEngine;
using TALDAREN;

public class AutoRestartController : MonoBehaviour
{
	public static AutoRestartController instance { get; private set; }
	public bool disableAutoReset {get; private set;}

	public bool isActiveRestartDialog {get; private set;}


	public float autoRestartSeconds = 600f; // 10分

	private float interval;

	void Awake()
	{
		instance = this;
	}

	// Use this for initialization
	void Start()
	{
		interval = 0f;
		disableAutoReset = false;
		isActiveRestartDialog = false;
	}

	// Update is called once per frame
	void Update()
	{
		// フリック・タップされている場合は時間をリセット
		bool isTouching = false;
		if (Input.touchCount >= 1) {
			isTouching = true;
		}
// Unityエディターの時だけマウスも見る
#if UNITY_EDITOR
		if (Input.GetMouseButton(0)) {
			isTouching = true;
		}
#endif
		// 「攻撃を受けています」アラートが出ている場合(or 取得できていない場合)も時間をリセットしない
		if (!isTouching && IsUnderCondition()) {
			interval += Time.deltaTime;
			
			// 10分経過したら
			if (interval > autoRestartSeconds) {
				BrisanixServerRoutineSubscription.instance.ShutdownSubscription();
				// 切断時にKeepAliveを止める処理を入れる
				KeepAliveManager.instance.Stop();

				interval = 0f;
				// 二重に動作しないように止める
				disableAutoReset = true;

				isActiveRestartDialog = true;

				string headerText = LocalizeManager.Get("LongTime_Leaving_001");
				string detailText = LocalizeManager.Get("LongTime_Leaving_002");
				string buttonText = LocalizeManager.Get("Button_Txt_006");
				var dialog = new BrisanixRetryDialog(headerText, detailText, buttonText, false);
				StartCoroutine(DialogManager.instance.Exec(dialog, false, (buttonName) => {
					BrisanixSceneChangeManager.instance.LoadLevel(Scene.Title);
				}));
			}
		} else {
			interval = 0f;
		}
	}

	private bool IsUnderCondition() {
		return GameInfoBrisanix.instance.hasOpenedUnderAttackDialog && ! disableAutoReset;
	}
}
