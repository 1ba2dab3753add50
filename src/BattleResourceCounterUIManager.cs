/*
 * Holds the single manager that exposes the gold, mana and dark mana counters, taken from array
 * slots 0, 1 and 2 in Awake, so the array needs at least three entries.
 */
using UnityEngine;

public class BattleResourceCounterUIManager : MonoBehaviour {

	[SerializeField]
	private BattleResourceCounter[] battleCounterUI;

	public static BattleResourceCounterUIManager instance;

	void Awake () {
		if (instance == null) {
			instance = this;
			goldCounter = battleCounterUI [0];
			manaCounter = battleCounterUI [1];
			darkManaCounter = battleCounterUI [2];
		} else {
			// Removes only this component, not its GameObject.
			Destroy (this); // 別のインスタンスなので、Destroy
		}
	}

	public BattleResourceCounter goldCounter { get; protected set; }
	public BattleResourceCounter manaCounter { get; protected set; }
	public BattleResourceCounter darkManaCounter { get; protected set; }

	// Use this for initialization
	void Start () {
		
	}	
	// Update is called once per frame
	void Update () {
		
	}
}
