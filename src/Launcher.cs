/*
 * Spawns a projectile on each client when the owning client fires. Fire does anything only where
 * photonView is this client's own. It picks the target's view ID, with 0 meaning no target, asks
 * RPCManager to run FireClientSide on the other clients, and runs it locally as well.
 * FireClientSide creates and aims the projectile, gives it the target, and disables its attack
 * areas on copies this client does not own, except in replay mode.
 */
using UnityEngine;

public class Launcher : Photon.MonoBehaviour {

    public GameObject projectilePrefab;

    public string projectilePrefabName;

	public ActorCtrl controller;

    public Transform launchPoint;

	void Start () {

	}
    
    /// <summary>
    /// 飛ばす方法
    /// </summary>
    /// <param name="no">スキル番号</param>
    public void Fire(int no)
    {
        if (photonView.isMine)
        {
            if (controller.attackTarget != null)
            {
                PhotonView targetpv = controller.attackTarget.GetComponent<PhotonView>();
                // A target that has no PhotonView fires nothing at all.
                if (targetpv != null)
                {
                    RPCManager.RPC(photonView, "FireClientSide", PhotonTargets.Others, targetpv.viewID, no);
                    FireClientSide(targetpv.viewID, no);
                }
            }
            else //targetがnullの場合はターゲットなしの、アタックスキルになる。（エネミー用）
            {
                RPCManager.RPC(photonView, "FireClientSide", PhotonTargets.Others, 0, no);
                FireClientSide(0, no);
            }
        }
    }

    /// <summary>
    /// 遠隔攻撃オブジェクトの設定処理を行うRPC。
    /// </summary>
    /// <param name="targetViewID">攻撃対象のViewID</param>
    [PunRPC]
    private void FireClientSide(int targetViewID, int no)
    {
        PhotonView targetpv = null;
        GameObject target = null;
        GameObject projectileObj = null; //生成された飛翔体オブジェクトを格納する。

        // With no target, the projectile keeps the launch point's rotation and gets no SetTarget
        // call, so no owner is set on it here.
        if (targetViewID == 0) //もしワールドターゲット系なら飛翔体の生成のみを行う。
        {
            projectileObj = Instantiate(projectilePrefab, launchPoint.position, launchPoint.rotation) as GameObject;

        }else{//指定時はターゲットの設定も行う。

            HitArea hitarea = null;
            targetpv = PhotonView.Find(targetViewID);
            // A child HitArea is looked for only on objects tagged TargetableUnit; otherwise the
            // projectile aims at the object that holds the PhotonView.
            if (targetpv.gameObject.tag == "TargetableUnit") {
                hitarea = targetpv.GetComponentInChildren<HitArea>(); //攻撃対象のHitAreaを取得する。
            }
            if (hitarea != null) {
                target = hitarea.gameObject;
            } else {
                 target = targetpv.gameObject; //攻撃対象はPhotonViewのついているオブジェクトを標準の攻撃対象とする。
            }
            Quaternion rot = Quaternion.LookRotation(target.transform.position - launchPoint.transform.position); //攻撃対象の方向へ向けて飛ばす。
            projectileObj = Instantiate(projectilePrefab, launchPoint.position, rot) as GameObject; //飛翔体の生成
        }
		Projectile pro = projectileObj.GetComponent<Projectile>();
        if (targetViewID != 0)
        {
            pro.SetTarget(target.transform, gameObject.transform, false, null);
            Vector3 dir = (target.transform.position - launchPoint.transform.position).normalized;
            // SetDirection is sent to this launcher's own GameObject, not to the projectile.
            SendMessage("SetDirection", dir);
        }
        // Outside replay mode, only the owner's copy keeps its AttackArea components enabled; the
        // other copies just fly.
        if (!photonView.isMine && GameInfoBrisanix.instance.battleMode != GameInfoBrisanix.BattleMode.REPLAY)
        {
            pro.Deactivate();
        }
    }
}
