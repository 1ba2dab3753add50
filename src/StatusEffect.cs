/*
 * Shows one effect object for each active condition of the character's CharacterStatus, plus a
 * looping sound on the owning client. Update checks every condition each frame, and
 * InstantiateEffect creates or ends that condition's effect. Both effectInstances and
 * effectSEHandle are indexed by condition number, and DeleteAll and OnDestroy stop the looping
 * sounds still held.
 */
using System.Collections;
using UnityEngine;

public class StatusEffect : Photon.MonoBehaviour
{
	// Effectを登録するデータ
	[System.Serializable]
	public class Effect
	{
		public GameObject prefab;
		public Transform bone;
		public Vector3 offset;
		/// <summary>
		/// Passed to ShurikenScaler when the prefab has one.
		/// </summary>
		public float scale = 1.0f;
	}

	// エフェクトプレハブの登録リスト
	public Effect[] effects;
    public bool playSe;

	// エフェクトのインスタンスを保持する配列
	private GameObject[] effectInstances = new GameObject[(int)CommonDefine.Condition.Num];

    // エフェクトにつける効果音のインスタンスを保持する配列
    private int[] effectSEHandle = new int[(int)CommonDefine.Condition.Num];
    // Playerのステータスクラスのキャッシュ
	private CharacterStatus status;

	void Start()
	{
		this.status = this.GetComponent<CharacterStatus>();
	}

    public void DeleteAll()
    {
        // エフェクトを削除していく
        foreach (var go in this.effectInstances)
        {
            if (null != go)
            {
                GameObject.Destroy(go);
            }
        }

        // バトルの終了と同時にここは消える
        if (this.photonView.isMine)
        {
            // Only the owning client starts these sounds, so only it stops them.
            foreach (var se in effectSEHandle)
            {
                if (se > 0)
                {
                    BattleSEPlayer.instance.StopSe(se);
                }
            }
        }
        GameObject.Destroy(this);

    }

	// エフェクトのインスタンス化
	void InstantiateEffect(CommonDefine.Condition condition, bool enable)
	{
        //エフェクトがすでに存在していたら
		if (null != this.effectInstances[(int)condition])
		{
            //効果フラグがfalseであれば
            if (!enable)
			{
				// ループを止める為にスペシャルで作られたコンポーネントを取得
				EffectLoopOnOff loop = this.effectInstances[(int)condition].GetComponent<EffectLoopOnOff>();
				// Effects without EffectLoopOnOff are destroyed at once. Looping ones receive Off
				// and five seconds to fade before destruction, and their slot is cleared so a new
				// effect can start right away if the condition returns.
				if (null == loop)
				{
					// なければ素直に殺す
					GameObject.Destroy(this.effectInstances[(int)condition]);
				}
				else
				{
					// あったらoff信号を送り、5秒後に破棄する
					loop.Off();
					GameObject.Destroy(this.effectInstances[(int)condition], 5.0f);
                    this.effectInstances[(int)condition] = null;
				}

                //BattleSEPlayerと自身が同じPhotonViewならば実行、効果フラグを切る
                if (this.photonView.isMine && this.effectSEHandle[(int)condition] > 0)
                {
                    BattleSEPlayer.instance.StopSe(this.effectSEHandle[(int)condition]);
                    // -1 marks a stopped sound and 0 a condition with no sound configured; only
                    // positive handles are ever stopped.
                    this.effectSEHandle[(int)condition] = -1;
                }
			}
			return;
		}

        //ここのifでそれ以降のエフェクトが生成されないようにしている
		if (!enable)
		{
			return;
		}
		
        //effects配列の範囲外ならおしまい
		if (this.effects.Length <= (int)condition)
		{
			return;
		}

		Effect effect = this.effects[(int)condition];
		if (null == effect)
		{
			return;
		}

		if (null == effect.prefab)
		{
			return;
		}

		GameObject go = GameObject.Instantiate(effect.prefab) as GameObject;
		// puffは小さすぎて見えないので調整
		ShurikenScaler scaler = go.GetComponent<ShurikenScaler>();
		if (null != scaler)
		{
			scaler.SetScale(effect.scale);
		}

        // 効果音ごとの音を鳴らすのはここで．
        if (this.photonView.isMine)
        {
            // ConditionSEs is indexed by condition; a positive entry starts a looping sound at the
            // character's position and stores its handle.
            if (BattleParams.instance.ConditionSEs[(int)condition] > 0)
            {
                this.effectSEHandle[(int)condition] = BattleSEPlayer.instance.SETryPlayLoop(BattleParams.instance.ConditionSEs[(int)condition], this.transform.position);
            }
            else
            {
                this.effectSEHandle[(int)condition] = 0;
            }
        }

        // エフェクトを指定のボーンに親子付けし、座標を調整
		Transform parent = effect.bone;
		// Parenting to the configured bone makes the effect follow it; with no bone, the effect
		// stays at the scene root.
		go.transform.parent = parent;
        go.transform.localPosition = effect.offset;
        go.transform.localRotation = Quaternion.identity;

        // インスタンス作成したオブジェクトの登録
        this.effectInstances[(int)condition] = go;
	}
    // 自身に残ってるエフェクト効果音すべてストップ（死亡時）
    void OnDestroy()
    {
        if (null != BattleSEPlayer.instance)
        {
            foreach (var se in effectSEHandle)
            {
                if (se > 0)
                {
                    BattleSEPlayer.instance.StopSe(se);
                }
            }
        }
    }

    void Update()
    {
        for (int i = 0; i < (int)CommonDefine.Condition.Num; i++)
        {
            // An active condition whose instance already exists is left untouched, so each
            // condition gets one instance at most.
            this.InstantiateEffect((CommonDefine.Condition)i, this.status.CheckCondition((CommonDefine.Condition)i));
        }
    }

    // フレーム分割（凍結時のフレームレートを上げない対策）
	IEnumerator Exec()
	{
		while(true)
		{
            for (int conditionCnt = 0; conditionCnt < 9; conditionCnt++)
			{
				this.InstantiateEffect( (CommonDefine.Condition)conditionCnt, this.status.CheckCondition((CommonDefine.Condition)conditionCnt));
			}
			yield return null;

            for (int conditionCnt = 9; conditionCnt < 19; conditionCnt++)
			{
				this.InstantiateEffect( (CommonDefine.Condition)conditionCnt, this.status.CheckCondition((CommonDefine.Condition)conditionCnt));
		    }
			yield return null;

            for (int conditionCnt = 19; conditionCnt < (int)CommonDefine.Condition.Num; conditionCnt++)
			{
				this.InstantiateEffect( (CommonDefine.Condition)conditionCnt, this.status.CheckCondition((CommonDefine.Condition)conditionCnt));
		    }
			yield return null;
        }
	}
}
