/*
 * Lists the levels defined for one raid boss prefab as buttons and applies the clicked level to
 * the boss. The constructor walks the raid master, keeps entries whose skin's prefab name equals
 * the given prefab, and tags each button with that entry's level. On click, a target character
 * that has both EnemyCtrl and CharacterStatus is changed in place; otherwise a raid boss is
 * spawned at the chosen level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Worker;

/// <summary>
/// レイドボスLv設定選択画面
/// </summary>
public class DebugBattlePageRaidBossLvSelect : DebugBattlePageBase
{

	public DebugBattlePageRaidBossLvSelect( string prefabName ) : base("DebugBattlePageScrollCommon.prefab")
    {
		//リセット
		m_DebugButtons = new List<DebugButtomEventListener<uint>>();
		m_DebugButtons.ForEach(btn => { if (btn != null) { btn.Dispose(); } });
		m_DebugButtons.Clear();

		//prefab名を保存しておく
		m_RaidBossPrefabName = prefabName;

        //マスタデータがなければ終了.
		if( null == WorkerMasterData.instance )
		{
			// Missing master data raises an exception, so this page cannot be built before the
			// master data is loaded.
			throw new NullReferenceException();
		}

		// レイドマスタから、パラメータ数値を取得する。
		if( null == WorkerMasterData.instance.monsterMaster )
		{
			throw new NullReferenceException();
		}

		// One button is added per matching raid entry. A prefab with no matching entries gets no
		// buttons, and repeated levels get repeated buttons.
		foreach( var pair in WorkerMasterData.instance.raidMaster )
		{
			// 今見えているレイドキャラのモデルではなかったらスキップする
			if(WorkerMasterData.instance.raidSkinMaster[WorkerMasterData.instance.raidMaster[pair.Value.id].skin_id].prefab_name != prefabName)
				continue;

			// ボタンにリンクしてレベルをセット
			Button btn = behaviour.AddButton("Lv = " + pair.Value.lv);
			// The level is stored as uint on the listener and cast back to int wherever it is
			// applied.
			m_DebugButtons.Add(new DebugButtomEventListener<uint>(btn, (uint)pair.Value.lv));
		}

		//ボタンのクリックイベントを登録する.
		m_DebugButtons.ForEach(btn => { btn.callbacks.Add(this.OnClick); });
	   
		//パネルが見つからなければ終了.
		if( null == behaviour.panelRect )
		{
			return;
		}
		behaviour.panelRect.sizeDelta = new Vector3(250, behaviour.panelRect.sizeDelta.y);
    }

    public override string GetName()
    {
		return "レイドボスLv設定画面.";
    }

	private void OnClick( uint level )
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

		//prefab名が設定されていなかったら終了.
		if(string.IsNullOrEmpty(m_RaidBossPrefabName))
		{
			return;
		}

		bool requestCreate = false;		//作成要求.
		GameObject targetCharacter = DebugBattleCheckOperator.instance.targetCharacter;
		if( null != targetCharacter )
		{
			//対象プレイヤーを取得する.
			EnemyCtrl enemy = targetCharacter.GetComponent<EnemyCtrl>();
			CharacterStatus playerStatus = targetCharacter.GetComponent<CharacterStatus>();
			// Both components are required. A target missing either one is treated as absent, and
			// a new boss is spawned instead.
			if( null != enemy && null != playerStatus )
			{
				//レベルを再設定する
				enemy.ChangeModels((int)level);
				playerStatus.level = (int)level;
			}
			else
			{
				//対象キャラが見つからなかった.
				requestCreate = true;
			}
		}
		else
		{
			//対象キャラが見つからなかった.
			requestCreate = true;
		}

        //レイドボスを召喚する.
		if( requestCreate )
		{
			if( false == DebugBattleCheckOperator.instance.InstantiateRaidBoss( m_RaidBossPrefabName, (int)level) )
			{
				//失敗したので終了する.
				return;
			}
		}
    }

	private List<DebugButtomEventListener<uint>> m_DebugButtons;	//ボタン
	private string m_RaidBossPrefabName;	//レイドボスのprefab名
}
