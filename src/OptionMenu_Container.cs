/*
 * On Awake, gives this GameObject to the option menu controller as its page container and sets
 * that controller as the FAQ controller's beforePageController.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionMenu_Container : PageContainerBehaviour {

private void Awake() {
TALDAREN.SingletonMonoBehaviour<OptionMenuController	>.instance.pageContainer = base.gameObject;
TALDAREN.SingletonMonoBehaviour<OptionInformationFAQController>.instance.beforePageController = TALDAREN.SingletonMonoBehaviour<OptionMenuController>.instance;
}

}
