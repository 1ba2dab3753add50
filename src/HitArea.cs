using UnityEngine;

/// <summary>
/// 当たり判定の場所を指す
/// </summary>
public class HitArea : MonoBehaviour {

    /// <summary>
    /// 被害者
    /// </summary>
    public ActorCtrl observer;

    /// <summary>
    /// Runs in Start so a target wired in the inspector is kept; only an empty field falls back to
    /// the nearest ActorCtrl up the hierarchy.
    /// </summary>
    private void Start()
    {
        if( observer == null )observer = transform.GetComponentInParent<ActorCtrl>();
    }

    /// <summary>
    /// ダメージを受ける
    /// </summary>
    /// <param name="attackInfo"></param>
    public void Damage(AttackInfo attackInfo){

        // With no owner found the hit is dropped silently rather than throwing.
        if(observer!=null)observer.Damage(attackInfo);
    }

}
