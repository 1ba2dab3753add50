/*
 * Shows one short message at a time, either as a wait dialog or as a SystemText message for which
 * Show and Close do nothing. It lasts three seconds or until the player taps. Register only stores
 * a pending MessageInfo, and Update picks it up on the next frame and calls Show. After that,
 * Update adds frame time until isDone or a tap ends the message and Close runs. elapsedTime also
 * serves as state: zero means not yet shown, and a positive value means shown and counting.
 */
using UnityEngine;
using TALDAREN;

public class BrisanixShortMessageController : SingletonMonoBehaviour<BrisanixShortMessageController> {

	public const float showTime = 3.0f;

	public enum Type {
		Dialog,
		SystemText
	}

	private MessageInfo currentMessageInfo;
	private MessageInfo newMessageInfo;

	/// <summary>
	/// Both references are dropped without calling Close, so any wait dialog still open is not
	/// closed here.
	/// </summary>
	void OnLevelWasLoaded() {
		if (newMessageInfo != null) {
			newMessageInfo = null;
		}
		if (currentMessageInfo != null) {
			currentMessageInfo = null;
		}
	}

	/// <summary>
	/// Only one message is held; a newer Register replaces the pending one, and it takes over from
	/// the current one after closing that message's dialog.
	/// </summary>
	void Update() {
		if (newMessageInfo != null) {
			// Only a message with a nonzero elapsedTime has been shown, so one that was never
			// shown is replaced without calling Close.
			if (currentMessageInfo != null && currentMessageInfo.elapsedTime != 0.0f) {
				currentMessageInfo.Close();
			}
			currentMessageInfo = newMessageInfo;
			newMessageInfo = null;
		}
		if (currentMessageInfo != null) {
			if (currentMessageInfo.elapsedTime == 0.0f) {
				currentMessageInfo.Show();
			} else {
				currentMessageInfo.elapsedTime += Time.deltaTime;
			}
			currentMessageInfo.CheckScreenTap();
			if (currentMessageInfo.isDone) {
				currentMessageInfo.Close();
				currentMessageInfo = null;
			}
		}
	}

	public void Register(string message) {
		Register(Type.Dialog, message);
	}

	public void Register(Type type, string message) {
		newMessageInfo = new MessageInfo(type, message);
	}

	class MessageInfo {
		public MessageInfo(Type type, string message) {
			this.type = type;
			this.message = message;
			this.elapsedTime = 0.0f;
		}

		public bool isDone {
			get {
				return this.elapsedTime >= BrisanixShortMessageController.showTime;
			}
		}

		public void Show() {
			switch(type) {
				case Type.Dialog:
					waitDialog = new DialogManager.WaitDialog("Common/BrisanixWaitDialogContainer", message);
					SingletonMonoBehaviour<BrisanixShortMessageController>.instance.StartCoroutine(
						SingletonMonoBehaviour<DialogManager>.instance.Exec(waitDialog)
					);
					break;
				case Type.SystemText:
					break;
			}
			// The 0.01 nudge marks the message as shown, so on the next frame Update adds
			// deltaTime instead of calling Show again; at 60 fps isDone turns true after about 180
			// frames.
			this.elapsedTime += 0.01f;
		}

		public void Close() {
			this.elapsedTime = 0.0f;
			this.message = string.Empty;
			switch(type) {
				case Type.Dialog:
					waitDialog.Close();
					break;
				case Type.SystemText:
					break;
			}
		}

		public void CheckScreenTap() {
			switch(type) {
				case Type.Dialog:
					if (DialogManager.instance.clickMaskButton) {
						// Jumping past showTime makes isDone true in this same Update, so the
						// message closes on the frame of the tap.
						this.elapsedTime = BrisanixShortMessageController.showTime + 1.0f;
					}
					break;
				case Type.SystemText:
					if (TALDAREN.InputManager.instance.screenTouchDown) {
						this.elapsedTime = BrisanixShortMessageController.showTime + 1.0f;
					}
					break;
			}
		}

		public Type type;
		public string message;
		public float elapsedTime;
		private DialogManager.WaitDialog waitDialog;
	}
}
