/*
 * Groups child AttackArea components by areaID and switches each group on or off when start and
 * end events arrive for that id. Start collects all child areas and terminates them, and Add
 * registers further areas later. An end event for an id that also started in the same frame is
 * queued rather than applied. Update clears the same-frame start list and then replays the queued
 * ends, so such a group stays active until the next Update. activatedIds records the groups that
 * are currently on, so DisableAll can end each of them.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// アニメーションイベントから受け取った値に合った
/// AttackAreaを起動する
/// </summary>
public class AttackAreaActivator : MonoBehaviour
{
  private Dictionary<int, List<AttackArea>> attackAreaGroups = new Dictionary<int, List<AttackArea>>();
  private List<int> previousFrameStartEvents = new List<int>();
  private List<int> delayedEndEvents = new List<int>();
  private List<int> activatedIds = new List<int>();
    
  void Start()
  {
    AttackArea[] attackAreas = GetComponentsInChildren<AttackArea>();

    for (int i = 0; i < attackAreas.Length; ++i)
    {
      int id = attackAreas[i].areaID;

      if (!attackAreaGroups.ContainsKey(id))
      {
        attackAreaGroups.Add(id, new List<AttackArea>());
      }

      List<AttackArea> attackAreaGroup = attackAreaGroups[id];
      attackAreaGroup.Add(attackAreas[i]);
      // Every area begins terminated, so nothing deals hits before its first start event.
      attackAreas[i].OnAttackTermination();
    }
  }

  public void Add(AttackArea aa)
  {
    int id = aa.areaID;

    if (!attackAreaGroups.ContainsKey(id))
    {
      attackAreaGroups.Add(id, new List<AttackArea>());
    }

    List<AttackArea> attackAreaGroup = attackAreaGroups[id];
    attackAreaGroup.Add(aa);
  }


  /// <summary>
  /// 判定が開始するイベントを受け取る
  /// </summary>
  /// <param name="id"></param>
  void StartAttackHit(int id)
  {
    if (!enabled)
    {
      return;
    }

    // The id is recorded even when no group uses it, so a matching end in this frame is still
    // deferred.
    previousFrameStartEvents.Add(id);
      
    if (attackAreaGroups.ContainsKey(id))
    {
      List<AttackArea> attackAreaGroup = attackAreaGroups[id];
      foreach (AttackArea attackArea in attackAreaGroup)
      {
        attackArea.OnAttack();
      }

      activatedIds.Add(id);
    }
  }

  /// <summary>
  /// すべての攻撃判定を無効にする
  /// </summary>
  public void DisableAll() {
    // The ids are copied to an array first, because EndAttackHit removes ids from activatedIds
    // while the loop runs.
    int[] keys = activatedIds.ToArray();

    foreach (int key in keys) {
      EndAttackHit(key);
    }
  }

  /// <summary>
  /// 判定が終了するイベントを受け取る
  /// </summary>
  /// <param name="id"></param>
  void EndAttackHit(int id)
  {
    if (!enabled)
    {
      return;
    }
        
    // For example, if StartAttackHit(3) and EndAttackHit(3) both arrive before the next Update,
    // the end is queued and group 3 stays on until Update replays it.
    if (previousFrameStartEvents.Contains(id))
    {
      delayedEndEvents.Add(id);
      return;
    }
      
    if (attackAreaGroups.ContainsKey(id))
    {
      List<AttackArea> attackAreaGroup = attackAreaGroups[id];
      foreach (AttackArea attackArea in attackAreaGroup)
      {
        attackArea.OnAttackTermination();
      }

      activatedIds.Remove(id);
    }
  }

  /// <summary>
  /// フレーム毎に残っている終了イベントを実行する
  /// </summary>
  void Update()
  {
    // The list must be cleared before the queued ends are replayed. Otherwise EndAttackHit would
    // find the id still listed and add it to delayedEndEvents while that list is being enumerated.
    previousFrameStartEvents.Clear();

    foreach (int id in delayedEndEvents)
    {
      EndAttackHit(id);
    }

    delayedEndEvents.Clear();
  }

  public List<AttackArea> GetAttackAreaGroup(int id) {
    List<AttackArea> ret = null;

    // Returns null for an id that no area registered.
    if(attackAreaGroups.TryGetValue(id, out ret)) {
      return ret;
    } else {
      return null;
    }

  }

  public int[] GetAttackID()
  {
    // Holds the ids of all registered groups, whether or not they are active.
    int[] ids = new int[attackAreaGroups.Keys.Count];
    attackAreaGroups.Keys.CopyTo(ids, 0);
    return ids;
  }
}
