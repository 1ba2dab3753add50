/*
 * Lays the guild symbol ids from the master data, sorted ascending, onto the buttons
 * SymbolButton01, SymbolButton02 and onward. It then maps the pressed button's name back to its
 * id.
 */
using System.Collections.Generic;
using TALDAREN;

/// <summary>
/// ギルドシンボルを選ぶダイアログ. "SymbolButton01" から順にマスターのシンボルを id 順に並べ、
/// 押されたボタンのシンボルが選ばれたものになる.
/// </summary>
public class GuildSymbolChoiceDialog : DialogManager.DialogBase
{
	private const string ButtonPrefix = "SymbolButton";
	private List<uint> symbolIds;

	public GuildSymbolChoiceDialog()
		: base("GuildSymbolChoiceDialogContainer", "CloseButton")
	{
		symbolIds = new List<uint>(Worker.WorkerMasterData.instance.guildSymbolMaster.Keys);
		symbolIds.Sort();
		if (dialogGameObject == null)
		{
			return;
		}
		for (int i = 0; i < symbolIds.Count; i++)
		{
			BattleMenuUtility.SetGuildIcon(dialogGameObject, ButtonPrefix + (i + 1).ToString("D2"), symbolIds[i]);
		}
	}

	/// <summary>押されたシンボルの id (シンボル以外なら 0)</summary>
	public uint GetSelectedIconID()
	{
		int no;
		// Example: SymbolButton03 parses to 3 and gives the third smallest id. A non-symbol,
		// unparsable or out-of-range name gives 0.
		if (buttonName == null || !buttonName.StartsWith(ButtonPrefix) || !int.TryParse(buttonName.Substring(ButtonPrefix.Length), out no))
		{
			return 0;
		}
		return (no >= 1 && no <= symbolIds.Count) ? symbolIds[no - 1] : 0;
	}
}
