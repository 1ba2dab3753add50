using UnityEngine;

using TALDAREN;

public class Develop_SkillChanger_Container : MonoBehaviour {

    void Awake()
    {
        // This runs in Awake, so the controller has its container before any Start.
        Develop_SkillChangerController.instance.pageContainer = gameObject;
    }

    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

}
