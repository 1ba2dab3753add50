/*
 * Moves one camera between two stored poses by blending its position and rotation with a single
 * value kept between 0 and 1. SetUp must run first: it records the pose of both given cameras,
 * keeps the first active and hides the second, which only supplies the zoomed-in target pose.
 * Update turns a two-finger pinch into small changes of that value through LerpCamera.
 * SetLerpCamera sets the value directly, and GetLerpCamera reads it back.
 */
using UnityEngine;

public class CharacterEditCameraCtrl : MonoBehaviour {

    Camera defaultCamera;

    Vector3 defaultCameraPos;
    Quaternion defaultCameraRot;

    Vector3 scaleUPCameraPos;
    Quaternion scaleUPCameraRot;

    Vector3 workPos;
    Quaternion workRot;

    float beforePinchDistance;
    float lerpDelta;

    public float pinchSpeedMouse = 1f;
    public float touchDevicePinchRate = 0.001f;

    float defaultPinchLength;

    void Start () {
        workPos = Vector3.zero;
        workRot = Quaternion.identity;
    }

    void Update () {
        // Pinch input is ignored until SetUp has stored a camera.
        if ( defaultCamera != null && Input.touchCount > 1 ) {
            Touch t0 = Input.GetTouch( 0 );
            Touch t = Input.GetTouch( 1 );

            // When the second finger lands, the current finger spacing becomes the zero point for
            // this pinch, and the applied amount is reset.
            if ( t.phase == TouchPhase.Began ) {
                defaultPinchLength = Vector2.Distance( t0.position, t.position );
                beforePinchDistance = 0f;
            }
            else if ( t0.phase == TouchPhase.Moved && t.phase == TouchPhase.Moved ) {
                float touchLength = Vector2.Distance( t0.position, t.position );
                // Example: fingers spread 200 pixels beyond the starting spacing give (200 / 2) *
                // 0.001 = 0.1, which is then clamped to the -1 to 1 range.
                touchLength = (touchLength - defaultPinchLength) / 2 * touchDevicePinchRate;
                touchLength = Mathf.Clamp( touchLength, -1f, 1f );
                // LerpCamera adds to its running value, so only the change since the previous
                // frame is passed in; beforePinchDistance keeps the amount already applied.
                this.LerpCamera( touchLength - beforePinchDistance );
                beforePinchDistance = touchLength;
            }
        }
    }

    public void SetUp(Camera defaultcamera, Camera scaleUPCamera) {
        defaultCamera = defaultcamera; 

        defaultCameraPos = defaultCamera.transform.position;
        defaultCameraRot = defaultCamera.transform.rotation;

        scaleUPCameraPos = scaleUPCamera.transform.position;
        scaleUPCameraRot = scaleUPCamera.transform.rotation;

        defaultcamera.gameObject.SetActive(true);
        scaleUPCamera.gameObject.SetActive(false);
    }

    /// <summary>
    /// カメラの座標とカメラの回転を線形補完する
    /// </summary>
    public void LerpCamera( float delta ) {
        lerpDelta += delta;
        // The value is clamped so that repeated pinches cannot move the camera past either stored
        // pose.
        lerpDelta = Mathf.Max( lerpDelta, 0f );
        lerpDelta = Mathf.Min( lerpDelta, 1f );

        workPos = Vector3.Lerp( defaultCameraPos, scaleUPCameraPos, lerpDelta );
        workRot = Quaternion.Lerp( defaultCameraRot, scaleUPCameraRot, lerpDelta );

        defaultCamera.transform.position = workPos;
        defaultCamera.transform.rotation = workRot;
    }

    public void SetLerpCamera( float delta ) {
        lerpDelta = delta;
        lerpDelta = Mathf.Max( lerpDelta, 0f );
        lerpDelta = Mathf.Min( lerpDelta, 1f );

        workPos = Vector3.Lerp( defaultCameraPos, scaleUPCameraPos, lerpDelta );
        workRot = Quaternion.Lerp( defaultCameraRot, scaleUPCameraRot, lerpDelta );

        defaultCamera.transform.position = workPos;
        defaultCamera.transform.rotation = workRot;
    }

    public float GetLerpCamera() {
        return lerpDelta;
    }

    public void Finalized() {
        defaultCamera.gameObject.SetActive( false );
    }
}
