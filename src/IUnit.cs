using UnityEngine;
using TALDAREN;

/// <summary>
/// A placed unit as the effects on it see it: its kind, level, transform and how full its
/// storage is.
/// </summary>
public interface IUnit
{
	int unitType { get; }

	int level { get; }

	Transform unitTransform { get; }

	float GetStockCapacityRatio(ResourceType resourceType);
}
