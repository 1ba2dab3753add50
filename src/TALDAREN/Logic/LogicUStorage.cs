/*
 * Holds the storage capacity for a single resource type. The capacity is read from the unit's info
 * cache on RefreshStatus and on level-up. GetCapacity reports it only for the matching type and 0
 * for any other type.
 */
using System.Collections.Generic;
namespace TALDAREN.Logic
{
public class LogicUStorage : LogicUnit {

	private ResourceType resourceType;
	/// <summary>
	/// Private so that every storage is built with a resource type.
	/// </summary>
	private LogicUStorage(){}
	
	public LogicUStorage(ResourceType resourceType)
	{
		this.resourceType = resourceType;
	}

	public override void OnGetInfo()
	{
		// Hands this storage's resource type to BuiltUnitChecker for distribution.
		SingletonMonoBehaviour<BuiltUnitChecker>.instance.DistributionResource( resourceType );
	}

	private long	capacity;

	public override void RefreshStatus()
	{
		capacity = this.unitInfoCache.resourceCapacity;
	}

	public override long GetCapacity(ResourceType resourceType){
	
		if(this.resourceType == resourceType)
		{
			return this.capacity;
		}
		return 0;
	}
	
	protected override void LevelUpEvent(long time)
	{
		this.capacity = this.unitInfoCache.resourceCapacity;
	}
	
	protected override void UpgradeEvent(long time)
	{
		base.UpgradeEvent(time);
	}
	
	public override int[] GetActiveMenu(int modeNo)
	{
		switch(modeNo)
		{
			case 0:
				List<int> menus = new List<int>();
				menus.Add(0); //戻るボタン
				
				switch(this.status)
				{
				case LogicUnitStatus.UnderConstruction:
				case LogicUnitStatus.Upgrading:
					menus.Add(5); //レベルアップボタン
					menus.Add(6); //クルーベンツボタン
					break;
				default:
					menus.Add(1); //移動ボタン
					break;
				}
				return menus.ToArray();
		}
		return GetDefaultActiveMenus(modeNo);
	}
}
}	// namespace TALDAREN.Logic
