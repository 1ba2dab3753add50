/*
 * Builds every child cloud once at start. It then switches all of them off when the main camera's
 * orthographic size, truncated to an int, drops to CameraCtrl's minAngle or below, and back on
 * when the size rises above it.
 */
using UnityEngine;
using TALDAREN;

public class SkyObjectCloudManager : MonoBehaviour
{
    private SkyObjectManager manager;
    private SkyObjectCloud[] childClouds;
    private bool renderFlag;
    private int oldOrthograph;

    void Start()
    {
        manager = GetComponentInParent<SkyObjectManager>();
        childClouds = GetComponentsInChildren<SkyObjectCloud>();
        foreach (var cloud in childClouds)
        {
            cloud.CreateCloud();
        }

        renderFlag = true;
    }

    void Update()
    {
        int orthograph = (int)manager.mainCamera.orthographicSize;
        // Work happens only on frames where the truncated size changes; renderFlag holds the
        // current state, so SetActive runs only on a transition.
        if (oldOrthograph != orthograph)
        {
            if (renderFlag)
            {
                if (orthograph <= (int)CameraCtrl.instance.minAngle)
                {
                    foreach (var cloud in childClouds)
                    {
                        cloud.gameObject.SetActive(false);
                    }

                    renderFlag = false;
                }
            }
            else
            {
                if(orthograph > (int)CameraCtrl.instance.minAngle)
                {
                    foreach (var cloud in childClouds)
                    {
                        cloud.gameObject.SetActive(true);
                    }

                    renderFlag = true;
                }
            }

            oldOrthograph = orthograph;
        }
    }
}
