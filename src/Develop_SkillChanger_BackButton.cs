/*
 * Click handler that calls Back on the skill changer controller.
 */
using UnityEngine;

using TALDAREN;
using TALDAREN.Logic;


using GameServer.Protocol;

public class Develop_SkillChanger_BackButton : MonoBehaviour {

    void OnClick(){
        Develop_SkillChangerController.instance.Back();
    }
}
