/*
 * Shows a dialog whose label counts down the seconds left and presses its own OKButton when the
 * count runs out. DialogUpdate drives the count and RefreshTime redraws the label.
 */
using System;
using TALDAREN;

public class BeingAttackedDialog : TALDAREN.DialogManager.DialogBase {

	int oldTime;
	int remainingTime;
	
	private UILabel compRemainingTimeLabel;
	
	public BeingAttackedDialog(int remainingTime) : base( "BrisanixBeginAttackedDialogContainer", new string[] { "OKButton" } ) {
		this.remainingTime = remainingTime;
		compRemainingTimeLabel = TALDAREN.Utility.GetComponentDeep<UILabel>( dialogGameObject, "TimeTextLabel" );
		
		RefreshTime();
	}
	
	/// <summary>
	/// Counts down by one on a call once the whole-second value of Time.time has passed oldTime.
	/// Starting from 2, the label shows 2, then 1, and at zero OnClick fires.
	/// </summary>
	public override void DialogUpdate() {
		int newTime = (int)UnityEngine.Time.time;
		int addTime = newTime - oldTime;
		if( addTime >= 1 ) {
			this.remainingTime--;
			if( this.remainingTime > 0 ) {
				oldTime = (int)UnityEngine.Time.time;
				RefreshTime();
			}else{
				OnClick("OKButton");
			}
		}
	}

	private void RefreshTime() {
		String remainingTimeText = string.Empty;

		oldTime = (int)UnityEngine.Time.time;
		remainingTimeText = TALDAREN.LocalizeManager.Get( "Open_006_003", Clock.instance.ConvertShieldFormatText(remainingTime) );

		compRemainingTimeLabel.text = remainingTimeText;
	}
}
