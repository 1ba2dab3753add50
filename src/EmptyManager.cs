/*
 * Acts as a pass-through scene: Start unloads unused assets and, if GameInfoBrisanix names a next
 * scene, clears that name and loads that scene asynchronously.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class EmptyManager : MonoBehaviour {

	// Use this for initialization
	void Start ()
    {
        // メモリの解放
        Resources.UnloadUnusedAssets();

        if (!string.IsNullOrEmpty(GameInfoBrisanix.instance.nextSceneFromEmpty))
        {
            string sceneName = GameInfoBrisanix.instance.nextSceneFromEmpty;
            // Clearing the name first keeps a later entry to this scene from loading the same
            // target again.
            GameInfoBrisanix.instance.nextSceneFromEmpty = string.Empty;
            StartCoroutine(ChangeScene(sceneName));
        }
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    IEnumerator ChangeScene(string next)
    {
        var req = SceneManager.LoadSceneAsync(next);
        yield return req;
    }
}
