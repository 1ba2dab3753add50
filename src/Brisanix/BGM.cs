namespace Brisanix
{
	/// <summary>
	/// Music cues of the BGM cue sheet: BGnn and ID_nnn are cue nn.
	/// </summary>
	public enum BGM
	{
		BG01_MainJin = 1,
		BG02_Basic = 2,
		BG03_BattleMenu = 3,
		BG04_Battle01 = 4,
		BG05_Battle02 = 5,
		BG06_Boss = 6,
		BG07_ToExit = 7,
		BG08_Win = 8,
		BG09_Lose = 9,
		BG13_RaidMenu = 13,
		BG14_RaidResult = 14,
		BG16_RaidFanfare = 16,
		BG17_RaidBattle = 17,
		ID_012 = 12,
	}
}
