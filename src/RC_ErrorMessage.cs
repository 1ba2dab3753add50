using UnityEngine;

/// <summary>
/// エラー表示
/// </summary>
public class RC_ErrorMessage : MonoBehaviour
{

}
