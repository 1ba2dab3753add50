/*
 * Keeps the SpinLabel text showing the countdown to the player's next free spin, or a localized
 * text once that time has passed. Start finds the label and fills it once. OnEnable starts a loop
 * that refreshes it every second while the object is active.
 */
using UnityEngine;
using System.Collections;

public class EditRoom_SpinLabel : MonoBehaviour
{
    private UILabel compSpinLabel;

    // Use this for initialization
    void Start()
    {
        compSpinLabel = TALDAREN.Utility.FindComponentAll<UILabel>(gameObject, "SpinLabel");

        var player = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
        RefreshSpinLabel(player);
    }

    private void OnEnable()
    {
        // OnEnable runs before Start, so the label is still null on the first pass;
        // RefreshSpinLabel skips the update in that case.
        StartCoroutine(RefreshMySpinLabelRoutine());
    }

    private IEnumerator RefreshMySpinLabelRoutine()
    {
        while (true)
        {
            BrisanixLogicPlayerData player = (BrisanixLogicPlayerData)TALDAREN.Logic.LogicDataBase.instance.GetPlayerData();
            RefreshSpinLabel(player);

            yield return new WaitForSeconds(1f);
        }
    }

    public void RefreshSpinLabel(BrisanixLogicPlayerData player)
    {
        // 念のためチェック
        if (player == null || string.IsNullOrEmpty(player.name))
        {
            return;
        }

        if (compSpinLabel != null)
        {
            // This is next_free_spin_at minus the clock time. For example, 120 left shows the
            // formatted countdown, while 0 or less shows the localized text.
            var lastTime = player.next_free_spin_at - TALDAREN.Clock.instance.GetTime();
            compSpinLabel.text = lastTime > 0 ? TALDAREN.Clock.instance.ConvertShieldFormatText(lastTime) : TALDAREN.LocalizeManager.Get("CastleMenu_001_015");
        }
    }
}
