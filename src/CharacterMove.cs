/*
 * Moves a character with a CharacterController toward a destination. Velocity eases toward
 * walkSpeed, the character turns to face its movement or a forced direction, and gravity applies
 * while airborne. An active knock-back replaces all normal movement until its time runs out, then
 * calls its callback. Offsets added through AddMove are applied in the next movement and then
 * cleared. In translate mode the transform is moved directly instead of through the controller.
 * Outside NavigationManager's automatic mode, arrived is set when the character is close to the
 * destination or has nearly stopped.
 */
using System;
using UnityEngine;

public class CharacterMove : MonoBehaviour {
  /// <summary>
  /// Subtracted from the y velocity, scaled by Time.deltaTime, each frame the controller is not
  /// grounded.
  /// </summary>
  private const float GravityPower = 0.98f;
  /// <summary>
  /// Arrival is declared within this horizontal distance of the destination.
  /// </summary>
  private const float StoppingDistance = 0.6f;

  public class KnockBackParameter {
    public float time;
    public Vector3 length = Vector3.zero;
  }

  /// <summary>
  /// During a knock-back the offset along length follows L(1 - ((T - t)/T)^2). It moves fast at
  /// first and settles exactly at start + length when t reaches T.
  /// </summary>
  private class KnockBackTask {
    public KnockBackTask(KnockBackParameter param, Vector3 startPos, Action endCallback) {
      this.start = startPos;
      this.length = param.length;
      this.maxTime = param.time;
      this.endCallback = endCallback;
    }

    public Vector3 start {get; private set;}
    public Vector3 length {get; private set;}
    public Vector3 end {
      get {
        return start + length;
      }
    }
    public float time;
    public float maxTime {get; private set;}
    public Action endCallback {get; private set;}

    public Vector3 GetVelocity(float nowTime, Vector3 nowPos) {
      // For example, with length (2,0,0), T 0.5 and t 0.25, the factor is 1 - 0.25 = 0.75, so the
      // target offset is (1.5,0,0). The return value is the displacement from the current position
      // to that point.
      Vector3 velocity = length * (1f - Mathf.Pow((maxTime - nowTime) / maxTime, 2));
      // x(t) = L(1-(t-T/T)^2) + s - X
      Vector3 pos = velocity + start - nowPos;
      return pos;
    }
  }

  public float walkSpeed = 3.0f;
  public float walkSpeedSave {get; private set;}
  public float rotationSpeed = 180;
  private CharacterController characterController;
  private Vector3 velocity = Vector3.zero;
  private bool arrived = false;
  private Vector3 additionalMove = Vector3.zero;

  private bool forceRotate = false;
  private Vector3 forceRotateDirection;
  private float forceRotateRatio;
  public Vector3 destination;
  private bool suspend;
  private ActorCtrl actorCtrl;

  private bool charaRotate = false;

  private KnockBackTask knockBackTask;

  public bool tranlateMode = false;

  public Vector3 Velocity {
    get {
      return velocity;
    }
  }

  void Awake() {
    walkSpeedSave = walkSpeed;
  }
  
  void Start() {
    characterController = GetComponent<CharacterController>();
    destination = transform.position;
    actorCtrl = GetComponent<ActorCtrl>();
  }
  
  void Update() {
    if (knockBackTask != null) {
      Vector3 velocity = knockBackTask.GetVelocity(knockBackTask.time, base.transform.localPosition);

      // ノックバックで浮かないようにY成分を消す
      velocity.y = 0;

      // The displacement is applied directly, not multiplied by deltaTime, and the downward unit
      // keeps the controller pressed to the ground.
      characterController.Move(velocity + (Vector3.down) + additionalMove);
      additionalMove = Vector3.zero;

      knockBackTask.time += Time.deltaTime;

      if (knockBackTask.maxTime <= knockBackTask.time) {
        if (knockBackTask.endCallback != null) {
          knockBackTask.endCallback();
        }

        knockBackTask = null;
      }

      // Normal steering, gravity and arrival checks are all skipped while a knock-back runs.
      return;
    }

    if (characterController == null) {
      //エディターでのみ発生する
      return;
    }

    if(!characterController.enabled) {
      return;
    }



    bool isAuto = NavigationManager.IsEnable();
    //接地しているかの確認
    if (characterController.isGrounded || tranlateMode) {
      Vector3 destination = this.destination;
      // Setting the destination's height to the character's own makes distance and direction
      // purely horizontal.
      destination.y = transform.position.y;

      Vector3 diff = destination - transform.position;
      float distance = diff.magnitude;
      diff.Normalize();
      float walkSpeed = suspend ? 0.0f : this.walkSpeed;

      if(!isAuto) {
        // Once set, arrived stays true until SetDestination or SetArrive clears it.
        arrived = arrived || distance < StoppingDistance;
      }

      Vector3 targetVelocity = Vector3.zero;
      Vector3 currentVelocity = this.velocity;
      if (arrived) {
        destination = transform.position;
      } else {
        velocity.y = 0;
        targetVelocity = diff * walkSpeed;
      }

      // Lerping toward the target changes speed gradually; when arrived, the target is zero, so
      // the character slows down.
      velocity = Vector3.Lerp(velocity, targetVelocity, CommonMath.instance.fastInterpolationRatio);

      if (isAuto) {
        float movement = velocity.magnitude * Time.deltaTime;
        // In automatic mode this step keeps a frame from overshooting the destination. For
        // example, speed 3 over 0.5 s covers 1.5; with a distance of 1, velocity becomes diff * 1.
        if (movement > distance){
          velocity = diff * distance;
        }
      }

      //妙な挙動をする場合はここを疑う
      if (!forceRotate) {
        // The character faces its direction of travel while moving; otherwise, with charaRotate
        // set, it snaps to the player's input direction.
        if (velocity.magnitude > 0.1f && !arrived && diff.magnitude > float.Epsilon) {
          Quaternion targetRotation = Quaternion.LookRotation(diff);
          this.transform.rotation = Quaternion.Slerp(this.transform.rotation, targetRotation, CommonMath.instance.slowInterpolationRatio);
        }else
        if(this.charaRotate) {
          Vector3 dir = Vector3.zero;

          if (actorCtrl.playerInput != null) {
            dir = actorCtrl.playerInput.GetMove();
            if (dir != Vector3.zero) {
              diff = dir;
              forceRotateDirection = dir;
              Quaternion targetRotation = Quaternion.LookRotation(dir);
              this.transform.rotation = targetRotation;
            }
          }
        }
      } else {
        Quaternion targetRotation = Quaternion.LookRotation(forceRotateDirection);
        this.transform.rotation = Quaternion.Slerp(this.transform.rotation, targetRotation, forceRotateRatio);
      }
      // Restores the y velocity saved before steering, so a fall in progress is not lost.
      velocity.y = currentVelocity.y;
    }

    if (!characterController.isGrounded) {
      //重力を加える
      velocity += Vector3.down * GravityPower * Time.deltaTime;
    } else {
      velocity.y = 0;
    }

    // Tiny horizontal components are snapped to zero, so the later zero check can skip the Move
    // call.
    if (velocity.x > -0.001 && velocity.x < 0.001) {
      velocity.x = 0.0f;
    }

    if (velocity.z > -0.001 && velocity.z < 0.001) {
      velocity.z = 0.0f;
    }

    Vector3 gravity = Vector3.zero;

    if(this.characterController.isGrounded) {
      // A constant downward push while grounded keeps the controller reporting isGrounded on the
      // next Move.
      gravity = Vector3.down;
    }

    if (!tranlateMode) {
      if (velocity + additionalMove != Vector3.zero) {
          this.characterController.Move(velocity * Time.deltaTime + gravity + additionalMove);
      }
    } else {
      velocity.y = 0;
      transform.Translate(velocity * Time.deltaTime + additionalMove, Space.World);
    }

    // 必ずゼロになる場合はMove関数を呼ばない

    additionalMove = Vector3.zero;

    if (!isAuto) {
      if (tranlateMode) {
        if (velocity.magnitude < 0.1f) {
          arrived = true;
        }
      } else {
        // Uses the controller's actual velocity, so a character blocked by an obstacle also counts
        // as arrived.
        if (characterController.velocity.magnitude < 0.1f) {
          arrived = true;
        }
      }
    }

    // The forced rotation ends once the character faces within about 8 degrees of the target,
    // since cos 8° is about 0.99.
    if (forceRotate && Vector3.Dot(transform.forward, forceRotateDirection) > 0.99f) {
      forceRotate = false;
    }
  }

  public void SetDestination(Vector3 destination) {
    this.arrived = false;
    this.destination = destination;
  }

  /// <summary>
  /// 向きを指定する。
  /// </summary>
  public void SetDirection(Vector3 direction, bool instantRotate = false) {
    this.forceRotateDirection = direction;
    this.forceRotateDirection.y = 0.0f;
    this.forceRotateDirection.Normalize();
    forceRotate = true;
    // A ratio of 1.0 makes the Slerp reach the target in one frame.
    forceRotateRatio = instantRotate ? 1.0f : CommonMath.instance.slowInterpolationRatio;
  }

  /// <summary>
  /// 移動を止める。
  /// 移動目標をその場にすることで停止していることになる
  /// </summary>
  public void StopMove() {
    destination = transform.position;
    arrived = true;
  }

  /// <summary>
  /// 即座に移動を止める。
  /// 移動目標をその場にすることで停止していることになる
  /// Move方式はそのまま移動しようとするので、就くことに止まる
  /// </summary>
  public void StopMoveImm() {
    destination = transform.position;

    if(characterController != null && characterController.isGrounded) {
      // Velocity is kept while airborne, so an ongoing fall continues.
      velocity = Vector3.zero;
    }

    arrived = true;
  }

  /// <summary>
  /// 回転を止める。
  /// 回転先が自動で決まる
  /// </summary>
  public void StopRotate() {
    forceRotate = false;
  }

  /// <summary>
  /// CharacterControllerのMoveのひっつき対策
  /// </summary>
  /// <param name="vec"></param>
  public void AddMove(Vector3 vec) {
    additionalMove += vec;
  }

  public void KnockBack(KnockBackParameter param) {
    KnockBack(param, null);
  }

  public void KnockBack(KnockBackParameter param, Action endCallback) {
    if (param == null) {
      return;
    }

    // A zero-length knock-back is ignored, which also keeps GetVelocity from dividing by a zero
    // maxTime.
    if(param.time == 0) {
      return;
    }

    // This replaces any running knock-back without calling that knock-back's callback.
    knockBackTask = new KnockBackTask(param, transform.localPosition, endCallback);
  }

  public void CancelKnockBack () {
    if (knockBackTask != null) {
      if (knockBackTask.endCallback != null) {
        // The callback runs on cancellation as well as on normal completion.
        knockBackTask.endCallback();
      }

      knockBackTask = null;
    }
  }

  /// <summary>
  /// 到着したか
  /// </summary>
  /// <returns></returns>
  public bool Arrived() {
    return arrived;
  }

  /// <summary>
  /// CPUで移動不可の場合に外部から呼ばれる。
  /// </summary>
  /// <param name="flag"></param>
  public void SetArrive(bool flag) {
    arrived = flag;
  }

  public void SuspendMove() {
    suspend = true;
  }

  public void ResumeMove() {
    suspend = false;
  }

  public bool IsSuspended() {
    return suspend;
  }

  /// <summary>
  /// 速度変更
  /// </summary>
  /// <param name="ratio"></param>
  public void ChangeWalkSpeed(float ratio) {
    // The ratio applies to the speed saved in Awake, so repeated calls do not compound. For
    // example, ratio 0.5 with the default 3 gives 1.5.
    walkSpeed = walkSpeedSave * ratio;
  }

  /// <summary>
  /// 指定：関数を呼んだフレームが終わったら設定する.
  /// FALSEの設定は敵／味方の双方でActorのUpdateの最後に実行する.
  /// ActorUpdate.. 完了後にFALSEをセットする.
  /// </summary>
  /// <param name="flag"></param>
  public void SetCharaRatate(bool flag) {
    charaRotate = flag;
  }
}
