/*
 * Click handler that closes My Page, then opens the skill edit page.
 */
using UnityEngine;

public class Develop_SkillChanger_OpenButton : MonoBehaviour {

    void OnClick(){
        MyPageController.instance.Close();

        // スキル変更ページを開く
        BrisanixEditSkill_EditSkillPageController.instance.Open();
    }
}
