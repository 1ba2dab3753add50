/*
 * Click handler that calls Open on the replay controller singleton.
 */
using UnityEngine;

public class Replay_OpenButton : MonoBehaviour {

    void OnClick(){
        ReplayController.instance.Open();
    }
    
}
