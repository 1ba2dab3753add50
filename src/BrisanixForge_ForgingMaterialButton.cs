/*
 * Builds and updates one forge material button that shows owned versus required material count,
 * training cost, cost icon, training time and the material sprite. Create loads the prefab,
 * attaches this component, assigns desc, refreshes and then reparents it, and Start refreshes once
 * more. Refresh looks up most of its widgets again itself, but the disable sprite comes only from
 * Awake.
 */
using UnityEngine;
using TALDAREN;

public class BrisanixForge_ForgingMaterialButton : MonoBehaviour
{
	/// <summary>
	/// Must be set before Refresh runs, because every label, color and sprite is read from it.
	/// </summary>
	public ForgingMaterialDesc desc;

	UILabel compTrainingTimeLabel;
	UILabel compTrainingCostLabel;
	
	// 필요수량
	UILabel compRequiredNumLabel;

	UISprite compTrainingCostTypeSprite;

	UISprite materialIconSprite;

	UIButton compButton;

	UISprite compDisableSprite;

	void Awake()
	{
		compButton = GetComponent<UIButton>();

		compButton.useGrayMode = true;
		compButton.isAllWidgetTarget = true;

		compTrainingTimeLabel = gameObject.GetComponentDeep<UILabel>("ForgingMaterialTrainingTimeLabel");
		compTrainingCostLabel = gameObject.GetComponentDeep<UILabel>("ForgingMaterialTrainingCostLabel");
		compRequiredNumLabel = gameObject.GetComponentDeep<UILabel>("ForgingMaterialRequiredNumLabel");
		compTrainingCostTypeSprite = gameObject.GetComponentDeep<UISprite>("ForgingMaterialTrainingCostTypeSprite");
		compDisableSprite = gameObject.GetComponentDeep<UISprite>("DisableSprite");
	}

	void Start()
	{
		Refresh();
	}

	/// <summary>
	/// Refresh runs here before the instance is moved under parent, so the button already shows its
	/// data when it is attached.
	/// </summary>
	public static BrisanixForge_ForgingMaterialButton Create(ForgingMaterialDesc desc, GameObject parent)
	{
		GameObject prefab = Resources.Load("Prefabs/UI/Forge/BrisanixForge_ForgingMaterialButton") as GameObject;
		GameObject instance = GameObject.Instantiate(prefab) as GameObject;
		BrisanixForge_ForgingMaterialButton comp = instance.AddComponent<BrisanixForge_ForgingMaterialButton>();

		comp.desc = desc;
		comp.Refresh();
		NGUIBridge.ChangeParent(parent, instance);

		return comp;
	}

	public void Refresh()
	{
		compButton = GetComponent<UIButton>();
		compTrainingTimeLabel = gameObject.GetComponentDeep<UILabel>("ForgingMaterialTrainingTimeLabel");
		compTrainingCostLabel = gameObject.GetComponentDeep<UILabel>("ForgingMaterialTrainingCostLabel");
		compRequiredNumLabel = gameObject.GetComponentDeep<UILabel>("ForgingMaterialRequiredNumLabel");
		compTrainingCostTypeSprite = gameObject.GetComponentDeep<UISprite>("ForgingMaterialTrainingCostTypeSprite");

		// 필요수량 글씨 색 설정
		if (desc.training_required_num > desc.num)
		{
			// Red means a shortage. For example, owning 2 with 3 required gives red, and equal
			// counts give white.
			compButton.ChangeColor(compRequiredNumLabel, Color.red);
		}
		else
		{
			compButton.ChangeColor(compRequiredNumLabel, Color.white);
		}

		// 필요수량
		compRequiredNumLabel.text = LocalizeManager.Get("Forging_001_005", new System.Collections.ArrayList() { desc.num, desc.training_required_num });
		
		// 훈련비용 타입 이미지
		compTrainingCostTypeSprite.spriteName = Singleton<TALDAREN.Logic.LogicResource>.instance.GetResourceSpriteName(ResourceType.Gold); // 무조건 골드 
		
		// 훈련비용 색 설정
		Color trainingCostColor = Color.white;
		// The label turns red when the player cannot afford training_cost in gold.
		if (!Singleton<TALDAREN.Logic.LogicResource>.instance.HasResource(new Cost(ResourceType.Gold, desc.training_cost)))
		{
			trainingCostColor = Color.red;
		}
		compButton.ChangeColor(compTrainingCostLabel, trainingCostColor);

		// 훈련비용
		compTrainingCostLabel.text = desc.training_cost.ToString();
		// This replaces the gold icon set earlier, so the icon shown follows training_cost_type
		// even though the affordability check uses gold.
		compTrainingCostTypeSprite.spriteName = Singleton<TALDAREN.Logic.LogicResource>.instance.GetResourceSpriteName(desc.training_cost_type);

		// The raw time is adjusted by the forge manager's current unit before Clock formats it.
		int trainingTime = BrisanixForgeManager.instance.currentUnit.GetTrainingTime(desc.training_time);
		compTrainingTimeLabel.text = Clock.instance.ConvertShieldFormatText(trainingTime);

		// 대표 스프라이트
		compButton.normalSprite = desc.sprite_name;

		// This passes false when num is 0 and true otherwise.
		compButton.ChangeGrayMode(desc.num == 0 ? false : true);
		// The disable overlay is hidden on every refresh.
		compDisableSprite.gameObject.SetActive(false);
		compButton.UpdateColor(true);
	}
}
