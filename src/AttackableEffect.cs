/*
 * Holds a reference to an ActorCtrl; Start and Update do nothing.
 */
using UnityEngine;

public class AttackableEffect : MonoBehaviour
{
  public ActorCtrl parent;
    
  void Start()
  {
  }

  void Update()
  {
  }
}
