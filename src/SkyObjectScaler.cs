/*
 * Defers setup until SkyObjectManager.InitStart sets isStart, then waits one more frame. It caches
 * the camera, defaults and child SkyObjectMoves, places itself cameralength units ahead of the
 * camera and builds their castles. It deactivates itself if the manager's visibility flag is off.
 * After setup, LateUpdate keeps it ahead of the camera, feeds the camera's movement to each
 * SkyObjectMove and scales it by zoom.
 */
using UnityEngine;
using System.Collections;

public class SkyObjectScaler : MonoBehaviour
{
    Vector3 defaultScale;
    Transform myTransfrom;
    Transform cameraTransform;
    Vector3 defaultCameraPosition;
    bool isInitComplate = false;
    public float cameralength = 200;
    SkyObjectManager skyObjectManager;
    SkyObjectMove[] skyObjectMoves;
    Camera mainCamCache;

    private bool isStart = false;
	// Use this for initialization
	IEnumerator Start ()
	{
        // Yields one frame at a time until InitStart is called.
        while (false == isStart)
        {
            yield return null;
        }

        yield return null;

        skyObjectManager = GetComponentInParent<SkyObjectManager>();
        mainCamCache = skyObjectManager.mainCamera;
	    cameraTransform = mainCamCache.transform;
        defaultCameraPosition = cameraTransform.localPosition;
        defaultScale     = transform.localScale;
        myTransfrom = transform;
        
        var camForward = cameraTransform.forward;
        // Flattening the forward vector levels the first placement: a forward of (0, -0.6, 0.8)
        // becomes (0, 0, 1), so the object sits 200 units straight ahead at its own height.
        camForward.y = 0;
        camForward.Normalize();
        var length = camForward * cameralength;
        var camXZ = cameraTransform.position;

        camXZ.y = myTransfrom.localPosition.y;
        var pos = camXZ + length;
        myTransfrom.localPosition = pos;
        isInitComplate = true;

        skyObjectMoves = GetComponentsInChildren<SkyObjectMove>();
        foreach (var move in skyObjectMoves)
        {
            move.SetUpDefaultPosition();
            move.CreateCastles();
        }

        if (skyObjectManager != null && false == skyObjectManager.isVisibleSkyObject)
        {
            this.gameObject.SetActive(false);
        }
	}
	
	// Update is called once per frame
	void LateUpdate ()
	{
        if (isInitComplate)
        {
            var forward = cameraTransform.forward;
            forward.Normalize();
            var length = forward * cameralength;
            var camXZ = cameraTransform.position;
            var pos = camXZ + length;
            // 城オブジェクトの座標を更新
            myTransfrom.localPosition = pos;
            // Default minus current, so a camera that moved +10 in x gives -10 here, which a
            // SkyObjectMove with ratio 10 turns into a -1 shift.
            var moveLength = defaultCameraPosition - cameraTransform.localPosition;
            moveLength.y = 0;

            // イベント更新
            foreach (var move in skyObjectMoves)
            {
                move.UpdatePos(moveLength);
            }

            UpdateScale( mainCamCache.orthographicSize, TALDAREN.CameraCtrl.instance.maxAngle );
        }
	}

    /// <summary>
    /// カメラ度はのmaxAngle値によって。オブジェクトのサイズを変更する
    /// </summary>
    /// <param name="orthoSize">カメラのorthoSize</param>
    /// <param name="maxAngle">城マネージャからmaxAngle</param>
    public void UpdateScale(float orthoSize, float maxAngle)
    {
        // Example: an orthographic size of 30 with maxAngle 60 scales the object to half its
        // starting scale.
        myTransfrom.localScale = defaultScale * (orthoSize / maxAngle);
    }

    public void InitStart()
    {
        isStart = true;
    }
}
