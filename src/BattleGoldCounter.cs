/*
 * Keeps the first gold counter as instance; later copies destroy their GameObject.
 */
using UnityEngine;

public class BattleGoldCounter : BattleResourceCounter {

	public static BattleGoldCounter instance { get; private set; }

	void Awake () {
		if (instance == null) {
			instance = this;
		} else {
			Destroy (gameObject);
		}
	}
}
