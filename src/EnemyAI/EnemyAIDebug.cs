/*
 * Draws an IMGUI debug panel for the local player that cycles a label through AI names and shows
 * one slider per combat stat, writing each slider value straight back into the player's
 * CharacterStatus. DoDrawMenu draws nothing unless BattleSceneCtrl, its player object, that
 * object's PlayerCtrl and its status all exist. SetMenuInCharm registers DoDrawMenu as a menu
 * callback on the object named "Charm", so the panel is drawn through that object.
 */
using UnityEngine;

namespace EnemyAI
{
	public class EnemyAIDebug
	{
		public static int aiIndex = 0;
		/// <summary>
		/// Display labels for the AI choices, which line up by position with the 16 entries of
		/// testdata_targetFilterConditions; the wraparound in DoDrawMenu keeps aiIndex within
		/// 0..Length-1.
		/// </summary>
		public static string[] aiNames = new string[]
		{
			"最も近い",
			"HPが高い",
			"HPが低い",
			"MPが高い",
			"MPが低い",
			"DEFが高い",
			"DEFが低い",
			"ATKが高い",
			"ATKが低い",
			"DPSが高い",
			"DPSが低い",
			"ヘイトが高い",
			"有利属性防具",
			"有利属性武器",
			"近距離武器",
			"遠距離武器",
		};
		public static TargetFilterCD[] testdata_targetFilterConditions = new TargetFilterCD[]
		{
			new TargetFilterCD(TargetFilterDDB.Nearest),
			new TargetFilterCD(TargetFilterDDB.HighestHP),
			new TargetFilterCD(TargetFilterDDB.LowestHP),
			new TargetFilterCD(TargetFilterDDB.HighestMP),
			new TargetFilterCD(TargetFilterDDB.LowestMP),
			new TargetFilterCD(TargetFilterDDB.HighestDef),
			new TargetFilterCD(TargetFilterDDB.LowestDef),
			new TargetFilterCD(TargetFilterDDB.HighestAtk),
			new TargetFilterCD(TargetFilterDDB.LowestAtk),
			new TargetFilterCD(TargetFilterDDB.HighestDps),
			new TargetFilterCD(TargetFilterDDB.LowestDps),
			new TargetFilterCD(TargetFilterDDB.HighestHate),
			new TargetFilterCD(TargetFilterDDB.EquipedAdvantageProtector),
			new TargetFilterCD(TargetFilterDDB.EquipedAdvantageWeapon),
			new TargetFilterCD(TargetFilterDDB.EquipedNearWeapon),
			new TargetFilterCD(TargetFilterDDB.EquipedFarWeapon),
		};

		public static void DoDrawMenu(float minButtonSize)
		{
			BattleSceneCtrl battleSceneCtrl = BattleSceneCtrl.instance;
			if (battleSceneCtrl == null)
			{
				return;
			}
			GameObject myPlayer = battleSceneCtrl.myPlayer;
			if (myPlayer == null)
			{
				return;
			}
			PlayerCtrl playerCtrl = myPlayer.GetComponent<PlayerCtrl>();
			if (playerCtrl == null)
			{
				return;
			}
			CharacterStatus status = playerCtrl.status;
			if (status == null)
			{
				return;
			}

			float changeLayoutMinWidth = 0.0f;
			GUILayout.BeginHorizontal(GUILayout.MinWidth(changeLayoutMinWidth));
			if (GUILayout.Button("←", GUILayout.MinHeight(minButtonSize)))
			{
				// Adding Length-1 and taking the modulus steps back one with wraparound and never
				// yields a negative index: with 16 names, 0 becomes 15.
				aiIndex += aiNames.Length - 1;
				aiIndex %= aiNames.Length;
			}
			GUILayout.Label("AI:" + aiNames[aiIndex], GUILayout.MaxWidth(changeLayoutMinWidth), GUILayout.MinHeight(minButtonSize));
			if (GUILayout.Button("→", GUILayout.MinHeight(minButtonSize)))
			{
				aiIndex += 1;
				// Stepping forward wraps the same way, so 15 becomes 0.
				aiIndex %= aiNames.Length;
			}
			GUILayout.EndHorizontal();

			// These assignments change the shared GUI skin, so every horizontal slider drawn
			// afterwards also gets the 32-pixel height.
			GUI.skin.horizontalSlider.fixedHeight = 32;
			GUI.skin.horizontalSliderThumb.fixedHeight = 32;

			string[] paramNames = { "HP", "MP", "DEF", "ATK", "DPS", "HATE", "MVP" };
			int[] paramValues = { status._HP, status._mp, status._defence, status._Power, status.dps, status.hate, status.mvpPoint };
			int[] newValues = new int[paramValues.Length];
			for(int i = 0; i < paramNames.Length; ++i)
			{
				GUILayout.Label(paramNames[i] + ":" + paramValues[i].ToString(), GUILayout.MaxWidth(changeLayoutMinWidth));
				int param = 0;
				// Only the HP slider is bounded by the player's max HP; every other stat uses a
				// fixed 0..800 range.
				if (i == 0)
				{
					param = status._MaxHP;
				}
				else
				{
					param = 800;
				}
				newValues[i] = (int)GUILayout.HorizontalSlider(paramValues[i], 0, param);
			}

			// Values are written back on every draw, even when no slider moved; the float slider
			// result is truncated to int, so 12.9 becomes 12.
			status._HP = newValues[0];
			status._mp = newValues[1];
			status._defence = newValues[2];
			status._Power = newValues[3];
			status.dps = newValues[4];
			// Hate and MVP points go through setters, while the other stats are assigned directly.
			status.SetHate(newValues[5]);
			status.SetMVPPoint(newValues[6]);
		}

		public static void SetMenuInCharm()
		{
			GameObject charmObj = GameObject.Find("Charm");
			if (charmObj == null)
			{
				return;
			}
			Charm charm = charmObj.GetComponent<Charm>();
			if (charm != null)
			{
				charm.AddDoDrawMenuDelegate(DoDrawMenu);
			}
		}
	}
}
