/*
 * Shows a resource amount in a UILabel using localized formats. Gems always count toward the
 * player's total gems. Gold, mana and dark mana count toward their stock when the value type is
 * CounterUp, and otherwise show the capacity once as static text. The counting uses the same
 * per-frame stepping as BrisanixCommon_ResourceBar.
 */
using UnityEngine;
using System;
using TALDAREN;
using TALDAREN.Logic;

namespace TALDAREN
{
	[RequireComponent(typeof(UILabel))]
	public class BrisanixCommon_ResourceValueLabel : BrisanixCommon_ResourceInfoBase
	{
		private UILabel compLabel = null;
		private long targetCount = 0;
		private long deltaCount = 0;
		/// <summary>
		/// Set to -1 so that the first value snaps rather than counting up from zero.
		/// </summary>
		private long currentCount = -1;
		private float countSpeed = 1;
		private bool isActive = true;

		protected new void Awake()
		{
			base.Awake();
			compLabel = GetComponent<UILabel>();
		}




		public override void RefreshView()
		{
			// Resource types without a case leave the label unchanged.
			switch (desc.type)
			{
			case ResourceType.Gem:
				LogicPlayerData player = LogicDataBase.instance.GetPlayerData();
				this.CalcCount(player.GetGem(GemType.Total));
				break;

			case ResourceType.Gold:

				if (desc.valueType == BrisanixResourceValueType.CounterUp)
				{
					CalcCount(LogicResource.instance.GetStock(type));
				}
				else
				{
					compLabel.text = LocalizeManager.Get("CastleMenu_001_004", LogicResource.instance.GetCapacity(type));
				}
				break;

			case ResourceType.Mana:
			case ResourceType.DarkMana:

				if (desc.valueType == BrisanixResourceValueType.CounterUp)
				{
					CalcCount(LogicResource.instance.GetStock(type));
				}
				else
				{
					compLabel.text = LocalizeManager.Get("CastleMenu_001_006", LogicResource.instance.GetCapacity(type));
				}
				break;
			}
		}

		void CalcCount(long newCount)
		{
			this.targetCount = newCount;
			if (this.currentCount == this.targetCount)
			{
				return;
			}
			
			if (this.currentCount < 0 ||
			    this.animationType == BrisanixResourceValueCounter.NoCounter)
			{
				this.currentCount = this.targetCount;
				this.UpdateLabel();
			}
			else
			{
				this.deltaCount = this.targetCount - this.currentCount;
				this.isActive = true;
			}
		}

		void Update()
		{
			// Capacity labels are written once in RefreshView, so per-frame counting runs only for
			// gems and CounterUp labels.
			if (desc.type != ResourceType.Gem &&
			    desc.valueType != BrisanixResourceValueType.CounterUp)
			{
				return;
			}

			if (isActive == false) return;
			
			// For example, going from 100 to 40 gives a delta of -60, which at 30 fps is -2 per
			// frame. Smaller steps are clamped to -1.
			float step = deltaCount * Time.deltaTime * countSpeed;
			if (deltaCount > 0)
			{
				if (step < 1) step = 1;
				currentCount += Convert.ToInt64(step);
				if (currentCount > targetCount)
				{
					currentCount = targetCount;
					isActive = false;
				}
			}
			else
			{
				if (step > -1) step = -1;
				currentCount += Convert.ToInt64(step);
				if (currentCount < targetCount)
				{
					currentCount = targetCount;
					isActive = false;
				}
			}
			
			this.UpdateLabel();
		}

		/// <summary>
		/// Each resource type has its own localized format for the count.
		/// </summary>
		void UpdateLabel()
		{
			switch (desc.type)
			{
			case ResourceType.Gem:
				compLabel.text = LocalizeManager.Get("CastleMenu_001_003", this.currentCount);
				break;
			case ResourceType.Gold:
				compLabel.text = LocalizeManager.Get("CastleMenu_001_005", this.currentCount);
				break;
			case ResourceType.Mana:
			case ResourceType.DarkMana:
				compLabel.text = LocalizeManager.Get("CastleMenu_001_007", this.currentCount);
				break;
			}
		}
	}
}
