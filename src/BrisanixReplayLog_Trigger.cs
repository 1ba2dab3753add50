/*
 * Forwards button events to the shared replay log manager's Show and Hide.
 */
using UnityEngine;

public class BrisanixReplayLog_Trigger : MonoBehaviour {

	public void Show(){
		BrisanixReplayLog_Manager.instance.Show ();
	}

	public void Close(){
		BrisanixReplayLog_Manager.instance.Hide ();
	}

}
