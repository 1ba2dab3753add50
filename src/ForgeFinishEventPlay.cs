/*
 * Plays the forge-completion sequence on one unit type. The camera moves to the unit, then
 * tier-specific effects and sounds play, and a white fade hides the handoff to the forge manager.
 * Input, GUI interaction and the Android back button stay blocked for the whole sequence. They are
 * released at its end using the handles taken at its start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ForgeFinishEventPlay : MonoBehaviour
{
	public GameObject[] effectPrefabs;
	BrisanixUnit unit;
	public Vector3 offset = Vector3.up;
	// Use this for initialization
	void Start () {
		unit = GetComponent<BrisanixUnit>();
		// For any other unit type this component removes itself at once, so Play only runs on the
		// matching type.
		if(unit.unitType != 104001)
		{//エイジドでなければ終了
			Destroy(this);
		}
	}

	public void Play(int tier)
	{
		// tier is 1-based and indexes the prefabs as tier-1. Values above the prefab count are
		// clamped to the last prefab.
		if(tier > effectPrefabs.Length)
			tier = effectPrefabs.Length;
		
		StartCoroutine(Exec(tier));
	}

	IEnumerator Exec(int tier)
	{
		TALDAREN.AndroidBackButtonController.isAvailable = false;
		int inputHandle = BrisanixGameSystemManager.instance.DisableInput(-1);
		int uiBlockHanlde = BrisanixGameSystemManager.instance.DisableGUIInteraction(-1);
		BrisanixCameraCtrl cameraCtrl = FindObjectOfType<BrisanixCameraCtrl>();
		cameraCtrl.LookAtInterporate(transform.position + offset,6);
		yield return new WaitForSeconds(0.5f);
		BrisanixSoundManager.se.Play(Brisanix.SE.ID_243);
		Instantiate(effectPrefabs[tier-1],transform.position,Quaternion.identity);
		
		yield return new WaitForSeconds(0.5f);
		//SE
		//エネルギー爆発
		BrisanixSoundManager.se.Play(Brisanix.SE.ID_254);
		yield return new WaitForSeconds(1.0f);
		
		if(tier >= 5)
		{
			BrisanixSoundManager.se.Play(Brisanix.SE.ID_246);
		}
		else if(tier == 4 )
		{
			BrisanixSoundManager.se.Play(Brisanix.SE.ID_245);
		}
		else 
		{
			BrisanixSoundManager.se.Play(Brisanix.SE.ID_244);
		}
		
		WipeCtrl.instance.SetColor(Color.white);
		int fadeHandle = WipeCtrl.instance.FadeOut(1.0f, -1);
		// Waiting 1.2 s outlasts the 1 s fade, so the forge manager is notified while the screen
		// is fully white.
		yield return new WaitForSeconds(1.2f);
		BrisanixForgeManager.instance.OnForgingAnimationFinished(unit);
		WipeCtrl.instance.FadeIn(2.0f,fadeHandle);
		yield return new WaitForSeconds(1.0f);
		WipeCtrl.instance.SetColor(Color.black);
		// The semaphore and the input handles are released last, which keeps the unit and the UI
		// untouchable until the fade-in is under way.
		unit.isSelectActionSemaphore = false;
		BrisanixGameSystemManager.instance.EnableInput(inputHandle);
		BrisanixGameSystemManager.instance.EnableGUIInteraction(uiBlockHanlde);
		TALDAREN.AndroidBackButtonController.isAvailable = true;
	}
}
