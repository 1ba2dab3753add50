/*
 * Moves this object by a scaled copy of how far the point under the screen centre has moved on a
 * horizontal plane through the object, starting once the screen wipe ends.
 */
using UnityEngine;
using System.Collections;
using TALDAREN;

// 画面上の特定箇所（X,Zが画面中央）を起点に指定した比率でカメラを移動させる
[RequireComponent(typeof(FixedCameraPositionParam))]
public class FixedCameraPosition : MonoBehaviour {
  System.Nullable<Vector3> hitBasePos;
  Vector3 basePos;
  [HideInInspector]
  public float rate = 1.0f;

  /// <summary>
  /// The component stays disabled until the wipe is over, so LateUpdate does not run; if the centre
  /// ray misses the plane, hitBasePos stays empty and the object never moves.
  /// </summary>
  IEnumerator Start () {
    enabled = false;
    while (WipeCtrl.instance.IsActive()) {
      yield return null;
    }

    basePos = transform.position;

    Vector3 hitPos = new Vector3();
    if( IntersectScreenCenterToPlane( out hitPos ) ) {
      hitBasePos = hitPos;
    }
    enabled = true;
  }

  void LateUpdate () {
    Vector3 hitPos;
    if( hitBasePos.HasValue && IntersectScreenCenterToPlane( out hitPos ) ) {
      // Example: the centre hit moved 2 units along x with rate 0.5, so the object sits 1 unit
      // from its base position.
      Vector3 diff = hitPos - hitBasePos.Value;
      transform.position = basePos + ( diff * rate );
    }
  }

  bool IntersectScreenCenterToPlane( out Vector3 hitPos ) {
    Ray ray = Camera.main.ScreenPointToRay(new Vector3(Screen.width / 2, Screen.height / 2, 0));
    return MathUtility.LinePlaneIntersection( out hitPos, ray.origin, ray.direction, Vector3.up, transform.position );
  }
}
