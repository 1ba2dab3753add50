/*
 * Opens a dialog when the object this component is on is tapped. The caller must set dialogMaker,
 * which builds a new dialog on each tap, and may set dialogCallback, which receives the name of
 * the button the dialog reports. OnClick plays a sound only when there is no UIButton on the
 * object, then starts OpenDialog.
 */
using System;
using System.Collections;

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// ミニポップアップダイアログ作成ユーティリティ
/// </summary>
public class MiniPopupDialogMaker : MonoBehaviour
{
    // ダイアログ作成用メソッド (必須)
    public Func<TALDAREN.DialogManager.DialogBase> dialogMaker { get; set; }
    // ダイアログ全般のレスポンス (任意)
    public Action<string>   dialogCallback { get; set; }



    /// <summary>
    /// タップ時の動作
    /// </summary>
    private void OnClick()
    {

        // UIButtonコンポーネント無しのミニポップアップ用にSEを発生させておく
        if (GetComponent<UIButton>() == null)
        {
            BrisanixSoundManager.se.Play(Brisanix.SE.ID_001);
        }

        // ダイアログ呼び出し
        StartCoroutine(OpenDialog());
    }



    /// <summary>
    /// ダイアログ出現処理
    /// </summary>
    private IEnumerator OpenDialog()
    {
        // ダイアログ作成用メソッドが無い場合はそもそも起動しない
        if (dialogMaker == null)
        {
            yield break;
        }

        // ダイアログ作成
        var dialog = dialogMaker();
        // If dialogMaker returns null, nothing opens. The dialog's Exec coroutine is started on
        // DialogManager, so it runs under that component rather than this one.
        if (dialog != null)
        {
            // ダイアログ呼び出し
            yield return TALDAREN.SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.StartCoroutine(
                TALDAREN.SingletonMonoBehaviour<TALDAREN.DialogManager>.instance.Exec(dialog, true, (buttonName =>
                {
                    // dialogCallback is read when the dialog responds, not when it opens, so a
                    // callback set after the tap still receives the response.
                    if (dialogCallback != null)
                    {
                        dialogCallback(buttonName);
                    }
                }))
            );
        }
        yield break;
    }

}
