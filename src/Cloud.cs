/*
 * Scrolls a material's main texture so a cloud layer drifts at a set speed and also shifts with
 * the camera's position on the ground plane. Start caches the material, takes the camera from
 * CameraCtrl unless the custom setting is on, and records the starting scale. LateUpdate runs
 * after the Update calls, so it sees where the camera ended up this frame. The orthographic path
 * also rescales the object by zoom, and the perspective path does not.
 */
using UnityEngine;
using TALDAREN;

// ワールドの明示は比率合わせ
public class Cloud: MonoBehaviour {
	private Material mat;
	private Vector2 offset;
	public Vector2 speed;

	Quaternion camForwardRotInv;
	Vector3 defaultScale;

	public bool useCustumSetting;
	public float pseudoPerspectiveRatio = 100f;
	public bool orthographic = true;
	public float maxAngle;
	public Camera cam;

	public static Cloud instance;

	private void Awake()
	{
		instance = this;
	}

	void Start() {
		mat = GetComponent<Renderer>().material;

		if (!useCustumSetting)
		{
			cam = CameraCtrl.instance.GetComponent<Camera>();
		}

		// カメラのY軸の回転を取り除いて既定の向きにするための回転Quaternion
		Vector3 camForwardXZ = cam.transform.forward;
		// Zeroing Y leaves only the heading, so camera pitch does not change the rotation.
		camForwardXZ.y = 0.0f;
		camForwardXZ.Normalize();
		camForwardRotInv = Quaternion.Inverse(Quaternion.LookRotation(camForwardXZ));

		defaultScale = transform.localScale;
	}

	void Update()
	{
		
	}

	// Updateの処理が終わった後はtransformの変更
	void LateUpdate()
	{
		if (orthographic)
		{
			OrthographicMode();
		}
		else
		{
			PerspectiveMode();
		}
	}

	// 정사투영
	void OrthographicMode()
	{
		// カメラのY軸の回転を取り除いて既定の向きにするための回転Quaternion
		Vector3 camForwardXZ = cam.transform.forward;
		camForwardXZ.y = 0.0f;
		camForwardXZ.Normalize();
		camForwardRotInv = Quaternion.Inverse(Quaternion.LookRotation(camForwardXZ));

		// XZ方向の擬似Perspectiveの計算（明示）
		Vector3 camPos2D = cam.transform.position;	// カメラの位置
		camPos2D.y = 0.0f;	// Y方向の位置は情報を使わない
		Vector3 camPosRotated = camForwardRotInv * camPos2D;
		Vector2 viewOffset;
		// The ratio sets how far the camera moves per texture repeat. With 100, a move of 250
		// units along the camera's right axis gives 2.5, which wraps to 0.5.
		viewOffset.x = Mathf.Repeat(camPosRotated.x / pseudoPerspectiveRatio, 1.0f);
		viewOffset.y = Mathf.Repeat(camPosRotated.z / pseudoPerspectiveRatio, 1.0f);

		if (useCustumSetting)
		{
			// With orthographicSize 10 and maxAngle 20, the layer is half its starting scale, so
			// zooming in shrinks it along with the view.
			transform.localScale = defaultScale * (cam.orthographicSize / maxAngle);
		}
		else
		{
            transform.localScale = defaultScale * (cam.orthographicSize / CameraCtrl.instance.maxAngle);
		}

		// マテリアルのシェーダーにテクスチャのオフセットを設定する
		mat.SetTextureOffset("_MainTex", offset + viewOffset);

		// オフセットプロパティを更新
		offset += speed * Time.deltaTime;
		// Wrapping to [0,1) keeps the stored offset small however long the scene runs.
		offset.x = Mathf.Repeat(offset.x, 1.0f);
		offset.y = Mathf.Repeat(offset.y, 1.0f);
	}

	// 투시투영
	void PerspectiveMode()
	{
		// カメラのY軸の回転を取り除いて既定の向きにするための回転Quaternion
		Vector3 camForwardXZ = cam.transform.forward;
		camForwardXZ.y = 0.0f;
		camForwardXZ.Normalize();
		camForwardRotInv = Quaternion.Inverse(Quaternion.LookRotation(camForwardXZ));

		// XZ方向の擬似Perspectiveの計算（明示）
		Vector3 camPos2D = cam.transform.position;	// カメラの位置
		camPos2D.y = 0.0f;	// Y方向の位置は情報を使わない
		Vector3 camPosRotated = camForwardRotInv * camPos2D;
		Vector2 viewOffset;
		viewOffset.x = Mathf.Repeat(camPosRotated.x / pseudoPerspectiveRatio, 1.0f);
		viewOffset.y = Mathf.Repeat(camPosRotated.z / pseudoPerspectiveRatio, 1.0f);

		// マテリアルのシェーダーにテクスチャのオフセットを設定する
		mat.SetTextureOffset("_MainTex", offset + viewOffset);

		// オフセットプロパティを更新
		offset += speed * Time.deltaTime;
		offset.x = Mathf.Repeat(offset.x, 1.0f);
		offset.y = Mathf.Repeat(offset.y, 1.0f);
	}
}
