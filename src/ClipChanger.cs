/*
 * Records which clip goes in each slot of an AnimatorOverrideController that wraps the Animator's
 * own controller, and writes those choices to it. Setters that take clips only store them in
 * fields, and UpdateBaseClips copies the seven base slots into the map, so they reach the Animator
 * on the next OverrideClip(). Setters that take an index or a stage pick a stored clip and write
 * its slot at once.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// キャラクターのモーションを AnimatorOverrideController の枠に差し替える
/// </summary>
public class ClipChanger : MonoBehaviour
{
	public AnimationClip waitClip;
	public AnimationClip runClip;
	public AnimationClip downClip;
	public AnimationClip wakeupClip;
	public AnimationClip comboAClip;
	public AnimationClip comboBClip;
	public AnimationClip comboCClip;
	public AnimationClip damageSClip;
	public AnimationClip damageLClip;
	public AnimationClip damageLLClip;
	public AnimationClip[] skills;
	public AnimationClip[] stunClips;
	public AnimationClip[] provocations;

	private Animator animator;
	private AnimatorOverrideController overrideController;
	// 枠の名前 → いま入っているモーション
	private Dictionary<string, AnimationClip> clips = new Dictionary<string, AnimationClip>();

	void Start()
	{
		InitOverrideController();
		OverrideClip();
	}

	private void InitOverrideController()
	{
		// Once the controller exists this returns at once. With no Animator the controller stays
		// null, and the next call tries again.
		if (overrideController != null)
		{
			return;
		}
		animator = GetComponent<Animator>();
		if (animator == null)
		{
			return;
		}
		overrideController = new AnimatorOverrideController();
		// The original controller is given to the override before the swap, because the override's
		// slots come from that controller.
		overrideController.runtimeAnimatorController = animator.runtimeAnimatorController;
		animator.runtimeAnimatorController = overrideController;
	}

	/// <summary>
	/// AnimatorOverrideController の準備ができたか
	/// </summary>
	public bool isAnimatorOverrideControllerInit()
	{
		return overrideController != null;
	}

	public void SetBaseClip(AnimationClip stay, AnimationClip run, AnimationClip down, AnimationClip wakeup)
	{
		waitClip = stay;
		runClip = run;
		downClip = down;
		wakeupClip = wakeup;
	}

	public void SetComboClip(AnimationClip comboA, AnimationClip comboB, AnimationClip comboC)
	{
		comboAClip = comboA;
		comboBClip = comboB;
		comboCClip = comboC;
	}

	public void SetSkillClip(AnimationClip[] skillClips)
	{
		skills = skillClips;
	}

	/// <summary>
	/// 使うスキルのモーションを Skill 枠に入れる
	/// </summary>
	public void SetSkillClip(int index)
	{
		// A missing array or an out-of-range index leaves the Skill slot unchanged. With three
		// skills, index 3 is ignored.
		if (skills != null && 0 <= index && index < skills.Length)
		{
			OverrideClip("Skill", skills[index]);
		}
	}

	public void SetDamageClip(AnimationClip damageS, AnimationClip damageL, AnimationClip damageLL)
	{
		damageSClip = damageS;
		damageLClip = damageL;
		damageLLClip = damageLL;
	}

	/// <summary>
	/// ダメージ段階 (1:小 2:大 3:特大) のモーションを Damage 枠に入れる
	/// </summary>
	public void SetDamageClip(int damageStage)
	{
		AnimationClip clip = null;
		switch (damageStage)
		{
		case 1:
			clip = damageSClip;
			break;
		case 2:
			clip = damageLClip;
			break;
		case 3:
			clip = damageLLClip;
			break;
		}
		// A stage outside 1 to 3, or a stage whose clip is unset, leaves the Damage slot as it
		// was.
		if (clip != null)
		{
			OverrideClip("Damage", clip);
		}
	}

	public void SetStunClip(AnimationClip[] stun)
	{
		stunClips = stun;
		if (stun != null && stun.Length > 0)
		{
			// Only the first clip is recorded, and only in the map. It reaches the Animator on the
			// next OverrideClip().
			clips["Stun"] = stun[0];
		}
	}

	public void SetProvocationClip(AnimationClip[] clipList)
	{
		provocations = clipList;
	}

	/// <summary>
	/// アピール番号 (1 から) のモーションを Appeal 枠に入れ、その長さを返す. ないときは 0
	/// </summary>
	public float SetProvocationClip(int number)
	{
		// number counts from 1. With three clips, 3 reads provocations[2], and 4 returns 0 without
		// touching the Appeal slot.
		if (provocations == null || number < 1 || number > provocations.Length || provocations[number - 1] == null)
		{
			return 0.0f;
		}
		AnimationClip clip = provocations[number - 1];
		OverrideClip("Appeal", clip);
		return clip.length;
	}

	/// <summary>
	/// リザルトのモーションを勝ち/負けの枠に入れる
	/// </summary>
	public void SetResultClips(AnimationClip resultClip, bool isVictory)
	{
		OverrideClip(isVictory ? "Win" : "Lose", resultClip);
	}

	/// <summary>
	/// 枠に入っているモーションを返す
	/// </summary>
	public AnimationClip GetClip(string name)
	{
		// Refreshing first makes base clips set since the last OverrideClip() show up here. An
		// unknown name returns null.
		UpdateBaseClips();
		AnimationClip clip;
		clips.TryGetValue(name, out clip);
		return clip;
	}

	/// <summary>
	/// 基本モーションとコンボを Animator に反映する
	/// </summary>
	public void OverrideClip()
	{
		UpdateBaseClips();
		InitOverrideController();
		if (overrideController == null)
		{
			return;
		}
		// Writes every recorded slot, including ones set before the controller existed.
		foreach (KeyValuePair<string, AnimationClip> pair in clips)
		{
			overrideController[pair.Key] = pair.Value;
		}
	}

	/// <summary>
	/// 名前の枠に指定のモーションを入れる
	/// </summary>
	public void OverrideClip(string name, AnimationClip clip)
	{
		// The slot is recorded before the controller check, so a later OverrideClip() can still
		// apply it.
		clips[name] = clip;
		InitOverrideController();
		if (overrideController != null)
		{
			overrideController[name] = clip;
		}
	}

	private void UpdateBaseClips()
	{
		// These keys are rewritten from the fields each time. After OverrideClip("Run", x), the
		// next GetClip or OverrideClip() puts runClip back in Run.
		clips["Wait"] = waitClip;
		clips["Run"] = runClip;
		clips["Down"] = downClip;
		clips["WakeUp"] = wakeupClip;
		clips["ComboA"] = comboAClip;
		clips["ComboB"] = comboBClip;
		clips["ComboC"] = comboCClip;
	}
}
