/*
 * A plain data holder for a time, an effect value and a view id; it has no behaviour.
 */
using UnityEngine;

public class ConditionCtrl
{
  public float time;
  public float effect;
  public int viewID;
}
