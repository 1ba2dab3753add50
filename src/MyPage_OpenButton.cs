/*
 * Click handler that opens My Page through its controller.
 */
using UnityEngine;

public class MyPage_OpenButton : MonoBehaviour {

    void OnClick(){
        MyPageController.instance.Open();
    }
}
