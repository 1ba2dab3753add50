/*
 * Sets up the top debug page by wiring five buttons, found by name inside the page prefab, to
 * handlers. These handlers open the player, enemy, defensive object, option and floor pages. Each
 * handler first returns quietly when the operator singleton or its GUI is missing. Only the player
 * handler does more than open a page: it spawns a player before adding the player confirm page.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugBattlePageTop : DebugBattlePageBase
{
    public DebugBattlePageTop() : base("DebugBattlePageTop.prefab")
    {
        // Each lookup result is dereferenced below, so the prefab content must hold buttons named
        // PlayerButton, MonstersButton, DefensiveObjButton, OptionButton and FloorButton.
        GameObject root = this.behaviour.contentRoot;
        Button playerBtn = TALDAREN.Utility.GetComponentDeep<Button>(root, "PlayerButton");
		Button monstersBtn = TALDAREN.Utility.GetComponentDeep<Button>(root, "MonstersButton");
		Button defensiveObjBtn = TALDAREN.Utility.GetComponentDeep<Button>(root, "DefensiveObjButton");
        Button optionBtn = TALDAREN.Utility.GetComponentDeep<Button>(root, "OptionButton");
		Button floorBtn = TALDAREN.Utility.GetComponentDeep<Button>(root, "FloorButton");

		playerBtn.onClick.AddListener(this.OnClickPlayerButton);
		monstersBtn.onClick.AddListener(this.OnClickMonstersButton);
		defensiveObjBtn.onClick.AddListener(this.OnClickDefensiveObjButton);
        optionBtn.onClick.AddListener(this.OnClickOptionButton);
		floorBtn.onClick.AddListener(this.OnClickFloorButton);
    }

    public override string GetName()
    {
        return "トップ画面.";
    }

    void OnClickPlayerButton()
    {
        //ハンドルが見つからなければ終了.
        if( null == DebugBattleCheckOperator.instance )
        {
            return;
        }
        //ゲームが見つからなければ終了.
		if (null == DebugBattleCheckOperator.instance.gui)
        {
            return;
        }
		//プレイヤーを召喚する.
		DebugBattleCheckOperator.instance.InstantiatePlayer();
		//プレイヤー選択ページに移る.
        DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePagePlayerConfirmTop>();
    }

	void OnClickMonstersButton()
    {
        //ハンドルが見つからなければ終了.
        if( null == DebugBattleCheckOperator.instance )
        {
            return;
        }
        //ゲームが見つからなければ終了.
		if (null == DebugBattleCheckOperator.instance.gui)
        {
            return;
        }
        // The page is added by type with no arguments, unlike pages that need a prefab name or id
        // range.
        DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePageEnemySelect>();
    }

	void OnClickDefensiveObjButton()
    {
        //ハンドルが見つからなければ終了.
        if( null == DebugBattleCheckOperator.instance )
        {
            return;
        }
        //ゲームが見つからなければ終了.
		if (null == DebugBattleCheckOperator.instance.gui)
        {
            return;
        }
        DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePageDefensiveObjSelect>();
    }

    void OnClickOptionButton()
    {
        //ハンドルが見つからなければ終了.
        if( null == DebugBattleCheckOperator.instance )
        {
            return;
        }
        //ゲームが見つからなければ終了.
		if (null == DebugBattleCheckOperator.instance.gui)
        {
            return;
        }
        DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePageOption>();
    }

    void OnClickFloorButton()
    {
        //ハンドルが見つからなければ終了.
        if( null == DebugBattleCheckOperator.instance )
        {
            return;
        }
        //ゲームが見つからなければ終了.
		if (null == DebugBattleCheckOperator.instance.gui)
        {
            return;
        }
        DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePageFloor>();
    }
}
