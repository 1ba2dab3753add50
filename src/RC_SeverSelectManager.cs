using UnityEngine;



/// <summary>
/// サーバー選択管理
/// </summary>
public class RC_SeverSelectManager : MonoBehaviour
{


}
