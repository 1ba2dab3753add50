/*
 * Builds the raid boss confirm page for one boss prefab, with a Level button and a Motion button.
 * Level makes sure a boss exists, spawning one at level 1 if there is no target character, and
 * then opens the level page for the same prefab. Motion cuts the prefab name down to the part
 * after its last "Mst_" and opens the motion page with it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// レイドボス確認トップページ.
/// </summary> 
public class DebugBattlePageRaidBossConfirmTop : DebugBattlePageConfirmBase
{
	/// <summary> 選択したレイドボスのプレハブ名.</summary>
	private string m_SelectRaidBossPrefabName = string.Empty;

    public DebugBattlePageRaidBossConfirmTop( string prefabName ) : base("DebugBattlePageConfirmCommon.prefab")
    {
		//選択したレイドボスのプレハブ名を代入.
		m_SelectRaidBossPrefabName = prefabName;
        // Each label maps straight to a handler that is attached to that button's onClick.
        Dictionary<string, UnityEngine.Events.UnityAction> dic = new Dictionary<string, UnityEngine.Events.UnityAction>()
        {
			{"Level", OnClickLevelButton},
			{"Motion", OnClickMotionButton},
        };
        foreach (var pair in dic)
        {
            Button btn = behaviour.AddButton(pair.Key);
            btn.onClick.AddListener(pair.Value);
        }

        //パネルが見つからなければ終了.
        if (null == behaviour.panelRect)
        {
            return;
        }
        behaviour.panelRect.sizeDelta = new Vector3(300, behaviour.panelRect.sizeDelta.y);
    }

    public override string GetName()
    {
		return "レイドボス確認(Lv設定、モーション確認ができます).";
    }

    void OnClickLevelButton()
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

		//敵を召喚する.
		string prefabName = this.m_SelectRaidBossPrefabName;
		// An existing target character is reused as is. A level 1 boss is spawned only when there
		// is none, and a failed spawn stops the level page from opening.
		if( null == DebugBattleCheckOperator.instance.targetCharacter )
		{
			//レイドボスを表示する.
			if( false == DebugBattleCheckOperator.instance.InstantiateRaidBoss(prefabName, 1) )
			{
				//失敗したので終了する.
				return;
			}
		}

        DebugBattleCheckGUI gui = DebugBattleCheckOperator.instance.gui;
        gui.AddPage(delegate()
        {
            return new DebugBattlePageRaidBossLvSelect(prefabName);
        });
    }

    void OnClickMotionButton()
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
		// prefab名から、Model_FieldID_Model_Mst_ を削除する.
		int sepaIndex = m_SelectRaidBossPrefabName.LastIndexOf("Mst_");
		string search = (0 < sepaIndex) ? m_SelectRaidBossPrefabName.Substring(sepaIndex + "Mst_".Length) : m_SelectRaidBossPrefabName;
		DebugBattleCheckOperator.instance.gui.AddPage(delegate()
		{
			return new DebugBattlePageMotionSelect(search);
		});
    }
}
