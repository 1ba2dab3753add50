/*
 * On wake, registers this object as the edit-floor controller's page container, except in scenes
 * the scene change manager reports as tutorial scenes.
 */
using TALDAREN;
using UnityEngine;
using UnityEngine.SceneManagement;

public class EditFloorScene_Container : PageContainerBehaviour
{

    void Awake()
    {
        if (SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance.IsTutorialScene(SceneManager.GetActiveScene().name))
        {
            return;
        }
        SingletonMonoBehaviour<EditFloorSceneController>.instance.pageContainer = this.gameObject;
    }
}
