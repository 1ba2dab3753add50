/*
 * Registers its own GameObject on Awake as the character customize controller's page container.
 */
using UnityEngine;
using TALDAREN;

public class Develop_CharacterCustomize_Container : MonoBehaviour {
	void Awake() {
		SingletonMonoBehaviour<Develop_CharacterCustomizeController>.instance.pageContainer = this.gameObject;
	}
	void Start () {
	}
	void Update () {
	}
}
