namespace TALDAREN
{
	/// <summary>
	/// Why a unit can't be placed at a grid cell (Unit.CanPlaceUnit). Null means it can.
	/// </summary>
	public enum PlaceUnitError
	{
		Null = 0,
		NotFreeLogicGrid,	// 論理グリッドに配置不可
		StartFloorCantSet,	// 開始地点フロアには配置不可
		FloorCostOver,		// フロア配置コスト上限
		FenceOverrap,		// 他のユニットと重なる
	}
}
