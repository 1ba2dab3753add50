/*
 * Builds the info dialog for a placed building or defence unit and keeps it current while it is
 * open. The constructor looks up the unit's type id in a table of layout classes, creates one by
 * reflection and lets it fill the dialog through a DefenceInfoDialogContainerHelper and the
 * dialog's DefensiveUnitPreview. Every layout derives from CommonLayout. CommonLayout writes the
 * localized title with level, the description and the preview, and each layout then adds its own
 * parameter rows from the building master data for the unit's level. The magic lab layout and the
 * resource processor layouts keep the helper and unit and redraw part of the dialog from
 * DialogUpdate. When the dialog closes, the base close handling runs and then the preview is
 * cleaned up.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TALDAREN;
using TALDAREN.Logic;
using Worker;
using UnityEngine;

/// <summary>
/// The dialog holds two pieces of state. The chosen layout object stays null when the unit type has
/// no usable layout. The preview is created with the dialog and handed to that layout.
/// </summary>
public class DefenceInfoDialog : DialogManager.DialogBase
{
	/// <summary>
	/// Numbers the layouts for text lookup. GetLayoutType returns one of these values, and it
	/// becomes the first three-digit group of the Defenses_Info key, so changing a value changes
	/// which localized strings a layout reads. It is unrelated to the unit type ids used as keys in
	/// LAYOUT_DIC.
	/// </summary>
	private enum LayoutType
	{
		BrisanixStone		=1,
		Enhancer		=2,
		MagicLab		=3,
		Forge			=4,
		Pixies			=5,
		ManaProcessor	=6,
		ManaTank		=7,
		GoldMine		=8,
		Bank			=9,
		SummoningPortal	=10,
		FireStatue		=11,
		AcidCannon		=12,
		MagneticTower	=13,
		LightningTower	=14,
		SpikeBallTower	=15,
		GroundSaw		=16,
		SlowMine		=17,
		GrowthSymbol	=18,
		SpyEye			=19,
		SilentChain		=20,
		LightningTrap	=21,
		GuildPortal		=22,
	}

	/// <summary>
	/// Maps a unit's unitType to the layout class used for it; a type missing here gets an empty
	/// dialog with no layout object. Each listed class needs a public parameterless constructor,
	/// because the dialog constructor creates it with Activator.CreateInstance. It must also
	/// implement ILayout, or the as-cast yields null.
	/// </summary>
	private static readonly Dictionary<int, Type> LAYOUT_DIC = new Dictionary<int, Type>
	{
		{100001, typeof(BrisanixStoneLayout)},
		{302001, typeof(EnhancerLayout)},
		{301001, typeof(MagicLabLayout)},
		{104001, typeof(ForgeLayout)},
		{102001, typeof(PixiesLayout)},
		{200002, typeof(ManaProcessorLayout)},
		{201002, typeof(ManaTankLayout)},
		{200001, typeof(GoldMineLayout)},
		{201001, typeof(BankLayout)},
		{300001, typeof(SummoningPortalLayout)},
		{400002, typeof(FireStatueLayout)},
		{400001, typeof(AcidCannonLayout)},
		{400003, typeof(MagneticTowerLayout)},
		{400004, typeof(LightningTowerLayout)},
		{400005, typeof(SpikeBallLayout)},
		{400006, typeof(GroundSawLayout)},
		{500001, typeof(SlowMineLayout)},
		{500002, typeof(GrowthSynbolLayout)},
		{500003, typeof(SpyEyeLayout)},
		{500004, typeof(SlientChainLayout)},
		{500005, typeof(LightningTrapLayout)},
		{103001, typeof(GuildPortalLayout)},
	};

	/// <summary>
	/// Parameter numbers shared by every layout under its own prefix. Each layout's private
	/// DefensesInfoParam starts at 3, so its keys never collide with these two.
	/// </summary>
	private enum DefensesInfoParamCommon
	{
		Name	=1,
		Info	=2,
	}
	// 防御施設情報ダイアログ
	private const string DEFENSES_INFO = "Defenses_Info_{0:000}_{1:000}";

	// 建造物の名前(共通) 要Formatting
	private const string BUILDING_NAME = "Building_Name_{0}";

	// 建造物の説明(共通) 要Formatting
	private const string BUILDING_INFO = "Building_Info_{0}";

	/// <summary>
	/// Set in the constructor only when a layout class was found and created. DialogUpdate does
	/// nothing while it is null.
	/// </summary>
	private ILayout m_LayoutSetter;
	/// <summary>
	/// Created together with the dialog, passed to the layout in Set, and cleaned up when the
	/// dialog closes.
	/// </summary>
	private DefensiveUnitPreview m_Preview = new DefensiveUnitPreview();

	/// <summary>
	/// Passes the container and close-button names to the base dialog, then chooses and runs the
	/// layout. The helper returned by Set is not kept here; layouts that need it later store it
	/// themselves.
	/// </summary>
	public DefenceInfoDialog(LogicUnit unit)
		:
		base(
			"DefenceInfoDialogContainer",
			 "CloseButton"
			)
	{
		Type t = null;
		// A missing key and a null table entry both fall back to the same empty dialog.
		if (!LAYOUT_DIC.TryGetValue(unit.unitType, out t)
		    ||
		    t == null)
		{
			// The helper gets empty title and description text and is not stored. m_LayoutSetter
			// stays null, so later updates are skipped.
			new DefenceInfoDialogContainerHelper(this.dialogGameObject, string.Empty, string.Empty);
			return;
		}

		// The as-cast returns null instead of throwing when the created object does not implement
		// ILayout.
		m_LayoutSetter = Activator.CreateInstance(t) as ILayout;
		if (m_LayoutSetter == null)
		{
			// An object that is not an ILayout leaves the dialog with neither content nor updates;
			// not even the empty helper is built.
			return;
		}
		// Fills the dialog once. Any later change to its content comes only through LayoutUpdate.
		m_LayoutSetter.Set(this.dialogGameObject, m_Preview, unit);
	}
	
	/// <summary>
	/// Forwards each update call, with this dialog, to the layout. Most layouts inherit the empty
	/// CommonLayout.LayoutUpdate; only the magic lab and resource processor layouts do work here.
	/// </summary>
	public override void DialogUpdate()
	{
		if (m_LayoutSetter == null)
		{
			return;
		}
		m_LayoutSetter.LayoutUpdate(this);
	}

	/// <summary>
	/// The base close handling runs first. Then Cleaup is called on the preview that was created
	/// with this dialog.
	/// </summary>
	public override void StartCloseTweenAfterDestory ()
	{
		base.StartCloseTweenAfterDestory ();

		if (m_Preview != null)
		{
			m_Preview.Cleaup();
		}
	}
	#region Layout

	/// <summary>
	/// Contract between the dialog and a layout. Set builds the content once, LayoutUpdate is
	/// polled after that, and GetLayoutType picks the prefix for the layout's text keys.
	/// </summary>
	private interface ILayout
	{
		/// <summary>
		/// Builds the dialog content for the unit and returns the helper. Returns null when setup
		/// stops early.
		/// </summary>
		DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit);
		/// <summary>
		/// Called from DialogUpdate after Set has run.
		/// </summary>
		void LayoutUpdate(DefenceInfoDialog dialog);
		LayoutType GetLayoutType();
	}

	/// <summary>
	/// Base of every layout. Its Set builds the title, description, hidden item icon and preview.
	/// Subclasses call it first and add their parameter rows to the helper it returns.
	/// </summary>
	private abstract class CommonLayout : ILayout
	{
		/// <summary>
		/// Each concrete layout returns its own value, which selects the key prefix used in
		/// GetLocalizeDefensesInfoText.
		/// </summary>
		public abstract LayoutType GetLayoutType();

		/// <summary>
		/// Returns null only when one of the three arguments is null; otherwise it returns a new
		/// helper.
		/// </summary>
		public virtual DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)
			{
				// Nothing is created in this case, unlike the dialog constructor, which still
				// builds an empty helper for unknown types.
				return null;
			}

			// ｽﾃｰﾀｽ
			string buildingName = GetLocalizeBuildingNameText(unit.unitType);
			// The building name and description keys use the raw unitType rather than the layout
			// prefix. For example, unitType 400001 reads Building_Name_400001 and
			// Building_Info_400001.
			string buildingInfo = GetLocalizeBuildingInfoText(unit.unitType);

			// A level of 0 is shown as 1 in the title. The preview and the master lookups in
			// subclasses still receive the raw level.
			string lv = unit.level == 0 ? "1" : unit.level.ToString();
			// The title key takes the building name and level as arguments. For the FireStatue
			// layout it is Defenses_Info_011_001; the description uses Defenses_Info_011_002 with
			// the building description text.
			var name = GetLocalizeDefensesInfoText((int)DefensesInfoParamCommon.Name, buildingName, lv);
			var info = GetLocalizeDefensesInfoText((int)DefensesInfoParamCommon.Info, buildingInfo);

			// The helper is bound to the dialog's game object with the finished title and
			// description.
			var helper = new DefenceInfoDialogContainerHelper(dialog, name, info);

			// アイテムアイコンは非表示
			helper.SetTargetIconSprite(null);

			// 共通画面調整
			preview.Setup(unit.unitType, unit.level, helper.GetViewport());

			return helper;
		}

		/// <summary>
		/// Does nothing by default. Layouts whose shown values can change while the dialog is open
		/// override it.
		/// </summary>
		public virtual void LayoutUpdate(DefenceInfoDialog dialog)
		{ }

		/// <summary>
		/// Builds the Defenses_Info key from this layout's type and the given parameter number,
		/// each padded to three digits, and returns the localized text. For LightningTrap (21) and
		/// parameter 8, the key is Defenses_Info_021_008. Any arguments are copied in order into an
		/// ArrayList and passed to LocalizeManager.Get.
		/// </summary>
		protected string GetLocalizeDefensesInfoText(int param, params object[] objects)
		{
			var tag = string.Format(DEFENSES_INFO, (int)GetLayoutType(), param);

			string text = string.Empty;
			// A null params array, passed explicitly, goes to the plain overload just as an empty
			// one does.
			if (objects != null && 0 < objects.Length)
			{
				ArrayList array = new ArrayList();
				foreach (var obj in objects)
				{
					array.Add(obj);
				}
				text = LocalizeManager.Get(tag , array);
			}
			else
			{
				text = LocalizeManager.Get(tag);
			}
			return text;
		}


		/// <summary>
		/// The building name and description keys use the unit type id without padding, so they do
		/// not depend on which layout class is in use.
		/// </summary>
		private string GetLocalizeBuildingNameText(int unitType)
		{
			string tag = string.Format(BUILDING_NAME, unitType);
			return LocalizeManager.Get(tag);
		}

		private string GetLocalizeBuildingInfoText(int unitType)
		{
			string tag = string.Format(BUILDING_INFO, unitType);
			return LocalizeManager.Get(tag);
		}
	}

	#region 混沌の欠片

	private class BrisanixStoneLayout : CommonLayout
	{
		public BrisanixStoneLayout()
		{ }
		
		/// <summary>
		/// Brisanix stone shows only the common part. The icon is recentred here.
		/// </summary>
		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			DefenceInfoDialogContainerHelper helper = base.Set(dialog, preview, unit);
			if (helper == null)
			{
				return null;
			}

			// アイテムアイコンは中央寄せにする
			helper.CenteringIconSprite();
			// The viewport is read again after centring. The preview camera therefore gets the
			// adjusted layout, not the viewport passed to Setup in the base call.
			preview.SetCameraViewport(helper.GetViewport());
			
			return helper;

		}

		public override LayoutType GetLayoutType()
		{
			return LayoutType.BrisanixStone;
		}
	}

	#endregion

	#region エンハンサー機能

	/// <summary>
	/// Adds a single HP row below the common content.
	/// </summary>
	private class EnhancerLayout : CommonLayout
	{
		public EnhancerLayout()
		{ }

		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			// 基礎データ構築
			var helper = base.Set(dialog, preview, unit);
			// base.Set returns null only for null arguments, and the check above already rules
			// those out, so helper is not null past this point.
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			// From here on, an early return leaves the dialog with the title, description and
			// preview from base.Set but no parameter rows. The caller discards the null result.
			if (null == WorkerMasterData.instance)
			{
				return null;
			}

			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			// The master data is keyed by the same unitType used in LAYOUT_DIC; a missing or null
			// entry ends the setup.
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			// Per-level stats are looked up with the raw level cast to uint.
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}
			
			// ｽﾃｰﾀｽ	
			uint prmHp = info.hp;
			
			// Name keys take no arguments, while label keys receive the value to print. Here
			// HpName reads Defenses_Info_002_003, and HpLabel reads Defenses_Info_002_004 with the
			// HP.
			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);
			
			// Each ParameterDesc pairs a row name, its value as a float and the formatted label.
			// The array order is the row order.
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
			};
			helper.SetParameters(descs);

			return helper;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.Enhancer;
		}

		/// <summary>
		/// Parameter numbers start at 3, after the common Name and Info.
		/// </summary>
		private enum DefensesInfoParam
		{
			HpName		=3,
			HpLabel		=4,
		}
	}

	#endregion

	#region 魔法研究所

	/// <summary>
	/// Shows HP and the lab's stocked spells as item icons. It keeps the helper and unit so
	/// LayoutUpdate can redraw the icons when the number of stocked spells changes.
	/// </summary>
	private class MagicLabLayout : CommonLayout
	{
		/// <summary>
		/// Kept from Set so that LayoutUpdate redraws into the same helper.
		/// </summary>
		private DefenceInfoDialogContainerHelper	m_Helper;
		/// <summary>
		/// The unit viewed as LogicUSpellFactories. Its stocked spells and capacity are read on
		/// every update.
		/// </summary>
		private LogicUSpellFactories				m_LogicSpellUnit;
		/// <summary>
		/// Spell count at the last redraw. LayoutUpdate compares the live count against it to
		/// decide whether to redraw.
		/// </summary>
		private int									m_CachedSpellsCount;

		public MagicLabLayout()
		{ }
		
		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			// 基礎データ構築
			var helper = m_Helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}
			
			// ｽﾃｰﾀｽ	
			uint prmHp = info.hp;
			
			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);
			
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
			};
			helper.SetParameters(descs);

			helper.SetMagicLaboLabel();

			// The first draw reads the stock through the LogicUnit and the capacity through this
			// cast. Later redraws use the cast for both.
			m_LogicSpellUnit = unit as LogicUSpellFactories;
			RefleshSpellsIcon(m_Helper, unit.GetStockedSpells(), m_LogicSpellUnit.capacity);

			return helper;
		}

		/// <summary>
		/// Only a change in the number of stocked spells triggers a redraw; the same count with
		/// different spells keeps the old icons. A missing helper, unit or spell list leaves the
		/// icons as they are.
		/// </summary>
		public override void LayoutUpdate(DefenceInfoDialog dialog)
		{
			base.LayoutUpdate(dialog);

			// ｽﾘｯﾄの印章に変化があれば書き換える
			if (m_Helper == null)
			{
				return;
			}
			if (m_LogicSpellUnit == null)
			{
				return;
			}
			List<LogicUnit.SpellDesc> spells = m_LogicSpellUnit.GetStockedSpells();
			if (spells == null)
			{
				return;
			}
			if (spells.Count == m_CachedSpellsCount)
			{
				return;
			}

			RefleshSpellsIcon(m_Helper, spells, m_LogicSpellUnit.capacity);
		}

		/// <summary>
		/// Sorts the spells by ascending spell_id, then builds at most capacity icons from the
		/// spell data. The sort reorders the passed list itself. With capacity 4 and stocked ids 30
		/// and 10, the icons come out as 10 then 30, and AddItemIcon receives two icons, the
		/// capacity 4 and the empty-slot text.
		/// </summary>
		private void RefleshSpellsIcon(DefenceInfoDialogContainerHelper helper, List<LogicUnit.SpellDesc> spells, int capacity)
		{
			if (spells == null)
			{
				return;
			}
			if (helper == null)
			{
				return;
			}

			spells.Sort((x, y) =>
			            {
				return x.spell_id.CompareTo(y.spell_id);		// 昇順
			});

			// The count is cached before unknown spells are skipped. A spell with no info
			// therefore does not cause a mismatch and a redraw on every update.
			m_CachedSpellsCount = spells.Count;
			var list = new List<DefenceInfoDialogContainerHelper.ItemIconDesc>();
			for (int i = 0; i < capacity; i++)
			{
				// Ends the loop early when there are fewer stocked spells than slots.
				if (spells.Count <= i)
				{
					break;
				}

				BrisanixLogicSpellInfo info = LogicDataBase.instance.GetSpellInfo(spells[i].spell_id);
				// A spell id with no info is skipped, which leaves one icon fewer than stocked
				// spells.
				if (info == null)
				{
					continue;
				}
				
				list.Add(new DefenceInfoDialogContainerHelper.ItemIconDesc(info.atlas, info.sprite_name));
			}
			
			// Empty-slot text that AddItemIcon receives together with the capacity.
			var name = GetLocalizeDefensesInfoText((int)DefensesInfoParam.EmptySlot);
			
			// 枠(略)
			helper.ClearItemIcon();
			helper.AddItemIcon(list.ToArray(), capacity, name);
		}

		public override LayoutType GetLayoutType()
		{
			return LayoutType.MagicLab;
		}

		private enum DefensesInfoParam
		{
			HpName		=3,
			HpLabel		=4,
			EmptySlot	=5,
		}
	}

	#endregion

	#region 鍛冶屋

	/// <summary>
	/// Shows HP and the forge rate.
	/// </summary>
	private class ForgeLayout : CommonLayout
	{
		public ForgeLayout()
		{}
		
		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}
			
			// ｽﾃｰﾀｽ	
			uint prmHp = info.hp;
			uint prmRate = info.forge_rate;
			
			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);
			
			var forgeRateName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.ForgeRateName);
			var forgeRateLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.ForgeRateLabel, prmRate);
			
			// The forge rate row value is scaled by 0.01, while its label prints the raw number. A
			// rate of 150 gives a value of 1.5 and a label built from 150.
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(forgeRateName, (float)prmRate * 0.01f, forgeRateLabel),
			};
			helper.SetParameters(descs);
			
			return helper;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.Forge;
		}

		/// <summary>
		/// Numbered 3 to 6 in row order, after the common Name and Info.
		/// </summary>
		private enum DefensesInfoParam
		{
			HpName				=3,
			HpLabel				=4,
			ForgeRateName		=5,
			ForgeRateLabel		=6,
		}
	}

	#endregion

	#region 妖精界の扉

	/// <summary>
	/// Shows HP and the level's build_count under the pixies count keys.
	/// </summary>
	private class PixiesLayout : CommonLayout
	{
		public PixiesLayout()
		{}
		
		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}

			// ｽﾃｰﾀｽ	
			uint prmHp = info.hp;
			uint prmCount = info.build_count;

			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);

			var pixiesCountName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.PixiesCountName);
			var pixiesCountLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.PixiesCountLabel, prmCount);

			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(pixiesCountName, (float)prmCount, pixiesCountLabel),
			};
			helper.SetParameters(descs);

			return helper;
		}

		public override LayoutType GetLayoutType()
		{
			return LayoutType.Pixies;
		}

		/// <summary>
		/// Numbered 3 to 6 in row order, after the common Name and Info.
		/// </summary>
		private enum DefensesInfoParam
		{
			HpName				=3,
			HpLabel				=4,
			PixiesCountName		=5,
			PixiesCountLabel	=6,
		}
	}

	#endregion

	#region 魔窟の門


	/// <summary>
	/// Shows the HP row only, the same as the enhancer, but under the GuildPortal key prefix.
	/// </summary>
	private class GuildPortalLayout : CommonLayout
	{
		public GuildPortalLayout()
		{}

		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}
			
			// ｽﾃｰﾀｽ	
			uint prmHp = info.hp;
			
			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);
			
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
			};
			helper.SetParameters(descs);

			return helper;
		}

		public override LayoutType GetLayoutType()
		{
			return LayoutType.GuildPortal;
		}
		
		private enum DefensesInfoParam
		{
			HpName				=3,
			HpLabel				=4,
		}
	}

	#endregion

	#region 魔溜溜プロセッサ

	// などのリソース落とし系施設
	private abstract class ResourceProcessorLayout : CommonLayout
	{
		/// <summary>
		/// Chooses which stock the unit is asked for. The mana and gold processors differ only in
		/// this and in their layout type.
		/// </summary>
		public abstract ResourceType GetResourceType();

		/// <summary>
		/// Helper and unit kept from Set for use in LayoutUpdate.
		/// </summary>
		private DefenceInfoDialogContainerHelper	m_Helper;
		private LogicUnit							m_LogicUnit;
		/// <summary>
		/// Stock currently shown in the capacity row, compared with the live value on each update.
		/// </summary>
		private long								m_CachedStock;
		/// <summary>
		/// Capacity taken from the master data at Set time. Updates reuse it and do not read the
		/// master data again.
		/// </summary>
		private long								m_CachedStockMax;

		protected ResourceProcessorLayout()
		{ }

		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			// Stored before the base call and the master lookups, so that LayoutUpdate can poll
			// this unit's stock.
			m_LogicUnit = unit;

			// 基礎データ構築
			var helper = m_Helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}
			
			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}
			
			// ｽﾃｰﾀｽ	
			uint prmHp = info.hp;
			uint prmRate = info.production_rate;
			// The stock is read from the unit and the maximum from the level's capacity, and both
			// are cached for LayoutUpdate.
			long prmStock = m_CachedStock = unit.GetStock(GetResourceType());
			long prmStockMax = m_CachedStockMax = info.capacity;
			
			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);
			
			var productRateName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.ProductRateName);
			var productRateLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.ProductRateLabel, prmRate);

			var capacityName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.CapacityName);
			var capacityLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.CapacityLabel, prmStock, prmStockMax);
			
			// The capacity row must stay third, because LayoutUpdate replaces it by index 2. It
			// uses the four-argument ParameterDesc with stock and capacity, for example 350 and
			// 1000, and a label built from the same two numbers.
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(productRateName, (float)prmRate, productRateLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(capacityName, (float)prmStock, (float)prmStockMax, capacityLabel),
			};
			helper.SetParameters(descs);
			
			return helper;
		}

		/// <summary>
		/// Rebuilds only the capacity row, and only when the unit's stock differs from the cached
		/// value. HP and production rate are not refreshed.
		/// </summary>
		public override void LayoutUpdate(DefenceInfoDialog dialog)
		{
			base.LayoutUpdate(dialog);

			if (m_LogicUnit == null ||
			    m_Helper == null)
			{
				return;
			}

			if (m_LogicUnit.GetStock(GetResourceType()) == m_CachedStock)
			{
				return;
			}

			// The stock is read again here and cached, so the next update compares against what is
			// now on screen.
			var prmStock = m_CachedStock = m_LogicUnit.GetStock(GetResourceType());
			var prmStockMax = m_CachedStockMax;
			var capacityName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.CapacityName);
			var capacityLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.CapacityLabel, prmStock, prmStockMax);

			DefenceDialogContainerHelperBase.ParameterDesc desc = new DefenceDialogContainerHelperBase.ParameterDesc(capacityName, (float)prmStock, (float)prmStockMax, capacityLabel);

			// Index 2 is the capacity row's position in the array passed to SetParameters in Set.
			m_Helper.SetParameter(2, desc);
		}

		/// <summary>
		/// Numbered 3 to 8 in row order, after the common Name and Info.
		/// </summary>
		private enum DefensesInfoParam
		{
			HpName				=3,
			HpLabel				=4,
			ProductRateName		=5,
			ProductRateLabel	=6,
			CapacityName		=7,
			CapacityLabel		=8,
		}
	}
	#endregion

	#region 魔溜溜の大瓶
	
	// などのリソースタンク系
	private abstract class ResourceTankLayout : CommonLayout
	{
		/// <summary>
		/// Tanks show HP and stock against capacity once, with no live refresh, because this class
		/// does not override LayoutUpdate.
		/// </summary>
		public abstract ResourceType GetResourceType();

		protected ResourceTankLayout()
		{ }

		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			// 基礎データ構築
			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}
			
			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}
			
			// ｽﾃｰﾀｽ	
			uint prmHp = info.hp;
			// Stock is read only here, so the row keeps this value for as long as the dialog is
			// open.
			long prmStock = unit.GetStock(GetResourceType());
			uint prmStockMax = info.capacity;
			
			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);

			var capacityName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.CapacityName);
			var capacityLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.CapacityLabel, prmStock, prmStockMax);
			
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(capacityName, (float)prmStock, (float)prmStockMax, capacityLabel),
			};
			helper.SetParameters(descs);
			
			return helper;
		}
		
		/// <summary>
		/// Tanks number capacity as 5 and 6, where processors put production rate. The keys stay
		/// separate because the layout type prefix differs.
		/// </summary>
		private enum DefensesInfoParam
		{
			HpName				=3,
			HpLabel				=4,
			CapacityName		=5,
			CapacityLabel		=6,
		}
	}
	#endregion

	#region 魔溜溜プロセッサ
	/// <summary>
	/// Processor layout for mana stock, read under the ManaProcessor key prefix.
	/// </summary>
	private class ManaProcessorLayout : ResourceProcessorLayout
	{
		public ManaProcessorLayout()
		{ }
		
		public override ResourceType GetResourceType()
		{
			return ResourceType.Mana;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.ManaProcessor;
		}
	}
	
	#endregion
	
	#region 魔溜溜の大瓶
	/// <summary>
	/// Tank layout for mana stock, read under the ManaTank key prefix.
	/// </summary>
	private class ManaTankLayout : ResourceTankLayout
	{
		public ManaTankLayout()
		{ }
		
		public override ResourceType GetResourceType()
		{
			return ResourceType.Mana;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.ManaTank;
		}
	}
	#endregion
	
	#region 黄金蟲のウロコ宿
	/// <summary>
	/// Processor layout for gold stock, read under the GoldMine key prefix.
	/// </summary>
	private class GoldMineLayout : ResourceProcessorLayout
	{
		public GoldMineLayout()
		{ }
		
		public override ResourceType GetResourceType()
		{
			return ResourceType.Gold;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.GoldMine;
		}
	}
	#endregion
	
	#region 黄金蟲の鱗袋
	/// <summary>
	/// Tank layout for gold stock, read under the Bank key prefix.
	/// </summary>
	private class BankLayout : ResourceTankLayout
	{
		public BankLayout()
		{ }
		
		public override ResourceType GetResourceType()
		{
			return ResourceType.Gold;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.Bank;
		}
	}
	#endregion
	
	#region Equal追加てすと
	private class EqualProcessorLayout : ResourceProcessorLayout
	{
		public EqualProcessorLayout()
		{ }
		
		public override ResourceType GetResourceType()
		{
			return ResourceType.DarkMana;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.GoldMine;
		}
	}
	#endregion
	
	#region Equal追加てすと
	private class EqualTankLayout : ResourceTankLayout
	{
		public EqualTankLayout()
		{ }
		
		public override ResourceType GetResourceType()
		{
			return ResourceType.DarkMana;
		}

		public override LayoutType GetLayoutType()
		{
			return LayoutType.GoldMine;
		}
	}
	#endregion

	#region 土色の召喚陣

	/// <summary>
	/// Uses CommonLayout.Set unchanged, so the dialog shows only the title, description and
	/// preview.
	/// </summary>
	private class SummoningPortalLayout : CommonLayout
	{
		public SummoningPortalLayout()
		{ }

		public override LayoutType GetLayoutType()
		{
			return LayoutType.SummoningPortal;
		}
	}

	#endregion

	#region 火力召喚師像

	/// <summary>
	/// Shows HP, damage per second and the first-fire number as rows, plus the attack range as a
	/// separate message.
	/// </summary>
	private class FireStatueLayout : CommonLayout
	{
		public FireStatueLayout()
		{ }

		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}

			// ｽﾃｰﾀｽ	
			uint prmHp = info.hp;
			uint prmAtk = info.damage_per_sec;
			uint prmFireNum = info.fst_fire_num;
			float prmFireRange = info.max_atk_range;

			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);

			var atkName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AtkName);
			var atkLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AtkLabel, prmAtk);

			var fireHoleName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.FireHoleName);
			var fireHoleLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.FireHoleLabel, prmFireNum);
			// max_atk_range is halved and printed with one decimal before it reaches the text, so
			// a range of 7 gives 3.5.
			var fireRangeText = GetLocalizeDefensesInfoText((int)DefensesInfoParam.FireRange, (prmFireRange / 2f).ToString("0.0"));

			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(atkName, (float)prmAtk, atkLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(fireHoleName, (float)prmFireNum, fireHoleLabel),
			};
			helper.SetParameters(descs);

			// The range goes to the helper's single-message area rather than into the parameter
			// rows.
			helper.SetWindowOneMessage(fireRangeText);

			return helper;
		}

		public override LayoutType GetLayoutType()
		{
			return LayoutType.FireStatue;
		}
		
		private enum DefensesInfoParam
		{
			HpName				=3,
			HpLabel				=4,
			AtkName				=5,
			AtkLabel			=6,
			FireHoleName		=7,
			FireHoleLabel		=8,
			FireRange			=9,
		}
	}

	#endregion

	#region 呪いの溶解砲台

	/// <summary>
	/// Shows HP and damage per second as rows, with the halved attack range as a message under the
	/// BulletRange key.
	/// </summary>
	private class AcidCannonLayout : CommonLayout
	{
		public AcidCannonLayout()
		{ }

		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}
			
			// ｽﾃｰﾀｽ	
			uint prmHp = info.hp;
			uint prmAtk = info.damage_per_sec;
			float prmFireRange = info.max_atk_range;
			
			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);
			
			var atkName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AtkName);
			var atkLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AtkLabel, prmAtk);
			
			// Halved and formatted to one decimal, the same as the fire statue range, so 9 gives
			// 4.5.
			var fireRangeText = GetLocalizeDefensesInfoText((int)DefensesInfoParam.BulletRange, (prmFireRange / 2f).ToString("0.0"));
			
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(atkName, (float)prmAtk, atkLabel),
			};
			helper.SetParameters(descs);
			
			helper.SetWindowOneMessage(fireRangeText);
			
			return helper;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.AcidCannon;
		}
		
		private enum DefensesInfoParam
		{
			HpName				=3,
			HpLabel				=4,
			AtkName				=5,
			AtkLabel			=6,
			BulletRange				=7,
		}
	}

	#endregion

	#region 砂鉄の引力砲台

	/// <summary>
	/// Shows HP and pull rate as rows, with the halved attack range as a message.
	/// </summary>
	private class MagneticTowerLayout : CommonLayout
	{
		public MagneticTowerLayout()
		{ }

		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}

			// ｽﾃｰﾀｽ	
			uint prmHp = info.hp;
			// The pull rate is multiplied by 100 for both the row value and the label, so 0.25
			// becomes 25.
			var prmAttract = info.mt_pull_rate * 100f;
			float prmFireRange = info.max_atk_range;

			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);

			var attractionName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AttractionName);
			var attractionLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AttractionLabel, prmAttract);

			var fireRangeText = GetLocalizeDefensesInfoText((int)DefensesInfoParam.BulletRange, (prmFireRange / 2f).ToString("0.0"));

			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(attractionName, prmAttract, attractionLabel),
			};
			helper.SetParameters(descs);

			helper.SetWindowOneMessage(fireRangeText);

			return helper;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.MagneticTower;
		}
		
		private enum DefensesInfoParam
		{
			HpName				=3,
			HpLabel				=4,
			AttractionName		=5,
			AttractionLabel		=6,
			BulletRange			=7,
		}
	}

	#endregion

	#region 宵闇の雷撃砲台

	/// <summary>
	/// Shows HP, damage per second and paralysis time as rows, with the halved attack range as a
	/// message.
	/// </summary>
	private class LightningTowerLayout : CommonLayout
	{
		public LightningTowerLayout()
		{ }

		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}

			// ｽﾃｰﾀｽ	
			uint prmHp = info.hp;
			uint prmAtk = info.damage_per_sec;
			// The paralysis time is passed as a float to both the row and the label, with no
			// scaling.
			float prmEffectTime = info.mt_paralysis_time;
			float prmRange = info.max_atk_range;

			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);

			var atkName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AtkName);
			var atkLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AtkLabel, prmAtk);

			var effectTimeName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.EffectTimeName);
			var effectTimeLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.EffectTimeLabel, prmEffectTime);

			// Halved and formatted to one decimal, so a range of 5 gives 2.5.
			var rangeText = GetLocalizeDefensesInfoText((int)DefensesInfoParam.BulletRange, (prmRange / 2f).ToString("0.0"));
			
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(atkName, (float)prmAtk, atkLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(effectTimeName, prmEffectTime, effectTimeLabel),
			};
			helper.SetParameters(descs);
			
			helper.SetWindowOneMessage(rangeText);
			
			return helper;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.LightningTower;
		}
		
		private enum DefensesInfoParam
		{
			HpName				=3,
			HpLabel				=4,
			AtkName				=5,
			AtkLabel			=6,
			EffectTimeName		=7,
			EffectTimeLabel		=8,
			BulletRange			=9,
		}
	}

	#endregion

	#region 堕芒のトゲ砲台

	/// <summary>
	/// Shows HP and damage per second as rows, with a MoveDistance message.
	/// </summary>
	private class SpikeBallLayout : CommonLayout
	{
		public SpikeBallLayout()
		{ }

		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}

			// ｽﾃｰﾀｽ	
			uint prmHp = info.hp;
			uint prmAtk = info.damage_per_sec;
			float prmFireRange = info.max_atk_range;

			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);

			var atkName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AtkName);
			var atkLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AtkLabel, prmAtk);

			// Unlike the other towers in this file, the range reaches the MoveDistance text as the
			// raw float, neither halved nor formatted.
			var fireRangeText = GetLocalizeDefensesInfoText((int)DefensesInfoParam.MoveDistance, prmFireRange);
			
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(atkName, (float)prmAtk, atkLabel),
			};
			helper.SetParameters(descs);
			
			helper.SetWindowOneMessage(fireRangeText);
			
			return helper;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.SpikeBallTower;
		}
		
		private enum DefensesInfoParam
		{
			HpName				=3,
			HpLabel				=4,
			AtkName				=5,
			AtkLabel			=6,
			MoveDistance		=7,
		}
	}

	#endregion

	#region 地割れの牙
	/// <summary>
	/// Shows HP and damage per second only, with no message.
	/// </summary>
	private class GroundSawLayout : CommonLayout
	{
		public GroundSawLayout()
		{ }

		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}

			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}

			uint prmHp = info.hp;
			uint prmAtk = info.damage_per_sec;

			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmHp);

			var atkName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AtkName);
			var atkLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AtkLabel, prmAtk);

			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmHp, hpLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(atkName, (float)prmAtk, atkLabel),
			};
			helper.SetParameters(descs);
			
			return helper;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.GroundSaw;
		}

		private enum DefensesInfoParam
		{
			HpName				=3,
			HpLabel				=4,
			AtkName				=5,
			AtkLabel			=6,
		}
	}

	#endregion

	#region 眠りの瘴気
	
	/// <summary>
	/// Shows effect time, area radius, area lifetime and reuse cost. Unlike the towers, it has no
	/// HP row.
	/// </summary>
	private class SlowMineLayout : CommonLayout
	{
		public SlowMineLayout()
		{ }
		
		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}
			
			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}
			
			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}

			// ｽﾃｰﾀｽ	
			float prmEffectTime = info.effect_last_time;
			// The radius is halved, then rounded to one decimal with Mathf.Round, which rounds
			// halves to even. A radius of 4.5 gives 2.25, then 22.5, then 22, and finally about
			// 2.2.
			float prmRange = info.radius * 0.5f;
			prmRange = Mathf.Round(prmRange*10) * 0.1f;
			float prmLife = info.circle_last_time;
			uint prmPrice = info.reuse_cost;

			var effectTimeName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.EffectTimeName);
			var effectTimeLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.EffectTimeLabel, prmEffectTime);
			
			var rangeName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.RangeName);
			var rangeLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.RangeLabel, prmRange);

			var lifeName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.LifeName);
			var lifeLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.LifeLabel, prmLife);

			var reusePriceName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.ReusePriceName);
			var reusePriceLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.ReusePriceLabel, prmPrice);
			
			// Rows appear in this order: effect time, range, lifetime, reuse cost.
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(effectTimeName, prmEffectTime, effectTimeLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(rangeName, prmRange, rangeLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(lifeName, prmLife, lifeLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(reusePriceName, (float)prmPrice, reusePriceLabel),
			};
			helper.SetParameters(descs);
			
			return helper;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.SlowMine;
		}
		
		private enum DefensesInfoParam
		{
			EffectTimeName	=3,
			EffectTimeLabel	=4,
			RangeName		=5,
			RangeLabel		=6,
			LifeName		=7,
			LifeLabel		=8,
			ReusePriceName	=9,
			ReusePriceLabel	=10,
		}
	}

	#endregion

	#region 試練の印
	
	/// <summary>
	/// Shows durability, power-up rate and reuse cost, followed by a message list that depends on
	/// the level's monster flags.
	/// </summary>
	private class GrowthSynbolLayout : CommonLayout
	{
		public GrowthSynbolLayout()
		{ }
		
		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}
			
			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}
			
			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}

			// ｽﾃｰﾀｽ	
			uint prmDurability = info.durability;
			// effect_coefficient is scaled by 100 for both the row and the label, so 0.2 gives 20.
			float prmPowerUpRate = info.effect_coefficient * 100.0f;
			uint prmReusePrice = info.reuse_cost;

			var hpName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpName);
			// Durability is printed with this layout's HP keys.
			var hpLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.HpLabel, prmDurability);

			var powerUpRateName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.PowerUpRateName);
			var powerUpRateLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.PowerUpRateLabel, prmPowerUpRate);

			var reusePriceName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.ReusePriceName);
			var reusePriceLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.ReusePriceLabel, prmReusePrice);
			
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(hpName, (float)prmDurability, hpLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(powerUpRateName, prmPowerUpRate, powerUpRateLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(reusePriceName, (float)prmReusePrice, reusePriceLabel),
			};
			helper.SetParameters(descs);

			// 説明を取得する
			List<string> messageList = new List<string>();

			// 接近時に強化
			messageList.Add(GetLocalizeDefensesInfoText((int)DefensesInfoParam.PowerUp));

			// 攻撃力強化
			if (info.monster_atk_flag)
			{
				messageList.Add(GetLocalizeDefensesInfoText((int)DefensesInfoParam.PowerUpAttack));
			}

			// 防御力強化
			if (info.monster_def_flag)
			{
				messageList.Add(GetLocalizeDefensesInfoText((int)DefensesInfoParam.PowerUpDefence));
			}

			// 属性強化
			if (info.monster_attr_flag)
			{
				messageList.Add(GetLocalizeDefensesInfoText((int)DefensesInfoParam.PowerUpAttribute));
			}

			// The message list always starts with the general power-up text. It then adds the
			// attack, defence and attribute texts, in that fixed order, for each flag that is set;
			// with no flags set, only the first line is shown.
			helper.SetMessage(messageList.ToArray());

			return helper;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.GrowthSymbol;
		}
		
		private enum DefensesInfoParam
		{
			HpName				=3,
			HpLabel				=4,
			PowerUpRateName		=5,
			PowerUpRateLabel	=6,
			ReusePriceName		=7,
			ReusePriceLabel		=8,
			PowerUp				=9,
			PowerUpAttack		=10,
			PowerUpDefence		=11,
			PowerUpAttribute	=12,
		}
	}
	
	#endregion

	#region 天眼の欠片
	
	/// <summary>
	/// Shows effect time and reuse cost.
	/// </summary>
	private class SpyEyeLayout : CommonLayout
	{
		public SpyEyeLayout()
		{ }
		
		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}
			
			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}
			
			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}

			// ｽﾃｰﾀｽ	
			float prmEffectTime = info.effect_last_time;
			uint prmReusePrice = info.reuse_cost;

			var effectTimeName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.EffectTimeName);
			var effectTimeLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.EffectTimeLabel, prmEffectTime);

			// The value shown is reuse_cost, printed through the RecyclePrice keys.
			var reusePriceName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.RecyclePriceName);
			var reusePriceLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.RecyclePriceLabel, prmReusePrice);
			
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(effectTimeName, prmEffectTime, effectTimeLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(reusePriceName, (float)prmReusePrice, reusePriceLabel),
			};
			helper.SetParameters(descs);
			
			return helper;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.SpyEye;
		}
		
		private enum DefensesInfoParam
		{
			EffectTimeName		=3,
			EffectTimeLabel		=4,
			RecyclePriceName	=5,
			RecyclePriceLabel	=6,
		}
	}

	#endregion

	#region 静寂の鎖
	
	/// <summary>
	/// Same rows and same radius rounding as SlowMine, read under the SilentChain key prefix.
	/// </summary>
	private class SlientChainLayout : CommonLayout
	{
		public SlientChainLayout()
		{ }
		
		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}
			
			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}
			
			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}

			// ｽﾃｰﾀｽ	
			float prmEffectTime = info.effect_last_time;
			// Halved and rounded to one decimal as in SlowMine, so a radius of 3 gives 1.5.
			float prmRange = info.radius * 0.5f;
			prmRange = Mathf.Round(prmRange*10) * 0.1f;
			float prmLife = info.circle_last_time;
			uint prmPrice = info.reuse_cost;
			
			var effectTimeName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.EffectTimeName);
			var effectTimeLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.EffectTimeLabel, prmEffectTime);
			
			var rangeName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.RangeName);
			var rangeLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.RangeLabel, prmRange);
			
			var lifeName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.LifeName);
			var lifeLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.LifeLabel, prmLife);
			
			var reusePriceName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.ReusePriceName);
			var reusePriceLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.ReusePriceLabel, prmPrice);
			
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(effectTimeName, prmEffectTime, effectTimeLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(rangeName, prmRange, rangeLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(lifeName, prmLife, lifeLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(reusePriceName, (float)prmPrice, reusePriceLabel),
			};
			helper.SetParameters(descs);
			
			return helper;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.SilentChain;
		}
		
		private enum DefensesInfoParam
		{
			EffectTimeName	=3,
			EffectTimeLabel	=4,
			RangeName		=5,
			RangeLabel		=6,
			LifeName		=7,
			LifeLabel		=8,
			ReusePriceName	=9,
			ReusePriceLabel	=10,
		}
	}

	#endregion

	#region 落雷の罠
	
	/// <summary>
	/// Shows damage rate, thunder count and reuse cost, with no HP row.
	/// </summary>
	private class LightningTrapLayout : CommonLayout
	{
		public LightningTrapLayout()
		{ }
		
		public override DefenceInfoDialogContainerHelper Set(GameObject dialog, DefensiveUnitPreview preview, LogicUnit unit)
		{
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}
			
			var helper = base.Set(dialog, preview, unit);
			if (null == dialog ||
			    preview == null ||
			    unit == null)				
			{
				return null;
			}
			
			if (null == WorkerMasterData.instance)
			{
				return null;
			}
			
			if (WorkerMasterData.instance.buildingMaster == null)
			{
				return null;
			}
			
			BuildingMaster master = null;
			if (!WorkerMasterData.instance.buildingMaster.TryGetValue(unit.unitType, out master) ||
			    master == null)
			{
				return null;
			}
			
			BuildingLevelInfo info = master.GetLevelInfo((uint)unit.level);
			if (info == null)
			{
				return null;
			}

			// ｽﾃｰﾀｽ	
			float prmDamageRate = info.damage * 100.0f;
			uint prmAttackCount = info.thunder_num;
			uint prmReusePrice = info.reuse_cost;
			
			var damageRateName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.DamageRateName);
			var damageRateLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.DamageRateLabel, prmDamageRate);
			
			var attackCountName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AttackCountName);
			var attackCountLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.AttackCountLabel, prmAttackCount);
			
			var reusePriceName = GetLocalizeDefensesInfoText((int)DefensesInfoParam.ReusePriceName);
			var reusePriceLabel = GetLocalizeDefensesInfoText((int)DefensesInfoParam.ReusePriceLabel, prmReusePrice);
			
			DefenceDialogContainerHelperBase.ParameterDesc[] descs = {
				new DefenceDialogContainerHelperBase.ParameterDesc(damageRateName, prmDamageRate, damageRateLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(attackCountName, (float)prmAttackCount, attackCountLabel),
				new DefenceDialogContainerHelperBase.ParameterDesc(reusePriceName, (float)prmReusePrice, reusePriceLabel),
			};
			helper.SetParameters(descs);
			
			return helper;
		}
		
		public override LayoutType GetLayoutType()
		{
			return LayoutType.LightningTrap;
		}
		
		/// <summary>
		/// Numbered 3 to 8 in row order, after the common Name and Info.
		/// </summary>
		private enum DefensesInfoParam
		{
			DamageRateName		=3,
			DamageRateLabel		=4,
			AttackCountName		=5,
			AttackCountLabel	=6,
			ReusePriceName		=7,
			ReusePriceLabel		=8,
		}
	}

	#endregion
	#endregion

}
