/*
 * Click handler that opens the option menu through its controller.
 */
using UnityEngine;

public class OptionMenu_OpenButton : MonoBehaviour {

    void OnClick(){
        OptionMenuController.instance.Open();
    }
    
}
