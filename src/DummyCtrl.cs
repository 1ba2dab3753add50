/*
 * Networked dummy placed by a player's skill. After receiving its level, lifetime, damage boost
 * and interval, it counts time each frame, repeatedly spawning an explosion effect that carries
 * the placer's skill, switching to a blinking effect shortly before expiry and destroying itself
 * at the end. It registers on its floor with BattleSceneCtrl in Start and unregisters in
 * OnDestroy. Only the owning photon view keeps attack areas active and reports skill use on the
 * placer's status.
 */
using UnityEngine;

public class DummyCtrl : ActorCtrl 
{
	/// <summary>
	/// Seconds before expiry at which blinking starts.
	/// </summary>
	private const float DummyBlinkingTime = 2.0f;			//点滅エフェクトが出るまでの時間
	/// <summary>
	/// Levels below this use explosionEffects[0]; this level and above use explosionEffects[1].
	/// </summary>
	private const int ChangeDummyExplosionLevel = 3;		//ダミーが大きくなるレベル

    public GameObject[] explosionEffects;
    public GameObject blinkingEffect;                       //点滅エフェクト

    /// <summary>
    /// Lifetime in seconds; while it is not positive, Update does nothing.
    /// </summary>
    private float destroyTimer;                             //消滅までの時間
    private int floorID;                                    //床ID
    private float timer;                                    //時間が消滅タイマー
    private int listIndex;                                  //登録されているリストの番号
    private int level;                                      //装飾玉のレベル
    private bool isBlinking;                                //点滅しているか
    private bool isExplosion;                               //ダメージを与えているか

    private GameObject blinkingEffectObject;                //点滅エフェクトのゲームオブジェクト

	private CharacterStatus.Skill skill;					//スキル情報
	private float atkTimeCount;								//ダメージを与えるまでの時間
	private float atkTime;									//ダメージを与える間隔
	private float damageBoost;								//ダメージ強化率

	private CharacterStatus rootStatus;						//スキル発動者の情報


    protected override void Awake()
    {
        // Only the status is fetched here; the base Awake is not called.
        status = GetComponent<CharacterStatus>();
    }

    protected override void Start() 
    {
		NetworkInit ();
		ChangeState ("Waiting");

		floorID = GameInfoBrisanix.instance.SearchFloorID(gameObject);
		// A listIndex of -1 means registration was refused, so the dummy is destroyed at once.
		listIndex = BattleSceneCtrl.instance.AddDummy (floorID ,gameObject);
		startFloorID = floorID;

		if (listIndex == -1) {
			DestroyDummy();
		}

		//スキルを発動しているか
		if (photonView.isMine && rootStatus != null) {
			rootStatus.remoteSkillUsing = true;
		}
	}

	protected override void NetworkInit(){
		if (photonView.instantiationData != null && photonView.instantiationData.Length >= 1)
		{
			// The instantiation data is read in order: level, lifetime, damage boost, attack
			// interval.
			SetDummyInfo(
				System.Convert.ToInt32(photonView.instantiationData.GetValue(0)),
				System.Convert.ToSingle(photonView.instantiationData.GetValue(1)),
				System.Convert.ToSingle(photonView.instantiationData.GetValue(2)),
				System.Convert.ToSingle(photonView.instantiationData.GetValue(3))
			);
		}
	}

    void OnDestroy()
    {
		BattleSceneCtrl.instance.RemoveDummy (floorID, gameObject);
    }

	void Update()
	{
        if (destroyTimer > 0)
        {
            timer += Time.deltaTime;
			atkTimeCount += Time.deltaTime;

			//消滅するまでの時間が一定以下になったら、点滅のエフェクトを出す
            if (isBlinking == false && (destroyTimer - timer) < DummyBlinkingTime)
            {
                ChangeEffect();
                isBlinking = true;
            }

			//ダメージ付きの爆弾を破裂させる
			if (atkTimeCount > atkTime)
			{
				// Resetting to zero drops any overshoot. Example: a 1 s interval with 0.3 s frames
				// fires at 1.2 s, and the next count starts from 0.
				atkTimeCount = 0;
				ExplosionDummy();
			}

			//消滅タイマーが一定時間を超えたら消滅する
            if (timer > destroyTimer)
            {
                DestroyDummy();
            }
        }

    }

	/// <summary>
	/// エフェクトを点滅時のモーションに変更する
	/// </summary>
    public void ChangeEffect()
    {
        // Hides every child renderer that exists now; the blinking effect is parented afterwards,
        // so it stays visible.
        Renderer[] rs = GetComponentsInChildren<Renderer>();

        foreach (Renderer r in rs)
        {
            r.enabled = false;
        }

        blinkingEffectObject = Instantiate(blinkingEffect, Vector3.zero, Quaternion.identity);
        blinkingEffectObject.transform.SetParent(transform);
        blinkingEffectObject.transform.localPosition = Vector3.zero;
    }

	/// <summary>
	/// ダミーリストに送る値を渡す
	/// </summary>
	/// <param name="lv">装飾玉のレベル</param>
	/// <param name="destroyTime">装飾玉の破壊時間</param>
	/// <param name="damageBoost">ダメージ加算率</param>
	/// <param name="attackInterval">ダメージを与える間隔</param>
	public void SetDummyInfo(int lv, float destroyTime, float damageBoost, float attackInterval)
    {
        this.destroyTimer = destroyTime;
        level = lv;
		this.damageBoost = damageBoost;
		atkTime = attackInterval;
    }

	void DestroyDummy()
	{
		if (photonView.isMine)
		{
			// Only the owner destroys the networked object; other copies only remove their
			// blinking effect.
			RPCManager.Destroy(gameObject);

			//スキルを発動をやめたことを報告
			if (rootStatus != null)
			{
				rootStatus.remoteSkillUsing = false;
			}
		}

		if (blinkingEffectObject != null)
		{
			Destroy(blinkingEffectObject);
		}
	}

	void ExplosionDummy()
	{
		//装飾玉がLv3以上か
		if (level >= ChangeDummyExplosionLevel)
		{
			var ef = Instantiate(explosionEffects[1], Vector3.zero, Quaternion.identity);
			if (ef)
			{
				// Parenting at the local origin makes the effect follow the dummy.
				ef.transform.parent = this.transform;
				ef.transform.localPosition = Vector3.zero;

				AttackArea attackArea = ef.GetComponentInChildren<AttackArea>();

				if (attackArea != null)
				{
					// Remote copies disable the attack area, so only the owner's copy carries the
					// skill.
					if (!photonView.isMine)
					{
						attackArea.enabled = false;
					}
					else
					{
						attackArea.SetSkill(this.skill);
					}
				}

                BattleSEPlayer.instance.SETryPlay(1407, ef.transform.position);
			}
		}
		else
		{
			var ef = Instantiate(explosionEffects[0], Vector3.zero, Quaternion.identity);
			if (ef)
			{
				ef.transform.parent = this.transform;
				ef.transform.localPosition = Vector3.zero;

				AttackArea attackArea = ef.GetComponentInChildren<AttackArea>();

				if (attackArea != null)
				{
					if (!photonView.isMine)
					{
						attackArea.enabled = false;
					}
					else
					{
						attackArea.SetSkill(this.skill);
					}
				}

                BattleSEPlayer.instance.SETryPlay(1406, ef.transform.position);
			}
		}
	}

	void WaitingInit() { }

	void Waiting() { }

	/// <summary>
	/// ダミーを置いたプレイヤーのスキル情報を設定する
	/// </summary>
	/// <param name="skill">使用したスキル</param>
	public void SetSkillInfo(CharacterStatus.Skill skill)
	{
		this.skill = skill;
	}

	/// <summary>
	/// ダミーを置いたプレイヤーステータスを代入します
	/// </summary>
	/// <param name="status">代入するステータス</param>
	public void SetRootStatus(CharacterStatus status)
	{
		rootStatus = status;
		// The dummy takes the placer's power.
		this.status._Power = rootStatus._Power;
	}
}
