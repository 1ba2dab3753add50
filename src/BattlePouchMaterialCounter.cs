/*
 * Pouch material counter updated through static delegates while enabled: Counter sets count,
 * DirectCounter sets directCount, and each passes the value on to ResetCounter.
 */
using System;
using UnityEngine;

public class BattlePouchMaterialCounter : BattleResourceCounter {
	
	public static Action<int> Counter;
	public static Action<int> DirectCounter;
	// Use this for initialization
	void Awake () {
		
	}

	void OnEnable()
	{
		Counter += SetCount;
		DirectCounter += SetDirectCount;
	}

	void OnDisable()
	{
		Counter -= SetCount;
		DirectCounter -= SetDirectCount;
	}

	void SetCount(int num){
		count = num;
		ResetCounter (num);
	}

	void SetDirectCount(int num){
		directCount = num;
		ResetCounter (num);
	}
}
