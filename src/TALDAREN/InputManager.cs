/*
 * Turns Unity touch input into per-frame gesture flags (touch, tap, long touch, drag, pinch) that
 * other code reads from the singleton. Each Update clears the flags and runs TouchMode, which
 * reads finger 0 and advances a SimpleFsm through Entry, Execute, Touch, Drag and MultiTouch.
 * Update then copies screenTouchUp into nativeInput, and wipes the flags again and sends the
 * machine back to Execute whenever input is disabled, a dialog is active or the charm is open.
 * Positions, touchTime and pinchValue persist across frames, while the bool flags last one frame.
 * MouseMode drives the same machine from the mouse and scroll wheel.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace TALDAREN
{
	// インプットは TouchMode の Update() に書いてある
	public class InputManager : SingletonMonoBehaviour<InputManager>
	{
		/// <summary>
		/// Entry passes straight to Execute, Execute waits for a press on the UIRoot-tagged object,
		/// Touch follows a press that may become a tap, long touch or drag, Drag reports movement
		/// until release, and MultiTouch measures two-finger pinches.
		/// </summary>
		public enum StateInput
		{
			Entry,
			Execute,
			Touch,
			Drag,
			MultiTouch
		}

		// タップ状態でなくてもタップしてるとみなす領域半径
		[SerializeField]
		float tapAreaSize = 8f;

		// 長押し判定のしきい値秒数
		[SerializeField]
		float longTouchThresholdTime = 1f;

		// マウスでピンチ（ズームイン/アウト）する時の感度
		[SerializeField]
		float pinchSpeedMouse = 0.5f;

		// タッチでピンチ（ズームイン/アウト）する時の感度
		[SerializeField]
		float pinchSpeedTouch = 1f;

		// タッチでピンチ（ズームイン/アウト）するときの密度による影響率。DPIが高いほど影響が高くなる。
		[SerializeField]
		float pinchProgressiveRate = 1.1f;

		public bool touch { get; private set; }
		public bool touchDown { get; private set; }
		public bool screenTouchDown { get; private set; }
		public bool touchUp { get; private set; }
		public bool screenTouchUp { get; private set; }
		public bool tap { get; private set; }
		public bool pinch { get; private set; }
		/// <summary>
		/// ResetFlags does not clear this or centerPosition, so they keep the last pinch values;
		/// read them only in frames where pinch is true.
		/// </summary>
		public float pinchValue { get; private set; }
		public Vector3 centerPosition { get; private set; }
		public bool longTouch { get; private set; }
		/// <summary>
		/// Seconds the current press has lasted, reset to zero on entering Touch and accumulated
		/// with Time.deltaTime while held in Touch and Drag.
		/// </summary>
		public float touchTime { get; private set; }
		public bool drag{ get; private set; }
		/// <summary>
		/// Screen position of finger 0 (or the mouse), left unchanged in frames without that
		/// finger.
		/// </summary>
		public Vector3 position { get; private set; }
		/// <summary>
		/// Where the current drag began: the press point recorded on entering Touch, or the current
		/// position when ChangeDragMode forces a drag.
		/// </summary>
		public Vector3 startPosition { get; private set; }

		/// <summary>
		/// Receives screenTouchUp every frame before the input gate in Update, so it still reports
		/// a release while the gesture flags are suppressed.
		/// </summary>
		[HideInInspector]
		public NativeInput nativeInput;

		private bool inputEnabled = true;
		private bool isCharmOpen;

		SimpleFsm<StateInput> fsm = new SimpleFsm<StateInput>(StateInput.Entry);
		Vector2 touchDownPosition;
		/// <summary>
		/// Square around the press point; leaving it sets isOutOfArea, which stays set until the
		/// next press.
		/// </summary>
		Rect tapArea;
		bool isOutOfArea;
		/// <summary>
		/// GUI-enabled state recorded when finger 0 or the mouse button went down; flags are taken
		/// from input only while the current state still matches it, so a press begun under one GUI
		/// state is ignored after that state flips.
		/// </summary>
		bool isGUIInputEnabledWhenLastTouched;
		int fingerNum;
		/// <summary>
		/// Set in MultiTouch once the finger count drops or the second touch changes identity,
		/// which stops pinch measurement until the machine leaves MultiTouch.
		/// </summary>
		bool isFingerDecreased;
		/// <summary>
		/// Finger distance from the previous frame; zero means there is no baseline yet, so the
		/// first MultiTouch frame measures but reports no pinch.
		/// </summary>
		float beforePinchDistance;
		float touchDevicePinchRate;

		/// <summary>
		/// One-byte sequential layout holding only the release flag mirrored from screenTouchUp.
		/// </summary>
		[StructLayoutAttribute(LayoutKind.Sequential, Size = 1)]
		public struct NativeInput
		{
			public bool touchUp { set; get; }
		}

		/// <summary>
		/// While the charm is open, Update suppresses all gesture flags and holds the machine in
		/// Execute.
		/// </summary>
		public void Develop_OnOpenCharm()
		{
			isCharmOpen = true;
		}

		public void Develop_OnCloseCharm()
		{
			isCharmOpen = false;
		}

        #region input
        /// <summary>
        /// Clearing inputEnabled makes Update wipe the flags after each TouchMode pass and push the
        /// machine to Execute.
        /// </summary>
        protected void OnInputEnable(bool enable)
        {
            inputEnabled = enable;
        }

        public bool IsInputEnable()
        {
            return inputEnabled;
        }
        #endregion

		/// <summary>
		/// Requests Drag from outside and anchors touchDownPosition and startPosition at the
		/// current position, so the drag is measured from here rather than from the original press.
		/// </summary>
		public void ChangeDragMode()
		{
			fsm.nextState = StateInput.Drag;
			touchDownPosition = position;
			startPosition = position;
		}

		protected virtual void Start()
		{
		}

		void Update()
		{
			// Flags are cleared first so each one reflects only this frame; TouchMode then sets
			// the ones that apply.
			ResetFlags();

			TouchMode();

			// Copied before the gate below, so the release reaches nativeInput even in a blocked
			// frame.
			nativeInput.touchUp = screenTouchUp;

			// Blocking clears the flags a second time and forces Execute, so a gesture in progress
			// is dropped and a fresh press is needed once input is unblocked.
			if (inputEnabled==false || SingletonMonoBehaviour<DialogManager>.instance.isActive == true || isCharmOpen == true) 
			{
				ResetFlags ();
				fsm.nextState = StateInput.Execute;
			}
		}

		void ResetFlags()
		{
			touch = false;
			touchDown = false;
			touchUp = false;
			tap = false;
			pinch = false;
			longTouch = false;
			drag = false;
			screenTouchDown = false;
			screenTouchUp = false;
		}

		/// <summary>
		/// Mouse counterpart of TouchMode, with the left button standing in for finger 0; in
		/// Execute the scroll wheel produces the pinch, e.g. a wheel axis of 0.2 with
		/// pinchSpeedMouse 0.5 gives pinchValue 0.1, clamped to -1..1 and centered on the cursor.
		/// </summary>
		void MouseMode()
		{
			fsm.Update();

			var isGUIInputEnabled = BrisanixGameSystemManager.instance.IsGUIInputEnabled();
			if (Input.GetMouseButtonDown(0))
			{
				isGUIInputEnabledWhenLastTouched = isGUIInputEnabled;
			}

			if (isGUIInputEnabledWhenLastTouched == isGUIInputEnabled)
			{
				touch = Input.GetMouseButton(0);
				touchDown = Input.GetMouseButtonDown(0);
				touchUp = Input.GetMouseButtonUp(0);

				if (touch)
				{
					position = Input.mousePosition;
				}

				screenTouchDown = touchDown;
				screenTouchUp = touchUp;
			}

			switch (fsm.currentState)
			{
				case StateInput.Entry:
					{
						fsm.nextState = StateInput.Execute;
						break;
					}
				case StateInput.Execute:
					{
						if (UICamera.selectedObject == null || UICamera.selectedObject.tag != "UIRoot")
						{
							touchUp = touchDown = touch = false;
							break;
						}

						Rect area = new Rect(0, 0, Screen.width, Screen.height);
						if (!area.Contains(position))
						{
							touchUp = touchDown = touch = false;
							break;
						}

						if (touchDown)
						{
							fsm.nextState = StateInput.Touch;
						}

						if (fsm.isStateChange == false)
						{
							pinchValue = Input.GetAxis("Mouse ScrollWheel") * pinchSpeedMouse;
							pinchValue = Mathf.Clamp(pinchValue, -1f, 1f);
							if (!Mathf.Approximately(0f, pinchValue))
							{
								pinch = true;
								centerPosition = Input.mousePosition;
							}
						}

						break;
					}
				case StateInput.Touch:
					{
						if (fsm.isStateChanged)
						{
							isOutOfArea = false;
							touchTime = 0f;
							touchDownPosition = position;
							var size = tapAreaSize + tapAreaSize;
							tapArea = new Rect(position.x - tapAreaSize, position.y - tapAreaSize, size, size);
						}

						if (isOutOfArea == false)
						{
							isOutOfArea = !tapArea.Contains(position);
						}

						if (touch == false)
						{
							if (isOutOfArea == false)
							{
								tap = true;
							}
							fsm.nextState = StateInput.Execute;
						}
						else
						{
							touchTime += Time.deltaTime;
						}

						if (fsm.isStateChange == false)
						{
							if (isOutOfArea)
							{
								fsm.nextState = StateInput.Drag;
							}
						}

						if (fsm.isStateChange == false)
						{
							if (isOutOfArea == false && touchTime >= longTouchThresholdTime)
							{
								longTouch = true;
							}
						}
						break;
					}
				case StateInput.Drag:
					{
						if (fsm.isStateChanged)
						{
							startPosition = touchDownPosition;
						}

						if (touch == false)
						{
							fsm.nextState = StateInput.Execute;
						}
						else
						{
							touchTime += Time.deltaTime;
							drag = true;
						}
						break;
					}
			}
		}

		/// <summary>
		/// Only the touch with fingerId 0 sets the flags; other fingers act solely through
		/// Input.touchCount and, in MultiTouch, GetTouch(1). this.touch is set for every phase of
		/// finger 0, including Ended, so touch == false means finger 0 is absent this frame.
		/// </summary>
		void TouchMode()
		{
			fsm.Update();

			var isGUIInputEnabled = BrisanixGameSystemManager.instance.IsGUIInputEnabled();
			if (Input.touchCount > 0)
			{
				for (int i = 0; i < Input.touchCount; ++i)
				{
					var touch = Input.GetTouch(i);

					if (touch.fingerId == 0)
					{
						if (touch.phase == TouchPhase.Began)
						{
							isGUIInputEnabledWhenLastTouched = isGUIInputEnabled;
						}

						if (isGUIInputEnabledWhenLastTouched == isGUIInputEnabled)
						{
							this.touch = true;
							touchDown = touch.phase == TouchPhase.Began;
							touchUp = touch.phase == TouchPhase.Ended;
							position = touch.position;

							screenTouchDown = touchDown;
							screenTouchUp = touchUp;
						}
						break;
					}
				}
			}

			switch (fsm.currentState)
			{
				case StateInput.Entry:
					{
						fsm.nextState = StateInput.Execute;
						break;
					}
				case StateInput.Execute:
					{
						// Presses count only while the selected UI object exists and is tagged
						// UIRoot and the position lies on screen; otherwise the press flags are
						// cleared and the machine stays in Execute.
						if (UICamera.selectedObject == null || UICamera.selectedObject.tag != "UIRoot")
						{
							touchUp = touchDown = touch = false;
							break;
						}

						Rect area = new Rect(0, 0, Screen.width, Screen.height);
						if (!area.Contains(position))
						{
							touchUp = touchDown = touch = false;
							break;
						}

						if (touchDown)
						{
							fsm.nextState = StateInput.Touch;
							break;
						}

						break;
					}
				case StateInput.Touch:
					{
						if (fsm.isStateChanged)
						{
							isOutOfArea = false;
							touchTime = 0f;
							touchDownPosition = position;
							// The tap area is a square of side 2 * tapAreaSize centered on the
							// press, e.g. tapAreaSize 8 at (100, 200) gives Rect(92, 192, 16, 16).
							var size = tapAreaSize + tapAreaSize;
							tapArea = new Rect(position.x - tapAreaSize, position.y - tapAreaSize, size, size);
						}

						// Once the finger leaves the square, isOutOfArea stays true for the rest
						// of the press, so coming back inside cannot produce a tap.
						if (isOutOfArea == false && touch == true)
						{
							isOutOfArea = !tapArea.Contains(position);
						}

						// A release inside the square yields a one-frame tap, even after a long
						// touch.
						if (touch == false)
						{
							if (isOutOfArea == false)
							{
								tap = true;
							}
							fsm.nextState = StateInput.Execute;
						}
						else
						{
							touchTime += Time.deltaTime;
						}

						if (fsm.isStateChange == false)
						{
							// A second finger takes priority over drag and long touch for this
							// frame's transition.
							if(Input.touchCount >= 2)
							{
								fsm.nextState = StateInput.MultiTouch;
							}
						}

						if (fsm.isStateChange == false)
						{
							if (isOutOfArea)
							{
								startPosition = touchDownPosition;
								fsm.nextState = StateInput.Drag;
							}
						}

						if (fsm.isStateChange == false)
						{
							// longTouch is true in every held frame once the threshold is reached;
							// with 1 second it holds from the first frame where touchTime reaches
							// 1 until release or a move out of the square.
							if (isOutOfArea == false && touchTime >= longTouchThresholdTime)
							{
								longTouch = true;
							}
						}
						break;
					}
				case StateInput.Drag:
					{
						// Release returns to Execute, otherwise a second finger switches to
						// MultiTouch, and drag is reported only when neither happens.
						if (touch == false)
						{
							fsm.nextState = StateInput.Execute;
						}

						if (fsm.isStateChange == false)
						{
							if(Input.touchCount >= 2)
							{
								fsm.nextState = StateInput.MultiTouch;
							}
						}

						if (fsm.isStateChange == false)
						{
							touchTime += Time.deltaTime;
							drag = true;
						}
						break;
					}
				case StateInput.MultiTouch: //タッチ中によるピンチイン/アウト
					{
						// The rate scales with screen density, e.g. dpi 130 and pinchSpeedTouch 1
						// give 130 / 169000, so fingers spreading 65 pixels in one frame yield
						// pinchValue 0.05.
						if (fsm.isStateChanged == true)
						{
							fingerNum = Input.touchCount;
							isFingerDecreased = false;
							beforePinchDistance = 0;

							//スマートフォンのピンチレートは、端末の密度によって違うと思われるので、dpiを取得して計算に加えている
							touchDevicePinchRate = pinchSpeedTouch * ((((Screen.dpi - 130) * pinchProgressiveRate) + 130) / 169000f);//169000fはピンチレートの校正値
						}

						// A release of finger 0 ends the pinch; touchUp is cleared, while
						// screenTouchUp still carries the release.
						if (touchUp == true)
						{
							touchUp = false;
							fsm.nextState = StateInput.Execute;
						}

						// The early return skips measurement until the machine leaves MultiTouch;
						// the release check above still runs first.
						if (isFingerDecreased == true)
						{
							return;
						}

						if (fsm.isStateChange == false && Input.touchCount < fingerNum)
						{
							//ピンチイン/アウト はマルチタッチ状態の初期の2本指状態のみで判定する。
							//3本以上になったタイミングではpichの計算をせず、単に指の減少を検出しているだけである
							//ピンチインをやっていて、片方の指だけ離れると4→1のように急に指数が減ってしまうので問題であり、それを回避している
							isFingerDecreased = true;
						}
						else
						{
							// fingerNum follows the count while it holds or grows, so only a drop
							// below the last seen count sets isFingerDecreased.
							fingerNum = Input.touchCount;
						}

						//タッチ入力：2(マルチタッチ)のとき
						if (Input.touchCount == 2)
						{
							// Distance runs from finger 0's stored position to the touch at index
							// 1; its change from frame to frame, scaled by touchDevicePinchRate,
							// becomes pinchValue.
							Touch touch2 = Input.GetTouch(1);

							//２つめのタッチが入れ替わったら、次のフレームからピンチの計算をしない
							if (touch2.fingerId != 1)
							{
								isFingerDecreased = true;
							}

							//現在の２点間の距離を調べる
							float currentPinchDistance = Vector2.Distance(position, touch2.position);

							//ピンチ状態の切り替わったタイミングは
							//前回の２点間の距離が取れていないので、計算はしない
							if (!Mathf.Approximately(beforePinchDistance, 0))
							{
								//距離の差
								float pinchValuePerFrame = currentPinchDistance - beforePinchDistance;

								//移動がなければ計算しない
								if (!Mathf.Approximately(pinchValuePerFrame, 0))
								{
									pinch = true;
									//ピンチインアウトの量（-1~1の間で収まる）
									pinchValue = pinchValuePerFrame * touchDevicePinchRate;

									pinchValue = Mathf.Clamp(pinchValue, -1f, 1f);

									//２点の中間を中心位置とする
									centerPosition = Vector2.Lerp(position, touch2.position, 0.5f);
								}
							}
							//今回の位置情報を保持し、ループを永久に回していくことで、移動量を計測する
							beforePinchDistance = currentPinchDistance;
						}
						break;
					}
			}
		}
	}
}
