/*
 * Moves the main camera over the map. In free mode it pans so a grabbed world point stays under
 * the cursor, keeps drifting after release and zooms by changing the field of view on pinch. In
 * look-at mode it glides a chosen world point to screen center while easing the field of view to a
 * target. Drag supplies the grabbed point, LookAt and LookAtInterporate enter look-at mode, and
 * Update applies one step per frame.
 */
using UnityEngine;

namespace TALDAREN
{
    /// <summary>
    /// カメラコントロール
    /// </summary>
    public class CameraCtrl : SingletonMonoBehaviour<CameraCtrl>
	{
        //-----------------------------------
        // プロパティ   
        //-----------------------------------
        // ズーム可能な最大角度
        public float maxAngle = 60f;
        // ズーム可能な最小角度
		public float minAngle = 30f;
        // ズーム操作をする際のカメラの移動速度
		public float dollySpeed = 1.0f;

        // カメラ移動時の始点
		private Vector3 initialPos;
		// カメラの目標地点
		private Vector3 targetPoint;
        // 注視モードかどうか
        private bool lookAtMode;
        // 注視対象の画面上の座標
        private Vector2 lookAtTargetScreenPosition;
        // 現在の画面上の座標
        private Vector2 currentScreenPosition;
        // 注視シーク時のカメラの角度
        private float lookAtCameraAngle;
        // 移動速度
        private Vector3 velocity = Vector3.zero;
        // ドラッグ中のスクリーン座標
        private Vector3 dragPos = Vector2.zero;
        // ドラッグ中かどうか
		private bool isDragging = false;

        /// <summary>
        /// カメラのモードが注視モードかどうか
        /// </summary>
		public bool isLookAtMode
		{
            get { return this.lookAtMode ; }
		}

        //-----------------------------------
        // Start
        //-----------------------------------
		protected void Start()
		{
			// Records the starting height; MoveCamera pins the camera's y to it, so panning never
			// changes height.
			initialPos = transform.position;
		}

        //-----------------------------------
        // Update
        //-----------------------------------
		public virtual void Update()
		{
			if (!this.lookAtMode)
			{
				this.MoveCamera(dragPos, (Vector2)InputManager.instance.position, isDragging);

				// The pinch is applied twice per frame, each time clamped. With dollySpeed 1 and
				// pinchValue 0.1, the field of view first drops by 5, then grows by 0.1.
				float zoom = InputManager.instance.pinch ? InputManager.instance.pinchValue : 0f; 
				this.DollyCamera(zoom * -50f);

				if(InputManager.instance.pinch)
					this.DollyCamera(InputManager.instance.pinchValue);
			}
			else
			{
				Vector2 screenCenter = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
				// Eases the target's screen position toward center each frame instead of jumping.
				this.lookAtTargetScreenPosition = Vector2.Lerp(this.lookAtTargetScreenPosition, screenCenter, CommonMath.instance.slowInterpolationRatio);

				float angle = Mathf.Lerp(this.GetCameraAngle(), lookAtCameraAngle, CommonMath.instance.slowInterpolationRatio);

				// Reuses the drag math with the target as the grabbed point, placing the camera so
				// targetPoint appears under the eased screen position.
				this.MoveCamera(targetPoint, lookAtTargetScreenPosition, true);
				this.SetCameraAngle(angle);
				velocity = Vector3.zero;

                // ターゲットが画面中央に来て角度も揃ったらLookAtモードを解除
                if (Vector2.Distance(this.lookAtTargetScreenPosition, screenCenter) < 0.1f && Mathf.Abs(this.GetCameraAngle() - lookAtCameraAngle) < 0.1f)
				{
					lookAtMode = false;
				}
			}
		}

		/// <summary>
		/// 注視する
		/// </summary>
		/// <param name="point">あるべきワールドの座標</param>
		public void LookAt(Vector3 point)
        {
			this.lookAtMode = true;
            this.targetPoint = point;
            this.lookAtCameraAngle = this.GetCameraAngle();
			// Starting at center makes the camera jump to the point on the next frame, while
			// LookAtInterporate starts from the point's current screen position and glides.
			this.lookAtTargetScreenPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		}

        /// <summary>
        /// 注視する
        /// </summary>
        /// <param name="point">あるべきワールドの座標</param>
        /// <param name="angle">カメラの角度</param>
        public void LookAt(Vector3 point, float angle)
		{
			this.lookAtMode = true;
            this.targetPoint = point;
            this.lookAtCameraAngle = angle;
			this.lookAtTargetScreenPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
		}

        /// <summary>
        /// 注視する
        /// </summary>
        /// <param name="point">ワールドの座標</param>
        /// <param name="angle">カメラの角度</param>
        public void LookAtInterporate(Vector3 point, float angle)
        {
			lookAtMode = true;
			lookAtTargetScreenPosition = (Vector2)Camera.main.WorldToScreenPoint(point);
			lookAtCameraAngle = angle;
            targetPoint = point;
		}

        /// <summary>
        /// 注視する
        /// </summary>
        /// <param name="point">ワールドの座標</param>
        public void LookAtInterporate(Vector3 point)
        {
			this.LookAtInterporate(point, this.GetCameraAngle());
		}

        /// <summary>
        /// ドラッグ入力
        /// </summary>
        /// <param name="enable">ドラッグが有効かどうか</param>
        /// <param name="pos">ゲームワールド座標</param>
        public virtual void Drag(bool enable, Vector3 pos)
		{
			this.isDragging = enable;
			// Only stored here; Update reads both values every frame in free mode.
			this.dragPos = pos;
		}

        /// <summary>
        /// カメラ移動処理
        /// </summary>
        /// <param name="dragPoint">ドラッグしたワールド座標</param>
        /// <param name="cursourPos">画面座標</param>
		private void MoveCamera(Vector3 dragPoint, Vector2 cursourPos, bool dragging)
		{
			Vector3 mouseScreenPos = Camera.main.ScreenToViewportPoint(cursourPos);
			// Outside the viewport, or when not dragging, the camera coasts on velocity. Velocity
			// decays by 0.75 per 1/30 s, so after 1/15 s it keeps about 0.56 of its value.
			if (mouseScreenPos.x < 0f || mouseScreenPos.x > 1f || mouseScreenPos.y < 0f || mouseScreenPos.y > 1 || !dragging)
			{
				Camera.main.transform.position += velocity * Time.deltaTime;
				velocity *= Mathf.Pow(0.75f, Time.deltaTime * 30f);
			}
			else
			{
				// カーソル位置とカメラ位置とチャンクの接点位置のずれ
				var mousepos = Camera.main.ScreenPointToRay(cursourPos);
				// Intersects the cursor ray with the horizontal plane at the grabbed point's
				// height; t is the distance along the ray.
				float t = (dragPoint.y - mousepos.origin.y) / mousepos.direction.y;
				Vector3 mouseWorldPos = mousepos.origin + mousepos.direction * t;

				Vector3 DiffWorldPos = mouseWorldPos - dragPoint;
				// Shifting the camera by the opposite of the offset brings the grabbed point back
				// under the cursor.
				Vector3 cameraPosition = Camera.main.transform.position - DiffWorldPos;
				cameraPosition.y = this.initialPos.y;

				Vector3 targetVelocity = (cameraPosition - Camera.main.transform.position) / Time.deltaTime;
				// Velocity is smoothed toward this frame's rate of movement, closing a quarter of
				// the gap at 60 frames per second, so a release leaves a steady drift.
				velocity = Vector3.Lerp(velocity, targetVelocity, 1f - Mathf.Pow(0.75f, Time.deltaTime * 60f));
				Camera.main.transform.position = cameraPosition;
			}
		}

        /// <summary>
        /// カメラズーム処理
        /// </summary>
        /// <param name="delta">ズーム幅</param>
        protected virtual void DollyCamera(float delta)
		{
			delta *= dollySpeed;
			// The field of view is held between minAngle and maxAngle, 30 to 60 by default.
			Camera.main.fieldOfView = Mathf.Clamp(Camera.main.fieldOfView + delta, minAngle, maxAngle);
		}

        /// <summary>
        /// カメラの角度を取得する
        /// </summary>
        /// <returns>カメラの角度</returns>
        public virtual float GetCameraAngle()
		{
            return Camera.main.fieldOfView;
		}

        /// <summary>
        /// カメラの角度を設定する
        /// </summary>
        /// <param name="angle">角度</param>
        public virtual void SetCameraAngle(float angle)
		{
            // Unlike DollyCamera, the value is set without clamping.
            Camera.main.fieldOfView = angle;
		}
	}
}
