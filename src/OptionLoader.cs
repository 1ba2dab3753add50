/*
 * Calls OptionMenuController.Load once when this component starts.
 */
using UnityEngine;

public class OptionLoader : MonoBehaviour {

	void Start() {
		OptionMenuController.Load();
	}
}
