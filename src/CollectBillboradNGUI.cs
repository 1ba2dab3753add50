using UnityEngine;
using TALDAREN;

/// <summary>
/// Balloon over a resource generator with stock. It shows the resource's icon, greyed while the
/// player's storage is full, and a click selects the generator, which collects.
/// </summary>
public class CollectBillboradNGUI : BillboradNGUIBase
{
	public UISprite compCollectSprite;
	/// <summary>
	/// Gold collectable, gold not collectable, mana collectable, mana not collectable.
	/// </summary>
	public UISprite[] collectSprites;

	void Update()
	{
		// Removes the balloon once its source unit is destroyed.
		if (srcUnit == null)
		{
			Destroy(gameObject);
			return;
		}
	}

	public void Open(Unit unit, ResourceType resourceType, bool collectable, int gridX, int gridZ)
	{
		if (opened)
			return;
		srcUnit = unit;
		SetCollectStatus(resourceType, collectable);
		SetGridDepth(gridX, gridZ);
		opened = true;
	}

	public void SetCollectStatus(ResourceType resourceType, bool collectable)
	{
		if (compCollectSprite == null || collectSprites == null)
			return;
		int index = (resourceType == ResourceType.Mana ? 2 : 0) + (collectable ? 0 : 1);
		if (index >= collectSprites.Length || collectSprites[index] == null)
			return;
		compCollectSprite.atlas = collectSprites[index].atlas;
		compCollectSprite.spriteName = collectSprites[index].spriteName;
	}

	public void OnBallonClicked()
	{
		OnClick();
	}
}
