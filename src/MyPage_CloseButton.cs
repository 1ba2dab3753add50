using UnityEngine;

using TALDAREN;
using TALDAREN.Logic;


using GameServer.Protocol;

public class MyPage_CloseButton : MonoBehaviour
{
    // Use this for initialization
    void Start () {
        
    }
    
    // Update is called once per frame
    void Update () {
    }

    void OnClick(){
        // NGUI sends OnClick here when the attached button is clicked.
        MyPageController.instance.Close();
    }
    
}
