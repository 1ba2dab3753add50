/*
 * Runs the attack tutorial's battle coroutines. One coroutine scans the scene each frame and
 * attaches the tutorial spawn and kill handlers to every summoning portal it finds, until the boss
 * has appeared and then been killed. The other waits for the boss kill and then takes every
 * non-boss enemy out of idle.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 攻撃チュートリアルの進行
/// </summary>
public partial class BattleSceneCtrl
{
    /// <summary>
    /// 召喚の扉の出現・撃破を TutorialOnGenerated / TutorialOnKilled に渡し、準備ができたら tutorialBattleReady を立てる.
    /// ボスの出現と撃破を待つ
    /// </summary>
    private IEnumerator TutorialBattle()
    {
        HashSet<SummoningPortalCtrl> hooked = new HashSet<SummoningPortalCtrl>();
        HookTutorialPortals(hooked);
        tutorialBattleReady = true;

        while (!bossGenerated) {
            HookTutorialPortals(hooked);
            yield return null;
        }
        while (!bossKilledFlag) {
            HookTutorialPortals(hooked);
            yield return null;
        }
    }

    private void HookTutorialPortals(HashSet<SummoningPortalCtrl> hooked)
    {
        foreach (SummoningPortalCtrl portal in FindObjectsOfType<SummoningPortalCtrl>()) {
            // HashSet.Add returns false for a portal already seen, so each portal is subscribed
            // only once even though the scan repeats every frame.
            if (hooked.Add(portal)) {
                portal.onGenelated += TutorialOnGenerated;
                portal.onKilled += TutorialOnKilled;
            }
        }
    }

    /// <summary>
    /// ボスを倒したら、出現時にロックしておいたモンスターを動けるようにする
    /// </summary>
    private IEnumerator TutorialAttackChecker()
    {
        while (!bossKilledFlag) {
            yield return null;
        }
        foreach (EnemyCtrl ec in FindObjectsOfType<EnemyCtrl>()) {
            if (!ec.isBoss) {
                ec.SetIdle(false);
            }
        }
    }
}
