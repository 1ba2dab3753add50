/*
 * Opens the character customize page, which builds its icons, when clicked.
 */
using UnityEngine;
using TALDAREN;

public class Develop_CharacterCustomize_OpenButton : MonoBehaviour {
	void OnClick() {
		SingletonMonoBehaviour<Develop_CharacterCustomizeController>.instance.Open();
	}
}
