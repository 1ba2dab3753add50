/*
 * Notification settings dialog where each child of the grid is one row with a toggle. The
 * constructor sets each toggle from settings.Get with a 1-based id. GetSettings walks the same
 * rows in the same order to build the PushSettings list, so grid order decides each toggle's id:
 * the third child becomes no 3.
 */
using System.Collections.Generic;
using TALDAREN;
using UnityEngine;

/// <summary>
/// ポップアップ通知設定, ダイアログ
/// </summary>
public class PopUpSetMenuDialog : DialogManager.DialogBase
{
    public PopUpSetMenuDialog(BrisanixLogicPlayerData.LocalNotificationSettings settings)
        : base("PopUpSetMenuDialogContainer", new string[] {
            "CloseButton"
        })
    {
        var uiGrid = Utility.FindComponentAll<UIGrid>(this.dialogGameObject);

        for (var i = 0; i < uiGrid.transform.childCount; i++)
        {
            //プロトコル上ではIDが1から始まるが、UIGridの上では0から始まるので
            //イベントキャプチャ内で使用する場合は+1した値を使用する
            var id = i + 1;
            var child = uiGrid.transform.GetChild(i);
            var uiButton = Utility.FindComponentAll<UIButton>(child.gameObject);
            // The row's click handlers are replaced with an empty one, so only the toggle carries
            // the state that GetSettings later reads.
            EventDelegate.Set(
                uiButton.onClick, delegate(){return;});

            var toggle = Utility.FindComponentAll<UIToggle>(child.gameObject);
            toggle.value = settings.Get(id);
        }
    }

    public List<GameServer.Protocol.PlayersStatus.Response.PushSettings> GetSettings()
    {
        var uiGrid = Utility.FindComponentAll<UIGrid>(this.dialogGameObject);
        var settings = new List<GameServer.Protocol.PlayersStatus.Response.PushSettings>();
        
        for (var i = 0; i < uiGrid.transform.childCount; i++)
        {
            //プロトコル上ではIDが1から始まるが、UIGridの上では0から始まるので+1した値を使う。
            var id = i + 1;
            var child = uiGrid.transform.GetChild(i);
            var toggle = Utility.FindComponentAll<UIToggle>(child.gameObject);

            var setting = new GameServer.Protocol.PlayersStatus.Response.PushSettings();
            setting.no = id;
            setting.on = toggle.value;
            settings.Add(setting);
        }

        return settings;
    }
}
