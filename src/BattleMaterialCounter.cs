/*
 * Material counter driven by static delegates: while enabled, invoking Counter or DirectCounter
 * updates it through ResetCounter.
 */
using System;
using UnityEngine;

public class BattleMaterialCounter : BattleResourceCounter {
	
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
		// Removing the handlers stops the static delegates from reaching a disabled or destroyed
		// counter.
		Counter -= SetCount;
		DirectCounter -= SetDirectCount;
	}

	void SetCount(int num){
		count = num;
		ResetCounter (num);
	}

	void SetDirectCount(int num){
		int appPlusNum = num;
		directCount = appPlusNum;
		ResetCounter (appPlusNum);
	}
}
