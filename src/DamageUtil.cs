/*
 * Works out combat results: whether an attack hits, how much damage it deals, which status
 * conditions it applies, and an estimated damage-per-second figure. DamageManager is the entry
 * point. It calls CheckHitAttack, then CalcDamage, which runs a fixed pipeline: attack and defence
 * rates, enemy-kind boost, base, combo, element, critical, chain bookkeeping, damageBoost,
 * clamping with a random add, the dying guard and knockback. After that, Condition rolls status
 * effects and DamageManager updates both sides' combo state. CalcDamageDps runs a parallel
 * pipeline that uses expected values instead of random rolls. Tuning constants come from
 * BattleParams.instance. CalcDamage also changes the attacker's status and adds to
 * attackInfo.damageBoost, so it is not a pure calculation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN.Network.CommonResponse.SubDescription;

// ダメージ計算を管理するクラス
public class DamageUtil
{
    // 最低攻撃力
    static readonly int MinDamage = 1;
    // 最高攻撃力
    static readonly int MaxDamage = 9999;
    // コンボ最高数を得られます
    public static readonly int ComboMax = 99;

    /// <summary>
    /// Debug text slots. SetUp hands them to DebugDamageValueChecker as an object array and then
    /// resets every one to "NONE". Within this class only debugCritical is written, by
    /// CheackCritical.
    /// </summary>
    static string debugAttackerName = "NONE";
    static string debugDefenderName = "NONE";
    static string debugBaseDamage = "NONE";
    static string debugComboDamage = "NONE";
    static string debugAttributeDamage = "NONE";
    static string debugCritical = "NONE";
    static string debugCriticalDamage = "NONE";
    static string debugLastDamage = "NONE";
    static string debugEvasion = "NONE";
    static string debugCondition = "NONE";
    static string debugHP = "NONE";

    // -------------------- 実 機 --------------------
    public static DamageInfo CalcDamage(AttackInfo attackInfo, CharacterStatus attackerStatus, CharacterStatus attackTargetStatus)
    {
        // Full damage for an attacker/target pair; DamageManager calls it only after
        // CheckHitAttack has succeeded. The result carries damage, isCritical and motion. Rates
        // are fractions added to 1 implicitly (x += x * rate), so a rate of 0 leaves a value
        // unchanged.
        DamageInfo damageInfo= new DamageInfo();

        // 計算のためステータスを取得
        float power = attackerStatus._Power;       // 攻撃
        float racialDamageRatedummy1;              // 種族による倍率(未使用)
        // Attacker's attack-rate accumulator. It starts from the tile output and collects passive,
        // condition, dying and full-MP bonuses before it scales power.
        float racialDamageRate;                    // 種族による倍率
        float racialDamageRate1;                   // 種族による倍率	
        float racialDamageRate2;                   // 種族による倍率(未使用)
        // Defender's defence-rate accumulator. It is seeded from the target's tile output and
        // later scales defence.
        float racialDamageRate3;                   // 防御側の倍率
        float racialDamageRate4;                   // 種族による倍率
        float racialDamageRate5;                   // 防御側の倍率
        // Fractional element-value modifiers from tiles, for attacker and defender; both are
        // passed on to AttributeDamage.
        float attackerAttributeRate;               // 攻撃側の（属性効果）
        float defenseAttributeRate;                // 防御側の（属性効果）

        // The GameObjects are needed for the tile and passive-skill lookups and, later, for the
        // target's PhotonView id used in chain tracking.
        var attackerObject = attackerStatus.gameObject;
        var attackTargetObject = attackTargetStatus.gameObject;

        CommonDefine.UnitType attackerType = attackerStatus.isType;
        CommonDefine.UnitType target= attackTargetStatus.isType;

        // ステータスUP用特殊タイル対応
        GlowSymbolTrapManager.instance.
			GetDamageRate( attackerObject,attackerType , out racialDamageRate ,out racialDamageRatedummy1, out attackerAttributeRate );
        // Same tile query for the target. Its second output seeds the defence rate and its third
        // output becomes the defender's element rate.
        GlowSymbolTrapManager.instance.
			GetDamageRate( attackTargetObject,target , out racialDamageRate2 ,out racialDamageRate3, out defenseAttributeRate );
        // パッシブスキルによるダメージ量上昇
        BehemothPassiveSkillManager.instance.
			GetPlusDamage (attackerObject,attackerType,out racialDamageRate4);
        // パッシブスキルによる攻撃・防御の倍率
        LightDragonPassiveSkillManager.instance.
			GetPlusDamage (attackerObject,attackerType,out racialDamageRate1,out racialDamageRate5);
        // 特殊タイルの効果も最後に足す
        racialDamageRate += racialDamageRate4+ racialDamageRate1;

        // The flat AttackUp passive is added before the rate is applied, so the rate scales it
        // too. For example, power 100 plus a bonus of 20 with a rate of 0.25 gives 120 + (int)30 =
        // 150.
        power += attackerStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.AttackUp, attackInfo.chainInfo.skillID);

        // 攻撃力アップ継続ダメージのステータスダウンを取得
        if (attackerStatus._attackUp) {
			// Attack up and attack down are exclusive here: if both flags are set, only the up
			// effect counts.
			racialDamageRate += attackerStatus.GetConditionEffect(CommonDefine.Condition.AttackUp);
		} else if (attackerStatus._attackDown) {
			racialDamageRate -= attackerStatus.GetConditionEffect(CommonDefine.Condition.AttackDown);
		}

        // 瀕死状態での攻撃力UP倍率
        if (attackerStatus.dying)
        {
            racialDamageRate += attackerStatus.dyingPower;
        }

        // MPが最大値の時の攻撃力UP倍率
        if (attackerStatus._mp == attackerStatus._maxMp)
        {
            // Requires exact equality, so an attacker one MP short of the maximum gets nothing
            // from this passive.
            racialDamageRate += attackerStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.AttackUpAtMaximumMP,attackInfo.chainInfo.skillID);
        }

        // power*racialDamageRateは小数点以下切り捨て
        power += (int)(power*racialDamageRate);

        // 防御のためTargetのステータスを取得
        int defence = attackTargetStatus._defence;

        // The DefenseUp passive is truncated to int before the defence rate is applied, so a value
        // of 7.9 adds 7.
        defence += (int)attackTargetStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.DefenseUp);

        // Adds the defence multiplier from the second passive-skill manager to the target's tile
        // defence rate.
        racialDamageRate3 += racialDamageRate5;

        // 特殊効果があれば。防御力をあげる
        if (attackTargetStatus._defenceUp) {
			// Same exclusivity as on the attack side: defence up takes precedence over defence
			// down.
			racialDamageRate3 += attackTargetStatus.GetConditionEffect(CommonDefine.Condition.DefenceUp);
		} else if (attackTargetStatus._defenceDown) {
			racialDamageRate3 -= attackTargetStatus.GetConditionEffect(CommonDefine.Condition.DefenceDown);
		}

        // HPがMAXかどうか
        if (attackTargetStatus._HP == attackTargetStatus._MaxHP)
        {
            // Applies only at exactly full HP, like the MP check on the attacker.
            racialDamageRate3 += attackTargetStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.DefenceUpAtMaximumHP);
        }

        if (attackTargetStatus._swoon) {
			// Swoon lowers the defence rate; it can stack with defence down.
			racialDamageRate3 -= attackTargetStatus.GetConditionEffect(CommonDefine.Condition.Swoon);
		}

        // 瀕死状態での防御UP倍率
        if (attackTargetStatus.dying)
        {
            // Once this rate is applied below, defence 50 with a total rate of 0.3 becomes 50 +
            // (int)15 = 65.
            racialDamageRate3 += attackTargetStatus.dyingDefence;
        }
        // defence*racialDamageRate3は小数点以下切り捨て
        defence += (int)(defence*racialDamageRate3);

        // 敵に対する攻撃力ブースト倍率
        var standRate = EnemyKindDamageBoost (attackInfo, attackerStatus, attackTargetStatus);
        // BaseDamage computes power / BaseDamagePowerDivision * (1 + standRate). For example,
        // power 150 with a division of 5 and standRate 0.2 gives 36.
        float baseDamage = BaseDamage(power, standRate);

        // コンボ
        var comboDamageRate = attackerStatus.comboDamageRate;

        if (attackerStatus._comboUp) {
			// ComboUp scales the rate relative to itself: a rate of 1.0 with an effect of 0.5
			// becomes 1.5.
			comboDamageRate += comboDamageRate * attackerStatus.GetConditionEffect(CommonDefine.Condition.ComboUp);
		}
        // Uses the attacker's combo count before this hit; DamageManager increments it only after
        // CalcDamage returns.
        float comboDamage = ComboDamage(baseDamage, attackerStatus.combo, comboDamageRate);

        // 属性
        if(!attackerStatus.isReflectionAttack)
        {
            // defenseAttributeRate is passed as the defender's element rate, so the defender's
            // tile element rate scales the defender's element value.
            baseDamage = AttributeDamage(baseDamage, comboDamage, defence, attackerStatus, attackTargetStatus, attackerAttributeRate, defenseAttributeRate);
        }
        else
        {
            // A reflected attack adds the combo damage without any element adjustment. The flag is
            // then cleared, so only this one hit skips the element step.
            baseDamage += comboDamage;
            attackerStatus.isReflectionAttack = false;
        }

        // クリティカル
        float criticalDamage = 0;
        // criticalRate is compared against Random.value in [0,1], so it works as a probability: at
        // 1 or above every hit is critical, below 0 none is.
        float criticalRate = attackerStatus.criticalRate;
        float criticalDamageRate = attackerStatus._criticalDamageRate;
        if(attackerStatus._criticalUp) {
			criticalRate += attackerStatus.GetConditionEffect(CommonDefine.Condition.CriticalUp);
		}
        if(attackerStatus._criticalDamageUp) {
			criticalDamageRate += attackerStatus.GetConditionEffect(CommonDefine.Condition.CriticalDamageUp);
		}

        // 攻撃成功時のクリティカル率、クリティカルダメージアップ
        criticalRate += attackerStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.CriticalRateUp, attackInfo.chainInfo.skillID);
        // The per-attack extra critical rate is stacked after the condition and passive bonuses.
        criticalRate += attackInfo.addCriticalRate;
        var isCritical = CheackCritical(criticalRate);
        damageInfo.isCritical = isCritical;

        if (isCritical) {
			// baseDamage already includes combo and element at this point. For example, 200 / a
			// division of 2 * a criticalDamageRate of 1.5 gives an extra 150.
			criticalDamage=  baseDamage/ BattleParams.instance.CriticalDamageDivision*criticalDamageRate;
		}

        // chain関連の処理
        var otherID = attackTargetObject.GetPhotonView().viewID;
        // チェインスキルID持っているなら
        if (attackInfo.chainInfo.chain_skill_ID != 0)
        {
            // チェインスキルに成功したかどうか
            if (attackerStatus.SearchChainSkillID(attackInfo.chainInfo.chain_skill_ID, otherID))
            {
                // チェイン用のSkillIDを保存する(こっちは必ず保存する)
                RPCManager.RPC(attackInfo.myPhotonView, "ChainSuccess", PhotonTargets.All, attackInfo.chainInfo.chain_skill_ID);
                // The chain hit is confirmed against this target's view id. ChainSuccess is then
                // broadcast to all clients and the attack's bonus boost is added.
                attackInfo.damageBoost += attackInfo.bonusDamageBoost;

                // チェイン成功時に与ダメージアップ
                attackInfo.damageBoost += attackerStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.ChainDamageUp, attackInfo.chainInfo.skillID);
                
            }
            // 注)単にIDがあるかどうかを判定しているだけなので関数名が直感的でない
            // 対象が違う
            else if(!attackerStatus.FindChainSkillID(attackInfo.chainInfo.chain_skill_ID))
            {
                // Cancels the chain only when the chain ID is not held at all. A held ID that does
                // not match this target keeps it.
                attackerStatus.CanselChainSkillID();
            }
        }

        // チェインスキルの登録(これはスキルの経過時間が発生しているときに必ず1回)
        if(attackInfo.chainInfo.chainTime > 0)
        {
            // The success check above runs before this hit registers its own skill, so the lookup
            // sees only what earlier hits stored for otherID.
            attackerStatus.SetChainSkillID(attackInfo.chainInfo.skillID, attackInfo.chainInfo.chainTime, otherID);
        }
        // 前にコンボしたスキルと異なるならキャンセル
        else if(attackInfo.chainInfo.chain_skill_ID != attackerStatus.keepChainSkillId)
        {
            // Without a chain time, any change of chain skill relative to the kept one drops the
            // stored chain.
            attackerStatus.CanselChainSkillID();
        }

        // 連射時のダメージアップ
        if(attackInfo.combo == 3) {
			// Applies only when attackInfo.combo is exactly 3.
			attackInfo.damageBoost += attackerStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.Combo3DamaeUp, attackInfo.chainInfo.skillID);
		}

        // 被ダメージ時の攻撃力アップ
        if(attackerStatus._damageTakenAttackUp) {
			// Damage-taken attack up adds to the final multiplier rather than to power, so defence
			// subtraction happens before it scales.
			attackInfo.damageBoost += attackerStatus.GetConditionEffect(CommonDefine.Condition.DamageTakenAttackUp);
		}

        // 消費HP減少・与ダメージアップ
        attackInfo.damageBoost +=
            attackerStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.DecreaseConsumeHPAndIncreaseDamage, attackInfo.chainInfo.skillID);

        // Any condition bit on the target that falls under the mask below counts for the
        // DamageUpAtCondition passive.
        var conditionBitField = attackTargetStatus.GetConditionBitField();
        int mask = 511;
        if ((conditionBitField & mask) != 0)
        {
            // 状態異常時の与ダメージアップパッシブスキル
            attackInfo.damageBoost += attackerStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.DamageUpAtCondition, attackInfo.chainInfo.skillID);
        }

        // Special case for this one skill ID: the boost grows with the attacker's missing HP
        // fraction. With MaxHP 1000 and HP 250 the factor is 0.75, so a bonus of 0.4 adds 0.3.
        if (attackInfo.chainInfo.skillID == 130611)
        {
            var damageBoostFactor = (attackerStatus._MaxHP - attackerStatus._HP) / (float)attackerStatus._MaxHP;
            attackInfo.damageBoost += attackInfo.bonusDamageBoost * damageBoostFactor;
        }

        // 防御力がダメージを超えていても最低攻撃力は保障
        float lastDamage = (baseDamage + criticalDamage - defence / BattleParams.instance.DefenceValue) * attackInfo.damageBoost;
        //最低攻撃力
        int random = 0;
        // lastDamage above is (base + critical - defence / DefenceValue) * damageBoost. For
        // example, (200 + 150 - 13) * 1.2 = 404.4 before the random add and clamping.
        if (isCritical) {
            // With integer bounds, Unity's Random.Range excludes the max, so the +1 makes
            // LastDamageMaxCritical reachable.
            random = UnityEngine.Random.Range(BattleParams.instance.LastDamageMinCritical, BattleParams.instance.LastDamageMaxCritical + 1);
        } else {
            random = UnityEngine.Random.Range(BattleParams.instance.LastDamageMin, BattleParams.instance.LastDamageMax + 1);
        }
        // A non-positive damageBoost forces 0 damage. Otherwise a result below MinDamage becomes
        // MinDamage plus the random add, so -30 becomes 1 + random.
        if (attackInfo.damageBoost > 0) {
            if ( lastDamage < MinDamage ) {
                lastDamage = MinDamage;
                lastDamage += random;
            } else if (lastDamage > MaxDamage) {
                // A capped hit is exactly MaxDamage, with no random add.
                lastDamage = MaxDamage;
            } else {
                lastDamage += random;
            }
        } else {
            lastDamage = 0;
        }

        // 瀕死ガードの処理. HPの割合が条件を満たしていればHP1で耐える
        if (attackTargetStatus._HP > 1 && lastDamage >= attackTargetStatus._HP)
        {
            // Dying guard: it applies only when the target has more than 1 HP and this hit would
            // reach 0.
            float value = 0f;
            // Looks up the DyingDamageGuard passive with skill ID 0; its value is the HP fraction
            // threshold.
            if (attackTargetStatus.TryGetPassiveSkillValue(CommonDefine.PassiveSkillType.DyingDamageGuard, 0, out value))
            {
                var current = (float)attackTargetStatus._HP / (float)attackTargetStatus._MaxHP;
                if (current >= value)
                {
                    // The check uses the HP fraction before the hit. HP 400 of 1000 is 0.4, which
                    // passes a threshold of 0.3, so the damage becomes 399 and leaves 1 HP.
                    lastDamage = attackTargetStatus._HP -1;
                }
            }
        }

        // The cast truncates toward zero, so 404.9 deals 404.
        damageInfo.damage = (int)lastDamage;

        // ノックバック
        if (attackTargetStatus._avoidNockback) {
			// A target that avoids knockback cancels types 2 and above. For lower types motion
			// keeps DamageInfo's initial value.
			if(attackInfo.knockBackType >= 2)
			{
				// ノックバック無効
				damageInfo.motion = 0;
			}
		} else {
			// ノックバック有効。
			damageInfo.motion = attackInfo.knockBackType;
		}
        return damageInfo;

    }

    // -------------------- 攻撃判定が無いもの --------------------
    public static DamageInfo CalcDamage(AttackInfo attackInfo)
    {
        // Damage without a target: attacker power, scaled by the dying bonus, times damageBoost.
        // No defence, element, critical, random add or clamping is applied.
        DamageInfo damageInfo = new DamageInfo();
        // The attacker GameObject in attackInfo must carry a CharacterStatus.
        CharacterStatus attackerStatus = attackInfo.attacker.GetComponent<CharacterStatus>();
        float damage = attackerStatus._Power;

        // 瀕死状態での攻撃力UP倍率
        if (attackerStatus.dying)
        {
            // For example, power 100 with dyingPower 0.5 becomes 150, and a boost of 1.2 then
            // gives 180.
            damage += damage * attackerStatus.dyingPower;
        }

        // 攻撃ブーストを倍率として処理
        damage *= attackInfo.damageBoost;
        // The result is truncated to int; a boost of 0 gives 0.
        damageInfo.damage = (int)damage;

        // Knockback is passed through unchanged, because there is no target here to avoid it.
        damageInfo.motion = attackInfo.knockBackType;
        return damageInfo;
    }

    //-------------------- DPS計算 --------------------
    public static int CalcDamageDps(CharacterStatus attackerStatus, SkillBase skillbase = null)
    {
        // 計算のためステータスを取得
        float power = attackerStatus._Power;       // 攻撃
        // Unlike CalcDamage, the DPS rates below start at 1 and act as full multipliers rather
        // than added fractions.
        float racialDamageRate;                    // 敵種による倍率
        float racialDamageRate2;                   // スキルによる倍率
        float racialDamageRate6;                   // 攻撃力の倍率

        // Reused as the out buffer for each active-skill lookup.
        float value = 0f;
        racialDamageRate6 = 1.0f;
        // The DyingAttackUp bonus is added unconditionally, because DPS does not depend on the
        // current HP state.
        racialDamageRate6 += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.DyingAttackUp);
        // 攻撃力アップのアクティブスキル
        racialDamageRate2 = 0f;
        // The AttackUp effects of any of these active skills that the attacker has are summed.
        string[] MultiplePassiveSkillID = {"120206","130110","130310"};
        foreach (var id in MultiplePassiveSkillID)
        {
            // CheckActiveSkillBonusDPS returns false when skillbase is null, so without a
            // SkillBase no active-skill bonus applies.
            if (CheckActiveSkillBonusDPS(attackerStatus, id, out value, skillbase, CommonDefine.Condition.AttackUp))
            {	
                racialDamageRate2 += value;
            }
        }
        racialDamageRate6 += racialDamageRate2;

        // For example, power 100 with DyingAttackUp 0.1 and active bonuses of 0.2 gives 100 * 1.3
        // = 130.
        power = power * racialDamageRate6;

        // 敵に対する攻撃力ブースト倍率
        racialDamageRate = 1.0f;
        // Takes the best single enemy-kind bonus out of the fixed list in EnemyKindDamageBoostDPS.
        racialDamageRate += EnemyKindDamageBoostDPS(attackerStatus);

        // BaseDamageDPS multiplies by the rate directly, because the 1 is already included above.
        float baseDamage = BaseDamageDPS(power, racialDamageRate);

        // コンボ
        var comboDamageRate = attackerStatus.comboDamageRate;

        // 連続技ブースト
        if(CheckActiveSkillBonusDPS(attackerStatus, "130108", out value, skillbase, CommonDefine.Condition.ComboUp))
        {
            // The combo rate is raised the same relative way as ComboUp in CalcDamage, using the
            // effect of this active skill.
            comboDamageRate += comboDamageRate * value;
        }

        // DPS assumes a full combo of ComboMax. Base 30 with a division of 10 and rate 1 gives 30
        // * 99 / 10 = 297.
        float comboDamage = ComboDamage(baseDamage, ComboMax, comboDamageRate);

        // 属性
        baseDamage = AttributeDamageDPS(baseDamage, comboDamage, attackerStatus, skillbase);
        float criticalDamage = 0;
        float criticalRate = attackerStatus.criticalRate;

        // 基礎攻撃会心により会心ダメージ追加
        // スキル効果による会心ダメージ増加はやらない
        criticalDamage = (baseDamage + baseDamage / BattleParams.instance.CriticalDamageDivision) * criticalRate;

        // Both stay 0 when the weapon category has no entry in the job master table.
        float jobAttAddRate = 0f;
        float jobMotionFrame = 0f;
        CommonDefine.WeaponCategory owncategory = attackerStatus.weaponCategory;

        // 各クラス別攻撃力上昇
        Dictionary<int, JobtypeMaster> JobtypeMasterDic = Worker.WorkerMasterData.instance.jobtypeMaster;

        // The job master table is keyed by the weapon category's int value.
        int target = (int)owncategory;
        if(JobtypeMasterDic.ContainsKey(target))
        {
            jobAttAddRate = JobtypeMasterDic[target].job_dps_damageboost;
            jobMotionFrame = JobtypeMasterDic[target].job_dps_avg_motion_frame;
        }

        // クリティカル部分を加算
        // （baseDamage * （１－会心率）＋ criticalDamage）会心条件を満たさなかった場合と会心条件を満たした場合を考慮した攻撃力期待値
        baseDamage = ((baseDamage * ( 1 - criticalRate)) + criticalDamage) * jobAttAddRate;

        // For example, an average motion frame of 45 gives 1800 / 45 = 40 attacks.
        float attack_spd = 1800f / jobMotionFrame; // 平均モーションフレームからの攻撃回数
        float attack_power_per_sec = attack_spd * baseDamage;

        // For example, 40 * 440 = 17600, and 17600 / 60 truncates to 293.
        return (int)(attack_power_per_sec / 60);
    }

    // 基礎攻撃力攻撃力　=　攻撃力　/　5　　　/　5というのは必要に応じて変動してもいいということ(任意の定数)
    static float BaseDamage(float power, float racialDamageRate)
    {
        float damage = 0f;
		
        // The fractional rate is turned into a multiplier by adding 1, matching the standRate
        // produced by EnemyKindDamageBoost.
        damage = power/BattleParams.instance.BaseDamagePowerDivision * (1.0f + racialDamageRate);
		

        return damage;
    }

    // 基礎攻撃力攻撃力　=　攻撃力　/　5　　　/　5というのは必要に応じて変動してもいいということ(任意の定数)
    static float BaseDamageDPS(float power, float racialDamageRate)
    {
        float damage = 0f;

        // Here the rate is already a full multiplier; CalcDamageDps adds the 1 itself.
        damage = power/BattleParams.instance.BaseDamagePowerDivision * racialDamageRate;

        return damage;
    }

    // damage*コンボ数/10(任意の定数)*comborate
    static float ComboDamage(float damage, float combo, float comborate)
    {
        // Linear in combo count. Damage 36 at combo 5 with a division of 10 and rate 1.5 gives 27;
        // combo 0 gives 0.
        float combodamage = damage * combo / BattleParams.instance.ComboDamageDivision * comborate;

        return combodamage;
    }

    // 属性相性によるダメージ計算
    // 防御側の計算

    static float AttributeDamage(float damage, float combodamage, int targetDefenseValue, CharacterStatus attackerStatus, CharacterStatus attackTargetStatus, float attackerAttributeRate, float defenseAttributeRate)
    {
        // Compares the attacker's weapon element with the defender's body element. The element
        // values come from the weapon and the armor respectively.
        var attackerAttribute = attackerStatus.weaponAttribute;
        var defenceAttribute = attackTargetStatus.bodyAttribute;
        CommonDefine.AttributeRelevance stateResult = CheckAttribute(attackerAttribute, defenceAttribute);
        float AttributeDamage = 0f;
        var AttackerAttributeValue = attackerStatus.weaponAttributeValue;
        var defenseAttributeValue = attackTargetStatus.armorAttributeValue;

        // 属性強化
        if (attackerStatus._elementalUp) {
			// ElementalUp scales the value with int truncation. A value of 40 with an effect of
			// 0.25 becomes 50, and a tile rate of 0.1 then makes it 55.
			AttackerAttributeValue += (int)(AttackerAttributeValue * attackerStatus.GetConditionEffect(CommonDefine.Condition.ElementalUp));
		}

        AttackerAttributeValue += (int)(AttackerAttributeValue * attackerAttributeRate);

        // 属性強化
        if (attackTargetStatus._elementalUp) {
			// The defender's element value is raised the same way, then scaled by its tile rate.
			defenseAttributeValue += (int)(defenseAttributeValue * attackTargetStatus.GetConditionEffect(CommonDefine.Condition.ElementalUp));
		}

        defenseAttributeValue += (int)(defenseAttributeValue * defenseAttributeRate);

        // Every branch includes damage + combodamage; only the element adjustment differs.
        switch (stateResult)
        {
            // 属性によるダメージ増加
            // ダメージ = ダメージ＋連続技ダメージ＋（ダメージ×（攻撃側の属性値＋属性補正値）／属性有利時の除算値）
            case CommonDefine.AttributeRelevance.Profitable:
			// For example, damage 36, combo 27, value 55, with a plus of 5 and a division of 100,
			// gives 63 + 36 * 60 / 100 = 84.6.
			AttributeDamage = damage+combodamage+damage*(AttackerAttributeValue+BattleParams.instance.AttributeValuePlus)/BattleParams.instance.AttributeProfitableDivision;
			return AttributeDamage;

            // 属性によるダメージ減少
            // ダメージ = ダメージ＋連続技ダメージー（防御対象の防御力×（防御側の属性値＋属性補正値）／属性不利時の除算値）
            case CommonDefine.AttributeRelevance.Disadvantage:
			if (!attackerStatus._elementalIgnore) {
				// The penalty scales with the target's defence, so the result can go negative; the
				// later MinDamage floor in CalcDamage handles that.
				AttributeDamage = damage+combodamage-targetDefenseValue*(defenseAttributeValue+BattleParams.instance.AttributeValuePlus)/BattleParams.instance.AttributeDisadvantageDivision;
				return AttributeDamage;
			}
			// Element ignore removes the penalty but grants no bonus.
			AttributeDamage = damage + combodamage;
			return AttributeDamage;

            // 光と闇の特殊な相性
            case CommonDefine.AttributeRelevance.Special:
			// The Special relation first gets the full advantage bonus.
			AttributeDamage = damage+combodamage+damage*(AttackerAttributeValue+BattleParams.instance.AttributeValuePlus)/BattleParams.instance.AttributeProfitableDivision;
			// 属性無視されていない
			if (!attackerStatus._elementalIgnore) {
				// Integer halving, so 15 becomes 7. The halved defender element value is then
				// subtracted directly as damage.
				defenseAttributeValue = defenseAttributeValue / 2;
				AttributeDamage -= defenseAttributeValue;
			}
			return AttributeDamage;

            default:
            // Covers None, including same-element and neutral pairs.
            AttributeDamage = damage + combodamage;
            return AttributeDamage;
        }
    }

    // DPS用の属性ダメージ計算
    static float AttributeDamageDPS(float damage, float combodamage, CharacterStatus attackerStatus, SkillBase skillbase)
    {
        // A DPS estimate has no defender, so the advantage formula from AttributeDamage is applied
        // unconditionally.
        float AttributeDamage = 0f;
        var AttackerAttributeValue = attackerStatus.weaponAttributeValue;

        // 属性強化効果　属性を参照する
        float value = 1f;
        float skillValue;
        if(CheckActiveSkillBonusDPS(attackerStatus, "120107", out skillValue, skillbase, CommonDefine.Condition.ElementalUp))
        {	
            value += skillValue;
        }
        // The IncreaseAttribute passive only counts for TwinBlade weapons.
        if(attackerStatus.weaponCategory == CommonDefine.WeaponCategory.TwinBlade)
        {
            value += attackerStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.IncreaseAttribute);
        }
        // Truncated to int, so 55 * 1.25 = 68.75 becomes 68.
        AttackerAttributeValue = (int)(AttackerAttributeValue * value);

        AttributeDamage = damage+combodamage+damage*(AttackerAttributeValue+BattleParams.instance.AttributeValuePlus)/BattleParams.instance.AttributeProfitableDivision;
        return AttributeDamage;
    }

    internal static CommonDefine.AttributeRelevance CheckAttribute(CommonDefine.EquipAttribute attacker, CommonDefine.EquipAttribute defencer)
    {
        // The result is None unless a rule below matches. Water beats Fire, Fire beats Forest and
        // Forest beats Water, and the reverse pairs are Disadvantage. Light and Dark are Special
        // in both directions. Same elements and any other pairs stay None.
        CommonDefine.AttributeRelevance result = CommonDefine.AttributeRelevance.None;

        if(attacker==CommonDefine.EquipAttribute.Fire)
        {
            if(defencer==CommonDefine.EquipAttribute.Water)
            {
                result = CommonDefine.AttributeRelevance.Disadvantage;
            }
            else if(defencer==CommonDefine.EquipAttribute.Forest)
            {
                result = CommonDefine.AttributeRelevance.Profitable;
            }
        }
        else if(attacker==CommonDefine.EquipAttribute.Water)
        {
            if(defencer==CommonDefine.EquipAttribute.Forest)
            {
                result = CommonDefine.AttributeRelevance.Disadvantage;
            }
            else if(defencer==CommonDefine.EquipAttribute.Fire)
            {
                result = CommonDefine.AttributeRelevance.Profitable;
            }

        }
        else if(attacker==CommonDefine.EquipAttribute.Forest)
        {
            if(defencer==CommonDefine.EquipAttribute.Fire)
            {
                result = CommonDefine.AttributeRelevance.Disadvantage;
            }
            else if(defencer==CommonDefine.EquipAttribute.Water)
            {
                result = CommonDefine.AttributeRelevance.Profitable;
            }

        }
        else if(attacker==CommonDefine.EquipAttribute.Light)
        {
            if(defencer==CommonDefine.EquipAttribute.Dark)
            {
                result = CommonDefine.AttributeRelevance.Special;
            }
        }
        else if(attacker==CommonDefine.EquipAttribute.Dark)
        {
            if(defencer==CommonDefine.EquipAttribute.Light)
            {
                result = CommonDefine.AttributeRelevance.Special;
            }
        }
        return result;
    }

    // クリティカルをリアルタイムで計測する
    // クリティカル率に応じてクリティカルが発生する
    static bool CheackCritical(float criticalRate)
    {
        // Random.value is in [0,1], so a rate of 1 or above always passes.
        float judge = UnityEngine.Random.value;
        if(judge<=criticalRate)
        {
            debugCritical = "<color=red>【発生】</color>";
            return true;
        }
        debugCritical = "【未発生】";
        return false;
    }

    // -------------------- Manager --------------------

    // 命中回避チェック等最終的な値を取得
    public static DamageInfo DamageManager(AttackInfo attacker, CharacterStatus defender)
    {
        // The attacking GameObject must carry a CharacterStatus.
        var attackerStatus = attacker.attacker.GetComponent<CharacterStatus>();

        // 回避できるかどうかを確かめるため
        if (!CheckHitAttack(attacker, attackerStatus, defender)) {
			// A miss returns null, and no combo or condition changes are made.
			return null;
		}

        // The damage and condition rolls use the attacker's state as it stands before the combo
        // increment below.
        var Damageinfo = CalcDamage (attacker, attackerStatus, defender);
        var condition = Condition(attacker, attackerStatus, defender);
        if (Damageinfo != null) {
			// Any non-positive boost zeroes the reported damage.
			if (attacker.damageBoost <= 0) {
				Damageinfo.damage = 0;
			}
			// Institutionはコンボ増加の対象外
			if (defender.isType != CommonDefine.UnitType.Institution) {
                attackerStatus.combo++;
                attackerStatus.SetComboKeepTime();
                attackerStatus.comboSuccessed = true;
                // Keeps the combo at or below ComboMax, so 99 stays 99 after another hit.
                if (attackerStatus.combo > ComboMax) {
                    attackerStatus.combo = ComboMax;
                }
				// The defender loses its own combo when hit.
				defender.ResetCombo();
			}
			// 状態異常
			if (condition != null) {
				// The three arrays from Condition are index-aligned and copied across together.
				Damageinfo.conditions = condition.conditions;
				Damageinfo.effect = condition.effect;
				Damageinfo.time = condition.time;
				// 状態異常の効果時間延長
				float buffrate = attackerStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.IncreaseEffectTime, attacker.chainInfo.skillID);
				// Every rolled condition's duration is extended by the same passive value.
				for (int j = 0; j < Damageinfo.time.Length; j++) {
					Damageinfo.time[j] += buffrate;
				}
			}
		}

        return Damageinfo;
    }
    private static void SetUp(){
        // Skips sending when no DebugDamageValueChecker exists, but still resets the fields.
        if (DebugDamageValueChecker.instance != null) {
            // Setup receives the values in this array order, which differs from the field
            // declaration order: debugCritical comes after debugCondition.
            DebugDamageValueChecker.instance.Setup(new object[] { debugAttackerName, debugDefenderName, debugBaseDamage, debugComboDamage,
            debugAttributeDamage, debugCriticalDamage, debugLastDamage, debugEvasion,debugCondition,debugCritical,debugHP });

        }
        // Reset
        debugAttackerName = "NONE";
        debugDefenderName = "NONE";
        debugBaseDamage = "NONE";
        debugComboDamage = "NONE";
        debugAttributeDamage = "NONE";
        debugCriticalDamage = "NONE";
        debugLastDamage = "NONE";
        debugEvasion = "NONE";
        debugCondition = "NONE";
        debugCritical = "NONE";
        debugHP = "NONE";
    }

    // 武器が当たっているかをチェックする
    public static bool CheckHitAttack(AttackInfo attacker, CharacterStatus attackerStatus, CharacterStatus defender)
    {
        // The hit chance is judge = hitRate - evasionRate, floored at 0 and compared with a random
        // roll in [0, RandomHitRateMax].
        float hitRate = attacker.hitRate;
        // 攻撃成功時の確率増加
        hitRate += attackerStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.IncreaseHitProbability, attacker.chainInfo.skillID);

        if (attackerStatus._blind) {
			float blindrate = attackerStatus.GetConditionEffect(CommonDefine.Condition.Blind);
			// Blind subtracts its effect from the hit rate.
			hitRate -= blindrate;
		}
        float evasionRate = defender._evasionRate;

        // 回避率アップ状態
        if (defender._dodgeUp) {
			evasionRate += defender.GetConditionEffect(CommonDefine.Condition.DodgeUp);
		}
        // 回避率アップパッシブスキル
        evasionRate += defender.GetPassiveSkillValue(CommonDefine.PassiveSkillType.EvasionUp);

        // 必中
        if(attacker.forceHit) {
			// forceHit removes only evasion, so a hit rate of 0 or below still misses.
			evasionRate = 0;
		}

        var judge = hitRate - evasionRate;
        if (judge <= 0) {
			judge = 0;
		}

        var randomHitRate = UnityEngine.Random.Range(0f, BattleParams.instance.RandomHitRateMax);

        // Hits when the roll is below judge. With hit 90, evasion 20 and a max of 100, about 70
        // percent of rolls hit; with judge 0 every roll misses.
        if (randomHitRate >= judge) {
			return false;
		} else {
			return true;
		}
    }

    public static bool CheckConditionHit(AttackInfo attacker, CharacterStatus attackerStatus,
        CharacterStatus defender, CommonDefine.ConditionST condition)
    {
        // Checks run in order: None, immunity, then an existing identical condition, each failing
        // before any random roll.
        if (condition == CommonDefine.ConditionST.None) {
			return false;
		}

		if (defender._stateImmune) {
			return false;
		}
        // 既に同状態なら付加しない
        if (defender.CheckCondition(ConditionSTToCondition(condition))) {
            return false;
        }

        // 条件付加率　-　状態異常耐性　=　条件付加成功率
        float giveRate = attackerStatus.CalcConditionGiveRate(attacker, condition, attacker.chainInfo.skillID);
        // StateDown lowers the defender's tolerance. For example, give 0.6 against tolerance 0.4
        // gives a 0.2 chance.
        float toleranceRate = defender.CalcConditionToleranceRate(condition);
        if (defender._stateDown) {
			toleranceRate -= defender.GetConditionEffect(CommonDefine.Condition.StateDown);
		}

        var successRate = Mathf.Max(giveRate - toleranceRate, 0);
        if (successRate <= 0) {
			return false;
		}

        // Random.value is in [0,1], so a success rate of 1 or above always applies.
        var randomRate = UnityEngine.Random.value;
        if (randomRate <= successRate) {
			return true;
		} else {
			return false;
		}



    }

    static ResultCondition Condition(AttackInfo attacker, CharacterStatus attackerStatus, CharacterStatus defender)
    {
        // With no duration while a skill is executing, no conditions are returned, and
        // DamageManager skips the condition copy.
        if(attacker.time <=0 && attackerStatus.currentSkillExecuted!=null)
        {
            return null;
        }

        ResultCondition result = new ResultCondition();

        // Three parallel lists, added to together, so index i describes one applied condition.
        var hitList = new List<int>();
        var hitEffect = new List<float>();
        var hitTime = new List<float>();

        if(attacker.conditions!=null)
        {
            // conditions and conditionEffect are read at the same index. Every entry uses the same
            // attacker.time as its duration.
            for(int i = 0; i < attacker.conditions.Length; i++)
            {
                var type = attacker.conditions[i];
                int state = (int)type; // 状態
                var time = attacker.time;
                var effect = attacker.conditionEffect[i];

                if (type != CommonDefine.Condition.None && CheckConditionHit (attacker, attackerStatus, defender, ConditionToConditionST(type)))
                {
                    hitList.Add(state);
                    hitEffect.Add(effect);
                    hitTime.Add (time);
                }
            }
        }

        // バフがこない　かつ　入るなら(通常攻撃に状態異常が入るならこの処理)
        if(attackerStatus.currentSkillExecuted == null && attackerStatus.AnyConditionGive ())
        {
            // Walks ConditionST indices 0 to 10. It runs only for attacks with no executing skill
            // and only when the attacker has some condition to give.
            for(int i=0; i<11; i++)
            {
                if(attackerStatus.IsConditionGive (i))
                {
                    CommonDefine.ConditionST type = IntToConditionST (i);
                    if(CheckConditionHit (attacker, attackerStatus, defender, type))
                    {
                        CommonDefine.Condition condition = ConditionSTToCondition (type);
                        hitList.Add ((int)condition);
                        // These entries use the shared BattleParams effect value and a per-type
                        // duration.
                        hitEffect.Add(BattleParams.instance.ConditionEffect);
                        // 状態異常の時間
                        hitTime.Add (GetConditionGiveTime(type));
                    }
                }
            }
        }

        result.conditions = hitList.ToArray();
        result.effect = hitEffect.ToArray();
        result.time = hitTime.ToArray();
        return result;

    }

    // 状態異常STから時間を返す
    public static float GetConditionGiveTime(CommonDefine.ConditionST condition)
    {
        // Returns 0 for None and for any type not listed.
        switch (condition)
        {
            case CommonDefine.ConditionST.Confusion:
            return BattleParams.instance.ConditionConfusionGiveTime;

            case CommonDefine.ConditionST.Paralyze:
            return BattleParams.instance.ConditionParalyzeGiveTime;

            case CommonDefine.ConditionST.Blind:
            return BattleParams.instance.ConditionBlindGiveTime;

            case CommonDefine.ConditionST.Poison:
            return BattleParams.instance.ConditionPoisonGiveTime;

            case CommonDefine.ConditionST.HateUp:
            return BattleParams.instance.ConditionHateTime;

            case CommonDefine.ConditionST.AttackDown:
            return BattleParams.instance.ConditionAttackDownGiveTime;

            case CommonDefine.ConditionST.DefenseDown:
            return BattleParams.instance.ConditionDefenseDownGiveTime;

            case CommonDefine.ConditionST.SpeedDown:
            return BattleParams.instance.ConditionSpeedDownGiveTime;

            case CommonDefine.ConditionST.SkillBind:
            return BattleParams.instance.ConditionSkillBindTime;

            case CommonDefine.ConditionST.StateDown:
            return BattleParams.instance.ConditionStateDownTime;

            case CommonDefine.ConditionST.Swoon:
            return BattleParams.instance.ConditionSwoonGiveTime;
            default:
            return 0f;
        }
    }

    // 状態異常のビットシフト
    public static int ConditionShift(int conditiontype)
    {
        // Turns a condition index into a single-bit mask: 3 gives 8. C# masks an int shift count
        // to its low five bits.
        int num = 1;
        num <<= conditiontype;
        return num;
    }

    // 状態異常タイプ
    public static CommonDefine.ConditionST IntToConditionST(int idx)
    {
        // Indices 11 and above map to None; lower values are cast directly.
        if (idx >= 11) return CommonDefine.ConditionST.None;
        return (CommonDefine.ConditionST)idx;
    }

    public static CommonDefine.ConditionST ConditionToConditionST(CommonDefine.Condition idx)
    {
        // Maps the two enums by name; Poisoning maps to Poison and DefenceDown to DefenseDown.
        // Unlisted values give None.
        switch (idx)
        {
            case CommonDefine.Condition.Confusion:
            return CommonDefine.ConditionST.Confusion;

            case CommonDefine.Condition.Paralyze:
            return CommonDefine.ConditionST.Paralyze;

            case CommonDefine.Condition.Blind:
            return CommonDefine.ConditionST.Blind;

            case CommonDefine.Condition.Poisoning:
            return CommonDefine.ConditionST.Poison;

            case CommonDefine.Condition.HateUp:
            return CommonDefine.ConditionST.HateUp;

            case CommonDefine.Condition.AttackDown:
            return CommonDefine.ConditionST.AttackDown;

            case CommonDefine.Condition.DefenceDown:
            return CommonDefine.ConditionST.DefenseDown;

            case CommonDefine.Condition.SpeedDown:
            return CommonDefine.ConditionST.SpeedDown;

            case CommonDefine.Condition.SkillBind:
            return CommonDefine.ConditionST.SkillBind;

            case CommonDefine.Condition.StateDown:
            return CommonDefine.ConditionST.StateDown;

            case CommonDefine.Condition.Swoon:
            return CommonDefine.ConditionST.Swoon;

            default:
            return CommonDefine.ConditionST.None;
        }
    }

    public static CommonDefine.Condition ConditionSTToCondition(CommonDefine.ConditionST idx)
    {
        switch (idx)
        {
            case CommonDefine.ConditionST.Confusion:
            return CommonDefine.Condition.Confusion;

            case CommonDefine.ConditionST.Paralyze:
            return CommonDefine.Condition.Paralyze;

            case CommonDefine.ConditionST.Blind:
            return CommonDefine.Condition.Blind;

            case CommonDefine.ConditionST.Poison:
            return CommonDefine.Condition.Poisoning;

            case CommonDefine.ConditionST.HateUp:
            return CommonDefine.Condition.HateUp;

            case CommonDefine.ConditionST.AttackDown:
            return CommonDefine.Condition.AttackDown;

            case CommonDefine.ConditionST.DefenseDown:
            return CommonDefine.Condition.DefenceDown;

            case CommonDefine.ConditionST.SpeedDown:
            return CommonDefine.Condition.SpeedDown;

            case CommonDefine.ConditionST.SkillBind:
            return CommonDefine.Condition.SkillBind;

            case CommonDefine.ConditionST.StateDown:
            return CommonDefine.Condition.StateDown;

            case CommonDefine.ConditionST.Swoon:
            return CommonDefine.Condition.Swoon;

            default:
            // Unlisted values map to Condition.Num.
            return CommonDefine.Condition.Num;
        }
    }

    // DPSを計算して設定する
    public static void UpdateDps(CharacterStatus attackerStatus, SkillBase skillbase)
    {
        // Stores the CalcDamageDps result on the status.
        int dps = CalcDamageDps(attackerStatus, skillbase);
        attackerStatus.dps = (dps);
    }

    // 返却用結果状態異常
    public class ResultCondition
    {
        /// <summary>
        /// Index-aligned arrays: a condition id, its effect and its duration per entry.
        /// </summary>
        public int[] conditions;
        public float[] effect;
        public float[] time;
    }

    // -------------------- 能力値ボーナス --------------------
    public static float EnemyKindDamageBoost(AttackInfo attackInfo, CharacterStatus attackerStatus, CharacterStatus attackTargetStatus)
    {
        // Sums the bonuses for every kind flag set on the target, so a target with several flags
        // collects several bonuses. bonusDamageBoost counts once per matching flag.
        float standRate = 0f;

        // 標的の種類が適切なら攻撃力を増加させる

        // プランクトンに対して与ダメージアップ
        if (attackTargetStatus.plankton)
        {
            if (attackInfo.enemyKind == CommonDefine.EnemyKind.Plankton) {
                standRate += attackInfo.bonusDamageBoost;
            }
            standRate += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.PlanktonDamageUp);
        }
        // ボーンエネミーに対して与ダメージアップ
        if (attackTargetStatus.bone)
        {
            if (attackInfo.enemyKind == CommonDefine.EnemyKind.Bone) {
                standRate += attackInfo.bonusDamageBoost;
            }
            standRate += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.BoneDamageUp);
        }

        // ドラゴンに対して与ダメージアップ
        if (attackTargetStatus.dragon)
        {
            if (attackInfo.enemyKind == CommonDefine.EnemyKind.Dragon) {
                standRate += attackInfo.bonusDamageBoost;
            }
            standRate += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.DragonDamageUp);
        }
        // 四足エネミーに対して与ダメージアップ
        if (attackTargetStatus.fourLeg)
        {
            if (attackInfo.enemyKind == CommonDefine.EnemyKind.FourLeg) {
                standRate += attackInfo.bonusDamageBoost;
            }
            standRate += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.FourLegDamageUp);
        }
        // 二足エネミーに対して与ダメージアップ
        if (attackTargetStatus.twoLeg)
        {
            if (attackInfo.enemyKind == CommonDefine.EnemyKind.TwoLeg) {
                standRate += attackInfo.bonusDamageBoost;
            }
            standRate += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
        }
        // BossNPCに対して与ダメージアップ
        if (attackTargetStatus.bossNPC)
        {
            if (attackInfo.enemyKind == CommonDefine.EnemyKind.BossNPC) {
                standRate += attackInfo.bonusDamageBoost;
            }
            standRate += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.BossNPCDamageUp);
        }
        // 強化ユニットに対して与ダメージアップ
        if (attackTargetStatus.strengthenUnit)
        {
            if (attackInfo.enemyKind == CommonDefine.EnemyKind.StrengthenUnit) {
                standRate += attackInfo.bonusDamageBoost;
            }
            standRate += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.StrengthenUnitDamageUp);
        }
        // 生産ユニットに対して与ダメージアップ
        if (attackTargetStatus.productionUnit)
        {
            if (attackInfo.enemyKind == CommonDefine.EnemyKind.ProductionUnit) {
                standRate += attackInfo.bonusDamageBoost;
            }
            standRate += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.ProductionUnitDamageUp);
        }
        // 防御ユニットに対して与ダメージアップ
        if (attackTargetStatus.defenseUnit)
        {
            if (attackInfo.enemyKind == CommonDefine.EnemyKind.DefenseUnit) {
                standRate += attackInfo.bonusDamageBoost;
            }
            standRate += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.DefenseUnitDamageUp);
        }
        // どのユニットでも効く
        if (attackTargetStatus.strengthenUnit || attackTargetStatus.defenseUnit || attackTargetStatus.productionUnit)
        {
            // The all-unit block adds on top of the specific unit bonus. A strengthen unit hit
            // with enemyKind StrengthenUnit, bonus 0.3, StrengthenUnitDamageUp 0.1 and
            // AllUnitDamageUp 0.05 yields 0.45 plus the UnitDamageUp passive.
            if (attackInfo.enemyKind == CommonDefine.EnemyKind.AllUnit) {
                standRate += attackInfo.bonusDamageBoost;
            }
            standRate += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.AllUnitDamageUp);
            // ユニットに対する与ダメージアップパッシブスキル
            standRate += attackerStatus.GetPassiveSkillValue(CommonDefine.PassiveSkillType.UnitDamageUp, attackInfo.chainInfo.skillID);
        }
        return standRate;
    }

    // -------------------- DPS用能力値ボーナス --------------------
    public static float EnemyKindDamageBoostDPS(CharacterStatus attackerStatus)
    {

        // 敵種ごとのボーナスのうち最大値を返す
        string[] ENEMY = {"lzm","nom","bhm","mtr","sft","imp","fnx","wuf","ldn","sbm","skb","dbs","drh","srn","shg","sst","strunit","defunit","prounit","boss"};
        // The maximum starts at 0, so negative bonuses never lower the result.
        float standRate = 0f;
        float value = 0f;
        for (int i = 0; i < ENEMY.Length; i++)
        {
            // Each name yields the sum of the bonus parameters listed for it in VirtualEnemyFight.
            value = VirtualEnemyFight(ENEMY[i], attackerStatus);
            if(standRate < value)
            {
                standRate = value;
            }
        }
        return standRate;
    }

    ///<summary>
    ///アクティブスキルの能力係数を取得する
    ///</summary>
    public static bool CheckActiveSkillBonusDPS(CharacterStatus attackerStatus, string searchSkillID, out float value, SkillBase skillbase, CommonDefine.Condition targetCondition)
    {
        // Compares the skill ID as a string. Matching entries are summed, and a null skillbase
        // gives false with value 0.
        bool result = false;
        value = 0f;
        foreach (var activeSkill in attackerStatus.activeSkills)
        {
            string id = activeSkill.id.ToString();
            if(id == searchSkillID && skillbase != null)
            {
                var skillParam = skillbase.GetSkillParam(activeSkill.id, activeSkill.lv);
                // Reads the effect for the target condition at the skill's own level.
                value += skillbase.GetEffect(skillParam, targetCondition);
                result = true;
            }
        }
        return result;
    }

    public static float VirtualEnemyFight(string enemyname, CharacterStatus attackerStatus)
    {
        // ステータスを確認し、倍率として返す
        float value = 0f;
        // Each listed name adds one or two bonus parameters. Unknown names return 0.
        switch(enemyname)
        {
            case "lzm":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
                break;
            }
            case "nom":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
                break;
            }
            case "bhm":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.FourLegDamageUp);
                break;
            }
            case "mtr":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
                break;
            }
            case "sft":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
                break;
            }
            case "imp":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.PlanktonDamageUp);
                break;
            }
            case "fnx":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.PlanktonDamageUp);
                break;
            }
            case "wuf":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.FourLegDamageUp);
                break;
            }
            case "ldn":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.FourLegDamageUp);
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.DragonDamageUp);
                break;
            }
            case "sbm":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.BoneDamageUp);
                break;
            }
            case "skb":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
                break;
            }
            case "dbs":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.BoneDamageUp);
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.PlanktonDamageUp);
                break;
            }
            case "drh":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
                break;
            }
            case "srn":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.PlanktonDamageUp);
                break;
            }
            case "shg":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
                break;
            }
            case "sst":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.TwoLegDamageUp);
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.BoneDamageUp);
                break;
            }
            // 強化ユニット
            case "strunit":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.StrengthenUnitDamageUp);
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.AllUnitDamageUp);
                break;
            }
            // 防御ユニット
            case "defunit":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.DefenseUnitDamageUp);
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.AllUnitDamageUp);
                break;
            }
            // 生産ユニット
            case "prounit":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.ProductionUnitDamageUp);
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.AllUnitDamageUp);
                break;
            }
            // ボス
            case "boss":
            {
                value += attackerStatus.GetBonusParameter(CommonDefine.BonusParam.BossNPCDamageUp);
                break;
            }
        }
        return value;
    }
}
