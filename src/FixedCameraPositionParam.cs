/*
 * Holds a movement rate in the component that FixedCameraPosition requires.
 */
using UnityEngine;

// 画面上の特定箇所（X,Zが画面中央）を起点に指定した比率でカメラを移動させる
public class FixedCameraPositionParam : MonoBehaviour {
  public float rate = 1.0f;/// 移動倍率
}
