/*
 * On Start, sums the atk or def value of the listed equipment and skips IDs with no master entry.
 * It then writes the total through the localized textlabel format into each active label. The
 * total is computed once.
 */
using UnityEngine;
using TALDAREN;

public class EquipParamLabel : MonoBehaviour {
	public string textlabel;
	public UILabel[] uilabels;
	public int[] equipMasterIds;

	public enum ParamType {
		Atk,
		Def,
	}
	public ParamType paramType;

	void Start () {
		int param = 0;
		// For two items with atk 10 and 15, Atk mode gives 25.
		for( int i=0; i<equipMasterIds.Length; ++i ) {
			EquipmentDescMaster info = Worker.WorkerMasterData.instance.GetEquipmentInfo(equipMasterIds[i]);
			if( info == null ) continue;
			if( paramType == ParamType.Atk ) {
				param += info.atk;
			} else if( paramType == ParamType.Def ) {
				param += info.def;
			}
		}
		for( int i=0; i<uilabels.Length; ++i ) {
			UILabel uilabel = uilabels[i];
			// Inactive labels keep their text.
			if( NGUITools.GetActive(uilabel) == false ) continue;
			uilabel.text = LocalizeManager.Get(textlabel, param);
		}
	}
}
