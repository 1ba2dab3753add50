/*
 * Extends the base camera control so that zoom changes either the orthographic size or the field
 * of view of Camera.main, chosen by orthographic. After each base Update it also clamps the main
 * camera's x and z position to limitCameraPos. Every method acts on Camera.main, not on this
 * object's own transform.
 */
using UnityEngine;

public class BrisanixCameraCtrl : TALDAREN.CameraCtrl
{
    /// <summary>
    /// The Rect fields are used as bounds, not as origin and size: x and width are the minimum and
    /// maximum x, and y and height are the minimum and maximum z. Example: x=-10, y=-5, width=10,
    /// height=5 keeps x in [-10,10] and z in [-5,5].
    /// </summary>
    public Rect limitCameraPos;       // 回転時のカメラの位置限界

    // 正射影を使用するか
    public bool orthographic = true;

    /// <summary>
    /// カメラのズーム処理 (オーバーライド)
    /// </summary>
    protected override void DollyCamera(float delta)
    {
        if (orthographic)
        {
            // minAngle and maxAngle bound the zoom value in both modes.
            Camera.main.orthographicSize = Mathf.Clamp(Camera.main.orthographicSize + delta, minAngle, maxAngle);
        }
        else
        {
            Camera.main.fieldOfView = Mathf.Clamp(Camera.main.fieldOfView + delta, minAngle, maxAngle);
        }
    }

    public override void Update()
    {
        base.Update();

        // Clamping after the base movement means each frame ends with the camera inside the
        // bounds.
        CheckRect();
    }

    /// <summary>
    /// limitCameraPosの矩形を参照して、カメラの位置を制限する
    /// 近づいた場合、画面の端と矩形の端の位置が異なる(余白を生む)
    /// </summary>
    public void CheckRect()
    {
        Vector3 pos = Camera.main.transform.position;

        bool isChanged = false;

        if (pos.x < limitCameraPos.x)
        {
            isChanged = true;
            pos.x = limitCameraPos.x;
        }
        else if (pos.x > limitCameraPos.width)
        {
            isChanged = true;
            pos.x = limitCameraPos.width;
        }

        // カメラが矩形から上下に外れた場合
        if (pos.z < limitCameraPos.y)
        {
            isChanged = true;
            pos.z = limitCameraPos.y;
        }
        else if (pos.z > limitCameraPos.height)
        {
            isChanged = true;
            pos.z = limitCameraPos.height;
        }

        // The position is written only when an axis was clamped.
        if (isChanged)
        {
            Camera.main.transform.position = pos;
        }
    }


    /// <summary>
    /// カメラの角度(ズーム)を返す
    /// </summary>
    public override float GetCameraAngle()
    {
        if (orthographic)
        {
            return Camera.main.orthographicSize;
        }
        else
        {
            return Camera.main.fieldOfView;
        }
    }

    /// <summary>
    /// カメラの角度(ズーム)を設定する
    /// </summary>
    public override void SetCameraAngle(float angle)
    {
        if (orthographic)
        {
            Camera.main.orthographicSize = angle;
        }
        else
        {
            Camera.main.fieldOfView = angle;
        }
    }

    /// <summary>
    /// カメラの位置を返す
    /// </summary>
    public Vector2 GetCameraPositionXZ()
    {
        return new Vector2(Camera.main.transform.position.x, Camera.main.transform.position.z);
    }

    /// <summary>
    /// カメラの位置を設定する
    /// </summary>
    public void SetCameraPositionXZ(Vector2 pos_xz)
    {
        // Height (y) is kept; only x and z are replaced.
        Camera.main.transform.position = new Vector3(pos_xz.x, Camera.main.transform.position.y ,pos_xz.y);
    }
}
