using Photon;
using UnityEngine;

/// <summary>
/// Smooth synchronization for movement.
/// </summary>
/// <remarks>
/// Simplifies work of synchronizing Player movements.
/// If "owned" by this client. this is written to PUN's photonstream.
/// If not, values from PUN are used to smooth out movement for networked updates
/// and inbetween times (when data is unavailable/late).
/// </remarks>
public class SmoothSyncMovement : Photon.MonoBehaviour
{
    /// <summary>
    /// The lerp factor is deltaTime times this, clamped to 1. At 60 fps and 5, each frame closes
    /// about 8% of the remaining gap.
    /// </summary>
    public float SmoothingDelay = 5;

    /// <summary>
    /// Until the first update arrives, a remote copy drifts toward the origin.
    /// </summary>
    private Vector3 correctPlayerPos = Vector3.zero; //We lerp towards this
    private Quaternion correctPlayerRot = Quaternion.identity; //We lerp towards this

    #region UNITY

    public void Awake()
    {
        if (photonView == null || photonView.observed != this)
        {
            return;
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            // The reader takes values in the order they are written: position, then rotation.
            stream.SendNext(transform.position);
            stream.SendNext(transform.rotation);
        }
        else
        {
            this.correctPlayerPos = (Vector3)stream.ReceiveNext();
            this.correctPlayerRot = (Quaternion)stream.ReceiveNext();
        }

    }

    public void Update()
    {
        if (!photonView.isMine)
        {
            transform.position = Vector3.Lerp(transform.position, this.correctPlayerPos, Time.deltaTime * this.SmoothingDelay);
            transform.rotation = Quaternion.Lerp(transform.rotation, this.correctPlayerRot, Time.deltaTime * this.SmoothingDelay);
        }
    }
    #endregion
}
