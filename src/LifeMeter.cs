/*
 * Drives an HP gauge: whenever HP changes, the HP to max HP ratio sets the fill, with low but
 * living values raised to a minimum shown rate. Units other than Mine start hidden and, once
 * Complate has been called, reappear on each HP change, stay fully visible for three seconds, then
 * fade out over half a second.
 */
using UnityEngine;
using UnityEngine.UI;
using TALDAREN;

public class LifeMeter : MonoBehaviour {

	/// <summary>
	/// Seconds the gauge stays fully visible after an HP change.
	/// </summary>
	const float AlphaTimer = 3.0f;
	/// <summary>
	/// Seconds the fade from full to zero alpha takes.
	/// </summary>
	const float AlphaFadeTimer = 0.5f;

	public CharacterStatus status;
	/// <summary>
	/// ゲージ本体
	/// </summary>
	Image amount;

	public Sprite dyingHpBarSprite = null;
	bool hpBarState = false;	//false：通常状態		true：危険状態
	
	/// <summary>
	/// ゲージ初期状態
	/// </summary>
	Sprite defaultHpBarSprite;

	/// <summary>
	/// 前フレームのHP記憶
	/// </summary>
	int prevFrameHP = 0;


	Image backGroundImage;
	Color imageColor;
	float alphaTimer;
	float alphaFadeTimer;
	bool isAlphaAnimEnabled;
	bool setUpComplate;



	// Use this for initialization
	void Start () {
		amount = this.gameObject.transform.FindChild( "Fill Area" ).GetComponentInChildren<Image>();
		if( amount != null && status != null )
		{
			amount.fillAmount = 1f;
			defaultHpBarSprite = amount.sprite;
			// Starting from max HP means the first Update changes the gauge only when HP already
			// differs from max.
			prevFrameHP = status._np_MaxHP;
		}
		backGroundImage = Utility.FindComponentAll<Image>(gameObject, "Background");
		imageColor = new Color(1f, 1f, 1f, 0f);

		//味方、敵はフェードを行うので最初は見えないように
		if (status.isType != CommonDefine.UnitType.Mine)
		{
			amount.color = imageColor;
			backGroundImage.color = imageColor;
			
			// alphaFadeTimer is still 0 here, so the alpha is 0 and the gauge starts invisible.
			SetAlpha();
		}

	
	}
	
	// Update is called once per frame
	void Update () {
		if( status != null && status._np_MaxHP != 0 && amount != null && prevFrameHP != status._np_HP )
		{

			float ratio = (float)status._np_HP / (float)status._np_MaxHP;

			// Keeps low HP visible: with MaxHP 200, HP 10 and a gaugeRemainHpRate of 0.1, the
			// ratio 0.05 is shown as 0.1; zero HP and Institution units keep the exact ratio.
			if (ratio > 0f && ratio <= BattleParams.instance.gaugeRemainHpRate && status.isType != CommonDefine.UnitType.Institution)
			{
				//復活スキルの有無で処理を変える
				if (status.isType == CommonDefine.UnitType.Enemy && status._np_HP == 1 && status._resurrectionFlag)
				{
					// An enemy at 1 HP with the resurrection flag shows an empty gauge instead.
					ratio = 0;
				}
				else ratio = BattleParams.instance.gaugeRemainHpRate;
			}

			amount.fillAmount = ratio;
			prevFrameHP = status._np_HP;

			// Before Complate, HP changes update the fill but do not show the gauge.
			if (setUpComplate)
			{
				alphaTimer = AlphaTimer;
				isAlphaAnimEnabled = true;
			}

		}

		//アルファ値アニメーション
		if (status.isType != CommonDefine.UnitType.Mine && isAlphaAnimEnabled)
		{
			UpdateAlpha();
		}
	}


	/// <summary>
	/// 色を変更する
	/// </summary>
	/// <param name="color"></param>
	public void ChangeColor( Color color )
	{
		// For units other than Mine, SetAlpha later replaces this color with white at the current
		// fade alpha.
		if( amount != null )
		{
			amount.color = color;
		} else
		{
			amount = this.gameObject.transform.FindChild( "Fill Area" ).GetComponentInChildren<Image>();
			if( amount != null )
			{
				amount.color = color;
			}
		}
	}

	public void ChangeImage( Sprite sprite )
	{
		if( amount != null )
		{
			amount.sprite = sprite;
		} else
		{
			amount = this.gameObject.transform.FindChild( "Fill Area" ).GetComponentInChildren<Image>();
			if( amount != null )
			{
				amount.sprite = sprite;
			}
		}
	}

	/// <summary>
	/// ダメージゲージ用スプライトの設定
	/// </summary>
	/// <param name="sprite"></param>
	public void SetDyingHpBarSprite( Sprite sprite )
	{
		this.dyingHpBarSprite = sprite;
	}

	/// <summary>
	/// アルファ値アニメーション
	/// </summary>
	private void UpdateAlpha()
	{
		// While alphaTimer runs, the fade timer is held full; afterwards alpha follows the fade
		// timer, so 0.25 seconds into the fade gives 0.5.
		alphaTimer = Mathf.Max(0, alphaTimer - Time.deltaTime);
		if (alphaTimer <= 0)
		{
			alphaFadeTimer = Mathf.Max(0, alphaFadeTimer - Time.deltaTime);
			if (alphaFadeTimer <= 0)
			{
				isAlphaAnimEnabled = false;
			}
			SetAlpha();
		}
		else
		{
			//止まるまで常に見えるように
			alphaFadeTimer = AlphaFadeTimer;

			SetAlpha();
		}
	}

	private void SetAlpha()
	{
		// Alpha is the remaining share of the fade time, from 1 down to 0.
		var a = alphaFadeTimer / AlphaFadeTimer;
		imageColor.a = a;

		backGroundImage.color = imageColor;
		amount.color = imageColor;
	}

	public void Complate()
	{
		setUpComplate = true;
	}

}
