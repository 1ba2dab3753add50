/*
 * Builds a building-information dialog whose title carries the unit's level and whose body shows
 * the given message.
 */
using System;
using UnityEngine;
using TALDAREN.Logic;

namespace TALDAREN
{
	public class TaldarenBuildingInfoDialog : DialogManager.DialogBase
	{
		
		public TaldarenBuildingInfoDialog (LogicUnit unit, string message)
			: base ("TaldarenBuildingInfoDialogContainer", new string[]{ "OKButton", "CloseButton" })
		{
			string title = LocalizeManager.Get ("Dialog_BuildingInfo_Title");
			// The localized title is expected to hold the token @Level, replaced here by the
			// unit's level number.
			title = title.Replace ("@Level", unit.level.ToString ());
			NGUIBridge.ChangeLabelInChildren (dialogGameObject, "TitleLabel", title);
			
			string messageStr = message;
			NGUIBridge.ChangeLabelInChildren (dialogGameObject, "MessageLabel", messageStr);
		}
	}
}
