/*
 * Runs device registration through an Android Java helper and reports the outcome to Unity code.
 * Both public register methods reset the status properties, then start a coroutine that polls the
 * helper, stores its error or registration ID, and raises the matching event.
 */
using UnityEngine;
using System.Collections;

public class GcmRegister:MonoBehaviour
{
	public delegate void GcmRegisrationEventHandler(string s);
	
	public event GcmRegisrationEventHandler OnRegistrationSucceeded;
	public event GcmRegisrationEventHandler OnRegistrationFailed;
	
	public string regID{ get; private set; }
	public bool isFinished { get; private set; }
	public string errorMessage { get; private set; }
	
	public void Register (string senderID) {
		isFinished = false;
		errorMessage = string.Empty;
		StartCoroutine(RegisterCoroutine(senderID, false));
	}
	public void RegisterFirst (string senderID) {
		isFinished = false;
		errorMessage = string.Empty;
		StartCoroutine(RegisterCoroutine(senderID, true));
	}
	/// <summary>
	/// The unregister flag goes straight to the helper's Register call; only RegisterFirst sets it
	/// true.
	/// </summary>
	IEnumerator RegisterCoroutine (string senderID, bool unregister) {
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaObject obj = new AndroidJavaObject("jp.elvimex.gcm.GcmRegisterUtil");
			obj.Call("Register", senderID, unregister);
			
			// Yielding null waits one frame between polls instead of blocking the main thread.
			while (!obj.Call<bool>("IsFinished")) {
				yield return null;}
			
			string error = obj.Call<string>("GetError");
			if (error != string.Empty) {
				errorMessage = error;
				isFinished = true;
				if (OnRegistrationFailed != null) OnRegistrationFailed(errorMessage);
				yield break;}
			
			regID = obj.Call<string>("GetRegisterID");
		}
		// On other platforms the Java calls are skipped, and success is reported with regID
		// unchanged.
		isFinished = true;
		if (OnRegistrationSucceeded != null) OnRegistrationSucceeded(regID);
		yield return null;
	}
	public static void CancelNotification() {
		if (Application.platform == RuntimePlatform.Android) {
			AndroidJavaClass obj = new AndroidJavaClass("jp.elvimex.gcm.GcmRegisterUtil");
			obj.CallStatic("CancelNotification");
		}
	}
}
