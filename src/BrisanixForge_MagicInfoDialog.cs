/*
 * Builds the info dialog for one spell: it looks up the spell record by ID, then fills a
 * DefenceInfoDialogContainerHelper on the dialog object with header, description, parameter bars,
 * a window message and the spell icon.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Logic;
using System.Collections;

public class BrisanixForge_MagicInfoDialog : TALDAREN.DialogManager.DialogBase
{
	private DefenceInfoDialogContainerHelper helper;
	public BrisanixForge_MagicInfoDialog(int spellID) : base("DefenceInfoDialogContainer", new string[]
	{
		"CloseButton",
		"ExpansionButton"
	})
	{
		BrisanixLogicSpellInfo spellInfo = TALDAREN.Logic.LogicDataBase.instance.GetSpellInfo(spellID);
		// The header is a localized format filled with the spell's name, then its level.
		this.helper = new DefenceInfoDialogContainerHelper(base.dialogGameObject, TALDAREN.LocalizeManager.Get("Defenses_MagicLab_001_009", new System.Collections.ArrayList
		{
			spellInfo.localizeName,
			spellInfo.level
		}), spellInfo.localizeDescription);
		this.helper.SetParameters(spellInfo.GetInfoParameterDescs());
		this.helper.SetWindowOneMessage(TALDAREN.LocalizeManager.Get("Defenses_MagicLab_001_011") + TALDAREN.Clock.instance.ConvertShieldFormatText(spellInfo.refining_time));
		this.helper.SetTargetIconSprite(spellInfo.atlas, spellInfo.sprite_name);
	}
}
