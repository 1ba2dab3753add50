/*
 * Drives a character's Animator from its CharacterStatus each frame: speed, combo stage, skill
 * trigger, damage reactions, down and wake-up, HP and appeal motions. Update compares status
 * values with cached previous values, so most parameters and triggers are set only when something
 * changes. Before each trigger fires, ClipChanger swaps in the clip variant for that skill, damage
 * stage or appeal. EnterWaitState marks the attack finished, ends a playing skill and clears the
 * damage reaction. An appeal runs for its clip length through a coroutine and hides the weapon
 * renderers until it ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// キャラクターのアニメーションを管理する
/// </summary>
public class CharaAnimation : Photon.MonoBehaviour {
  public delegate void AnimationNotify();

  /// <summary>
  /// Raised from EnterWaitState only when a skill was both requested through OnUseSkill and
  /// actually triggered in Update.
  /// </summary>
  public event AnimationNotify OnSkillAnimatoinFinished;
  
  private Animator animator;
  private CharacterStatus status;
  private Vector3 prePosition;
  public bool isDown = false;
  private bool isAttackFinished = false;
  private bool isAppeal = false;
  private bool isAppealFinished = false;
  public bool isSkillUsing {get; private set;}
  private bool isSkillPlaying = false;
  
  private int prevComboStage = -1;
  private float prevSpeed = 0.0f;
  private int activeDamageStage = 0;

  private ClipChanger clipChanger;
  private EquipmentChanger2 eqChanger;
  private bool setResultMotion = false;
  private CharacterMove characterMove;
  private float loopStartTime = 0.0f;
  private float loopEndTime = 0.0f;

  private AnimatorStateInfo stateInfo;

  // パフォーマンス関連用
  private int waitStateHash;
  private int prevSkillTrigger;

  private System.Collections.IEnumerator appealEndCoroutine = null;

  /// <summary>
  /// 攻撃が終了したか
  /// </summary>
  /// <returns></returns>
  public bool IsAttackFinished() {
    return isAttackFinished;
  }

  /// <summary>
  /// アピール中か
  /// </summary>
  /// <returns></returns>
  public bool IsAppeal() {
    return isAppeal;
  }

  /// <summary>
  /// アピールが終了したか
  /// </summary>
  /// <returns></returns>
  public bool IsAppealFinished() {
    return isAppealFinished;
  }

  private void EndAttack() {
  }

  private void EnterWaitState() {
    if (!isAttackFinished) {
      isAttackFinished = true;
    }

    if (isSkillUsing == true && isSkillPlaying) {
      isSkillUsing = false;
      isSkillPlaying = false;
      // This call has no null check, so a handler must be subscribed by the time a skill animation
      // returns to wait.
      OnSkillAnimatoinFinished();
    }

    if(activeDamageStage > 0) {
      activeDamageStage = 0;
      // Resetting status.damageStage keeps Update from firing the same damage reaction again.
      status.damageStage = 0;
    }
  }

  private void Start() {
    animator = GetComponent<Animator>();
    status = GetComponent<CharacterStatus>();
    clipChanger = GetComponent<ClipChanger>();
    eqChanger = GetComponent<EquipmentChanger2>();
    characterMove = GetComponent<CharacterMove>();
    status.OnAttacking += OnChangeAttakingProperty;
    status.OnUseSkill += OnUseSkill;
    animator.SetBool("isMine", photonView.isMine);
    animator.SetInteger("ComboStage", -1);
    prePosition = transform.position;
    prevComboStage = -1;
    waitStateHash = Animator.StringToHash("Base Layer.Wait");
    setResultMotion = false;
  }

  private void Update() {
    //動いているかの確認
    Vector3 move = transform.position - prePosition;
    // Characters without controllable input get their speed from the change in position per frame;
    // controllable ones use CharacterMove's velocity. For example, moving 0.1 units in 0.02 s
    // gives Speed 5.
    bool isAutoPlaye = status.actor.playerInput == null || !status.actor.playerInput.isControllable();
    float speed = isAutoPlaye ? move.magnitude / Time.deltaTime : characterMove.Velocity.magnitude;
    if (speed != prevSpeed) {
      animator.SetFloat("Speed", speed);
    }
    prevSpeed = speed;

    AnimatorStateInfo nextState = animator.GetNextAnimatorStateInfo(0);
    
    // If the animator is already blending back to Wait while the character still moves faster than
    // 0.5, it cross-fades to Run over 0.2 s instead.
    if(speed > 0.5f && nextState.fullPathHash == waitStateHash && animator.IsInTransition(0)) {
      animator.CrossFade("Run", 0.2f);
    }

    // ComboStage を Animator へ反映
    int comboStage = status.comboStage;
    if (!status.attacking) {
      // -1 means not attacking, which matches the value set in Start.
      comboStage = -1;
    }
    if (comboStage != prevComboStage) {
      prevComboStage = comboStage;
      animator.SetInteger("ComboStage", comboStage);
    }

    if(prevSkillTrigger != status.skillTrigger) {
      // A new positive trigger selects skill clip index skillTrigger - 1. For example, trigger 2
      // uses clip 1.
      if(status.skillTrigger > 0) {
        clipChanger.SetSkillClip(status.skillTrigger - 1);
        animator.SetTrigger("Skill");
        animator.Update(0.0f); // ボーンを動かすだけ
        isSkillPlaying = true;
      }
    }
    prevSkillTrigger = status.skillTrigger;
    
    if (!isDown && status.died && !setResultMotion) {
      SetDown();
    }

    if (isDown && status.died){
          // ダウン状態に戻らないための処置。
      // 権利キャラのボタンを連打してたら、「WakeUp」トリガー(が溜まる)→ ダウン状態に「WakeUp」トリガーが発動→ wait状態に戻る
      // WakeUpで、Waitに戻り始める前にDownトリガー発動→Downに戻る→......
      if (animator.GetCurrentAnimatorStateInfo(0).fullPathHash != Animator.StringToHash("Base Layer.Down")) {
        SetDown();
      }
    }

    // A reaction is considered when none is active, when a higher stage than the active one
    // arrives, or when a dead character receives stage 2 or 3. For example, active 1 and new 2
    // replaces the reaction.
    if (activeDamageStage == 0 || activeDamageStage < status.damageStage || status.died && (status.damageStage == 2 || status.damageStage == 3)) {
      // スキル使用中のダメージモーションによる中断処理は無しにしました。
      if (status.damageStage == 4) {
        // ダウン
      } else if (0 < status.damageStage) {
        // A living character always plays the new reaction; a dead one does so only when the stage
        // rises to 2 or 3.
        if (!status.died || (activeDamageStage < status.damageStage && (status.damageStage == 2 || status.damageStage == 3))) {
          if (0 < activeDamageStage) {
            activeDamageStage = 0;
          }
          clipChanger.SetDamageClip(status.damageStage);
          animator.SetTrigger("Damage");
          animator.SetInteger("DamageStage", status.damageStage);
          activeDamageStage = status.damageStage;

          if (!isDown) {
            // Unless the character is already down, a pending Down trigger is discarded so it does
            // not fire after the damage motion.
            animator.ResetTrigger("Down");
          }
          // Attack Trigger は強制解除
          if (!isAttackFinished) {
            isAttackFinished = true;
          }
          if (isAppeal) {
            AppealStop();
          }
        } else {
          // ダメージモーションが上書きされない場合はstatus.damageStageは使用されない
          status.damageStage = 0;
        }
      }
    }

    // HP is pushed to the animator every frame, not only when it changes.
    animator.SetInteger("HP", status._np_HP);

    // A non-zero appealNumber starts an appeal. isAppealFinished is cleared only after
    // appealNumber has returned to 0, so IsAppealFinished reads true until the Update after the
    // appeal ends.
    if (!isAppeal && status.appealNumber != 0) {
      AppealStart(status.appealNumber);
    } else if (isAppealFinished && status.appealNumber == 0) {
      isAppealFinished = false;
    }
    
    // Once the status is no longer dead, a downed character wakes up. Down is reset first so it
    // cannot fire again.
    if (isDown && !status.died) {
      isDown = false;

      animator.ResetTrigger("Down");
      animator.SetTrigger("WakeUp");
    }

    prePosition = transform.position;
  }

  private void SetDown() {
    isDown = true;
    animator.SetTrigger("Down");

    // Attack Trigger は強制解除
    if (!isAttackFinished) {
      isAttackFinished = true;
    }
    if (isAppeal) {
      AppealStop();
    }
    characterMove.SetCharaRatate(false);
  }

  /// <summary>
  /// アピールを開始する
  /// </summary>
  public void AppealStart(int number) {
    StopAppealEndCoroutine();

    float appealLength = clipChanger.SetProvocationClip(number);
    // The appeal is refused when the clip length is 0, the character is down, or a damage reaction
    // is active. It still reports finished and clears appealNumber, so Update does not retry it
    // every frame.
    if (appealLength == 0.0f || isDown || activeDamageStage != 0) {
      isAppealFinished = true;
      status.appealNumber = 0;
      return;
    }

    isAppeal = true;
    isAppealFinished = false;

    if (!isAttackFinished) {
      isAttackFinished = true;
    }

    // アニメーション中は武器を消す
    if (eqChanger != null && eqChanger.weapon != null) {
      foreach (GameObject it in eqChanger.weapon.GetObjects()) {
        it.GetComponent<Renderer>().enabled = false;
      }
    }

    animator.SetTrigger("Appeal_Start");
    animator.ResetTrigger("Appleal_End");

    // The enumerator is kept so StopAppealEndCoroutine can cancel exactly this run.
    appealEndCoroutine = AppealEndCoroutine(appealLength);
    StartCoroutine(appealEndCoroutine);
  }


  private IEnumerator AppealEndCoroutine(float length) {
    yield return new WaitForSeconds(length);

    AppealEnd();
  }

  private void StopAppealEndCoroutine() {
    if (appealEndCoroutine != null) {
      StopCoroutine(appealEndCoroutine);
      appealEndCoroutine = null;
    }
  }

  private void AppealEnd() {
    // 武器を元に戻す
    if (eqChanger != null && eqChanger.weapon != null) {
      foreach (GameObject it in eqChanger.weapon.GetObjects()) {
        it.GetComponent<Renderer>().enabled = true;
      }
    }

    animator.SetTrigger("Appleal_End");
    isAppeal = false;
    isAppealFinished = true;
    // Clearing appealNumber lets Update reset isAppealFinished on a later frame.
    status.appealNumber = 0;
  }

  /// <summary>
  /// アピールのコルーチンを止める。
  /// </summary>
  public void AppealStop() {
    StopAppealEndCoroutine();

    AppealEnd();
  }
  
  public void Down() {
    animator.SetTrigger("Down");
  }

  private void OnChangeAttakingProperty(bool attaking) {
    if (attaking) {
      isAttackFinished = false;
    }
  }

  private void OnUseSkill(int no) {
    // Skill numbers of 0 or less are ignored.
    if (0 < no) {
      isSkillUsing = true;
    }
  }

  /// <summary>
  /// リザルト画面で使用するモーションを設定する
  /// </summary>
  /// <param name="resultClip"></param>
  /// <param name="isVictory"></param>
  public void SetResult(AnimationClip resultClip, bool isVictory) {
    // SetResult can run before Start, so the components are fetched here if they are still
    // missing.
    if (clipChanger == null) {
      clipChanger = GetComponent<ClipChanger>();
    }
    if (animator == null) {
      animator = GetComponent<Animator>();
    }
    
    isDown = false;
    animator.ResetTrigger("Down");
    animator.ResetTrigger("Skill");
    animator.ResetTrigger("Appeal_Start");
    animator.ResetTrigger("Appeal_End");
    // This flag stops Update from calling SetDown for a dead character once the result motion is
    // set.
    setResultMotion = true;
    clipChanger.SetResultClips(resultClip, isVictory);
  }

  public void SetDown(bool flag) {
    isDown = flag;
  }

  /// <summary>
  /// Calls to this method are removed from builds compiled without the DEBUG symbol.
  /// </summary>
  [System.Diagnostics.Conditional("DEBUG")]
  public void SetClip(AnimationClip clip) {
    // 再生表情確認用
    if (clipChanger == null) {
      clipChanger = GetComponent<ClipChanger>();
      if (clipChanger == null) {
        return;
      }
    }
    
    clipChanger.SetBaseClip(clip, clip, clip, clip);
    clipChanger.OverrideClip();
  }
}
