/*
 * Forwards a click to the character customize controller's Back method.
 */
using UnityEngine;
using TALDAREN;

public class Develop_CharacterCustomize_BackButton : MonoBehaviour {
	void OnClick() {
		SingletonMonoBehaviour<Develop_CharacterCustomizeController>.instance.Back();
	}
}
