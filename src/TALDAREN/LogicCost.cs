/*
 * Prices resources and remaining time in gems and moves value between the player's resource stock
 * and gem balance. The shortage and pay helpers read and debit LogicResource, with gems handled
 * through the player data. The exchange helpers convert a resource amount to gems with
 * GemCostCalculator, which interpolates along per-resource price tables. A static flag on the
 * calculator makes every gem price zero.
 */
using System;
using UnityEngine;
using TALDAREN.Logic;

namespace TALDAREN
{
	public class LogicCost : Singleton<LogicCost>
	{
		#region SERVER
		public static long GetShortage(Cost cost)
		{
			return GetShortage(cost.type, cost.value);
		}
		
		public static long GetShortage(ResourceType resourceType, long value)
		{
			long stock = Singleton<LogicResource>.instance.GetStock(resourceType);
			// A negative difference is the missing amount: stock 300 against a cost of 500 gives
			// 200, while stock 800 gives 0.
			long shortage = stock - value;
			if(shortage >= 0)
			{
				shortage = 0;
			}
			else
			{
				shortage = Math.Abs(shortage);
			}
			
			return shortage;
		}
		
		public static ShortageInfo GetShortageInfo(Cost cost)
		{
			long shortage = GetShortage(cost.type, cost.value);
			long gem = GetGemForExchange(cost.type, shortage);
			return new ShortageInfo{type = cost.type, value = shortage, needGem = gem};
		}
		
		public static bool Pay(Cost cost)
		{
			return Pay(cost.type, cost.value);
		}
		
		public static bool Pay(ResourceType resourceType, long cost)
		{
			// Nothing is debited when the stock check fails, and the call returns false.
			if(Singleton<LogicResource>.instance.HasResource(resourceType, cost))
			{
				switch (resourceType) 
				{				
				// Gems are paid from the player data, and every other type is paid through
				// LogicResource.
				case ResourceType.Gem:
					LogicPlayerData playerData = LogicDataBase.instance.GetPlayerData();
					playerData.PayGem(cost);
					break;
				default:
					Singleton<LogicResource>.instance.Pay(resourceType, cost);
					break;
				}				
				return true;	
			}
			return false;
		}
		
		public static long GetGemForExchange(Cost cost)
		{
			return GetGemForExchange(cost.type, cost.value);
		}

		public static long GetGemForExchange(ResourceType type, long resourceValue)
		{
			// Gold is the starting table, so any resource type other than Mana and DarkMana is
			// priced as gold.
			GemCostCalculator.TableType tableType = GemCostCalculator.TableType.Gold;
			switch(type)
			{
				case ResourceType.Gold:
					tableType = GemCostCalculator.TableType.Gold;
					break;
				case ResourceType.Mana:
					tableType = GemCostCalculator.TableType.Mana;
					break;
				case ResourceType.DarkMana:
					tableType = GemCostCalculator.TableType.Darkmana;
					break;
			}
			
			return GemCostCalculator.Get(tableType, resourceValue);
		}
		
		public static long GetNeedGemForQuickFinish(LogicUnit unit)
		{
			// Work with less remaining time than the free threshold finishes at no gem cost.
			if(unit.GetRemainTime(Clock.instance.GetTime()) < (long)Worker.WorkerMasterData.instance.constants.build_upgrade_free_sec){
					return 0;
			}
			return GemCostCalculator.Get(GemCostCalculator.TableType.Time, unit.GetRemainTime(Clock.instance.GetTime()));
		}
		#endregion
		
		#region CLIENT
		public static bool Exchange(Cost cost)
		{
			return Exchange(cost.type, cost.value);
		}
		
		public static bool Exchange(ResourceType resourceType, long resourceValue)
		{
			LogicPlayerData playerData = LogicDataBase.instance.GetPlayerData();
			
			// The whole requested amount is priced, not just a shortage, and the exchange fails
			// without changes when the total gem balance is lower.
			long gem = GetGemForExchange(resourceType, resourceValue);
			
			if(gem > playerData.GetGem(GemType.Total))
				return false;

			playerData.PayGem(GetGemForExchange(resourceType, resourceValue));
			
			//Get resource.
			Singleton<LogicResource>.instance.Add(resourceType, resourceValue);
			return true;
		}
		#endregion	
	}
	
	public class ShortageInfo
	{
		public ResourceType type;
		public long value;
		public long needGem;
	}
	
	public class ExchangeInfo
	{
		public long payGem;
		public Cost getResource = new Cost();
	}

	public class Cost
	{
		public Cost()
		{
		}
		
		public Cost(ResourceType type, long value)
		{
			this.type = type;
			this.value = value;
		}
		
		public Cost(int type, long value)
		{
			this.type = (ResourceType)type;
			this.value = value;
		}
		
		public string spriteName
		{
			get
			{
				return Singleton<LogicResource>.instance.GetResourceSpriteName(type);
			}
		}
		
		public ResourceType type;
		public long value;
	}
	
	public class GemCostCalculator 
	{
		public enum TableType {
			 Gold = 0, Mana = 1, Darkmana = 2, Time = 3,
		}
		
		static double[,] goldTable = new double[,] {{100,1}, {1000,5}, {10000,25}, {100000, 125}, {1000000, 600}, {10000000, 3000}};
		static double[,] manaTable =     new double[,] {{100,1}, {1000,5}, {10000,25}, {100000, 125}, {1000000, 600}, {10000000, 3000}};
		static double[,] darkmanaTable = new double[,] {{1, 1}, {10, 5}, {100, 25}, {1000, 125}, {10000, 600}, {100000, 3000}};
		static double[,] timeTable =     new double[,] {{60,1}, {3600,20}, {24*3600,260}, {7*24*3600,1000}};
		
		/// <summary>
		/// While this is true, Get returns 0 for every table.
		/// </summary>
		public static bool forceFreeFlag = false;
	
		public static long Get(TableType type, long value)
		{
			if(forceFreeFlag)
				return 0;
			
			long gems=0;
			switch(type) {
				case TableType.Gold:
					gems = (long)Math.Round(Calculate(goldTable, value), MidpointRounding.AwayFromZero);
					break;
				case TableType.Mana:
					gems = (long)Math.Round(Calculate(manaTable, value), MidpointRounding.AwayFromZero);
					break;
				case TableType.Darkmana:
					gems = (long)Math.Round(Calculate(darkmanaTable, value), MidpointRounding.AwayFromZero);
					break;
				case TableType.Time:
					// Time prices are floored, while resource prices round half away from zero;
					// for example, 1800 seconds interpolates to about 10.34 and costs 10.
					gems = (long)Math.Floor(Calculate(timeTable, value));
					break;
			}
			return gems;
		}
		
		
		static double Calculate(double[,] table, double value)
		{
			if (value == 0) {
				return 0;
			}
					
			// Any nonzero value at or below the first threshold costs the first row's price, so 50
			// gold costs 1.
			if (value <= table[0,0]) {
				return table[0,1];
			}
			
	        // Rows are ascending thresholds, and the first row whose threshold reaches value
	        // brackets it. For example, 500 gold falls between 100 at 1 gem and 1000 at 5: 400 /
	        // (900/4) + 1 is about 2.78, which Get rounds to 3.
	        for (int i = 1; i < table.GetLength(0); i++) {
	            if (value <= table[i, 0]) {
					//Linear interpolation
					//(x−x1)/(x2−x1) = (y−y1)/(y2−y1)				
					return ((value - table[i-1,0])/((table[i,0]-table[i-1,0])/(table[i,1] - table[i-1,1])))+table[i-1,1];	                
	            }
	        }
			
			// Beyond the last row, the last threshold's price is added to the price of the excess,
			// recursively. For 15,000,000 gold, the excess 5,000,000 interpolates to about
			// 1666.67; adding 3000 gives about 4666.67, which rounds to 4667.
			double remainderPrice = Calculate(table, value - table[table.GetLength(0)-1,0]);
			double lastRowPrice = Calculate(table, table[table.GetLength(0)-1,0]);
			return remainderPrice + lastRowPrice;
		}
	}
}
