/*
 * Guild symbol picker. The constructor clones 20 buttons from a prefab into SymbolTable, then
 * repositions the table once after all are added. Each button is named by its index, and its click
 * forwards that name to OnClick, so the choice is reported as the index string. Sprites repeat
 * every five buttons, so button 7 uses sprite 2.
 */
using TALDAREN;
using UnityEngine;

/// <summary>
/// ギルドのシンボル選択ダイアログ
/// </summary>
public class BrisanixSymbolSelectDialog : DialogManager.DialogBase
{

    //テーブルのref
    private UITable tabel;

    public BrisanixSymbolSelectDialog() : base("BrisanixSymbolSelectDialogContainer", new string[] { "CloseButton" }) {

		var label = "select";
        NGUIBridge.ChangeLabelInChildren(dialogGameObject, "TitleLabel", label);

        tabel = Utility.GetComponentDeep<UITable>(dialogGameObject, "SymbolTable");

        //Create
        for (int i = 0; i< 20; i++) {
            CreateSymbolButton(i);
        }
        //位置調整
        tabel.Reposition();
    }

    /// <summary>
    /// インスタンス化して、設定まで
    /// </summary>
    private void CreateSymbolButton(int index)
    {
        //Prefab
        GameObject prefab = Resources.Load("Prefabs/UI/Guild/CreateGuild_SymbolButton") as GameObject;
        // If the prefab fails to load, this button is skipped and the table ends up with fewer
        // entries.
        if (prefab == null) return;

        //Instance
        GameObject obj = GameObject.Instantiate(prefab) as GameObject;

        //Table登録
        NGUIBridge.ChangeParent( tabel.gameObject, obj);

        //UIスプライト更新
        UIButton btn = obj.GetComponent<UIButton>();

        //名前を数字に。
        btn.name = index.ToString();

        //スプライトは共通の配列を保持するようにした
        //%５しているのは画像がすくないから。
        btn.normalSprite = BrisanixGuildManager.symbolSpriteNames[index % 5];

        //タップ時のイベント設定
        EventDelegate.Set(btn.onClick, delegate () {
            // Reads btn.name when clicked, which is the index string set above.
            OnSymbolSelected(btn.name);
        });
    }

    //選択されたら、レジュームへ。
    private void OnSymbolSelected(string name) {
        OnClick(name);
    }

}
