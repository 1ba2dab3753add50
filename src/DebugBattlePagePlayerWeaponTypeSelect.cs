/*
 * Builds a debug page with one button per weapon category, each carrying a display title and an id
 * range. Clicking any category except the remove entry adds a weapon selection page to the debug
 * GUI, built from that title and range.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// プレイヤー武器選択画面.
/// </summary>
public class DebugBattlePagePlayerWeaponTypeSelect : DebugBattlePageBase
{
    /// <summary>
    /// One listener per category button; each one hands its own DicValue to OnClick when its button
    /// fires.
    /// </summary>
    private List<DebugButtomEventListener<DicValue>> m_DebugButtons;	//ボタン

    public DebugBattlePagePlayerWeaponTypeSelect() : base("DebugBattlePageScrollCommon.prefab")
    {
        m_DebugButtons = new List<DebugButtomEventListener<DicValue>>();
        //リセット.
		m_DebugButtons.ForEach(btn => { if (btn != null) { btn.Dispose(); } });
		m_DebugButtons.Clear();

        // The key becomes the button label. The "None" entry uses the range 0 to 0, which OnClick
        // treats as the remove choice and ignores.
        Dictionary<string, DicValue> dic = new Dictionary<string, DicValue>()
        {
			{"None", new DicValue("外す", 0, 0)},
			{"Twb", new DicValue("双剣", 110001, 119999)},
			{"Swd", new DicValue("長剣", 120001, 129999)},
			{"Bow", new DicValue("弓", 130001, 139999)},
			{"Stf", new DicValue("杖", 140001, 149999)},
			{"Knk", new DicValue("拳", 150001, 159999)},
			{"Axe", new DicValue("斧", 160001, 169999)},
        };
        foreach (var pair in dic)
        {
            Button btn = behaviour.AddButton(pair.Key);
            m_DebugButtons.Add(new DebugButtomEventListener<DicValue>(btn, pair.Value));
        }

		m_DebugButtons.ForEach(btn => { btn.callbacks.Add(this.OnClick); });
        //パネルが見つからなければ終了.
        if (null == behaviour.panelRect)
        {
            return;
        }
        // Widens the panel to 300 and keeps its current height; this is skipped when the prefab
        // has no panel.
        behaviour.panelRect.sizeDelta = new Vector3(300, behaviour.panelRect.sizeDelta.y);
    }

    public override string GetName()
    {
        return "武器選択画面.";
    }

    void OnClick(DicValue value)
    {
        //ハンドルが見つからなければ終了.
        if (null == DebugBattleCheckOperator.instance)
        {
            return;
        }
        //ゲームが見つからなければ終了.
		if (null == DebugBattleCheckOperator.instance.gui)
        {
            return;
        }
        //外す場合.
        if (value.minId == 0)
        {
            return;
        }
        // The page is created through a factory delegate that captures this click's title and
        // range.
        DebugBattleCheckOperator.instance.gui.AddPage(delegate()
        {
            return new DebugBattlePagePlayerWeaponSelect(value.title, value.minId, value.maxId);
        });
    }

    //-------------------.
    struct DicValue
    {
        public string title;
        public int minId;
        public int maxId;

        /// <summary>
        /// Orders the bounds so minId is never greater than maxId; for example, (129999, 120001) is
        /// stored as 120001 to 129999.
        /// </summary>
        public DicValue( string title, int min, int max )
        {
            this.title = title;
            minId = Mathf.Min( min, max );
            maxId = Mathf.Max( min, max );
        }
    }
}
