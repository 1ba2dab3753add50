/*
 * Plays battle sound effects and voices through BrisanixSoundManager, with volume and pan set by
 * the source's position relative to a listener. Awake keeps the first component as the static
 * instance and destroys any later one. Positional overloads play only when the source and the
 * listener fall in the same floor grid cell. The two-argument forms take the listener from
 * BattleSceneCtrl and, if none exists, play without position, while the Try forms skip playback
 * instead. Loop variants return the sound manager's handle, or -1 when nothing played, for use
 * with StopSe.
 */
using UnityEngine;
using TALDAREN;

/// <summary>
///バトル中にSEを再生するクラス
/// </summary>
public class BattleSEPlayer : MonoBehaviour {
  /// <summary>
  /// バトルのSE(番号は Brisanix.SE のキューに続く)
  /// </summary>
  public enum SE {
    /// <summary>
    /// The first value is fixed at 500 and each later member counts up by one; callers pass these
    /// as ints that are cast to Brisanix.SE.
    /// </summary>
    DamageSlash = 500,
    DamageSlashCritical,
    DamageAxe,
    DamageAxeCritical,
    DamageKnax,
    DamageKnaxCritical,
    DamageBow,
    DamageBowCritical,
    DamageSilk,
    DamageSilkCritical,
    DamageExplode,
    DamageExplosion,
    CounterSuccess,
    EnemyIdle,
    GlowSymbolSweat,
    HP_Ippatu_Effect
  }

  /// <summary>
  /// This is the distance in world units at which volume falls to zero.
  /// </summary>
  public float soundRange = 18.0f;
  public static BattleSEPlayer instance = null;

  void Awake() {
    if (instance == null) {
      instance = this;
    } else {
      // Destroy(this) removes only this duplicate component, not its GameObject.
      Destroy(this);
    }
  }

  public void SEPlay(int no, Vector3 sourcePosition, Vector3 listnerPosition) {
    GridVector2 playerGrid = FloorGridUtil.WoldToGrid(listnerPosition);
    GridVector2 sorceGrid = FloorGridUtil.WoldToGrid(sourcePosition);

    // A source in another grid cell is dropped completely, however close it is in world space.
    if (playerGrid.x == sorceGrid.x && playerGrid.z == sorceGrid.z)
    {
      float volume, pan;
      CalcPanVolume(sourcePosition, listnerPosition, out volume, out pan);
      BrisanixSoundManager.se.PlayPan((Brisanix.SE)no, volume, pan);
    }
  }

  public void SEPlay(int no, Vector3 sourcePosition) {
    if (BattleSceneCtrl.instance == null) {
      // With no scene controller, the sound still plays, but without volume or pan adjustment.
      SEPlay(no);
      return;
    }
    
    if (BattleSceneCtrl.instance.soundListenerTransform == null) {
      SEPlay(no);
      return;
    }
    
    SEPlay(no, sourcePosition, BattleSceneCtrl.instance.soundListenerTransform.position);
  }

  /// <summary>
  /// リスナーが存在しない場合は再生しない
  /// </summary>
  /// <param name="no"></param>
  /// <param name="sourcePosition"></param>
  public void SETryPlay(int no, Vector3 sourcePosition) {
    if (BattleSceneCtrl.instance == null) {
      return;
    }

    if (BattleSceneCtrl.instance.soundListenerTransform == null) {
      return;
    }

    SEPlay(no, sourcePosition, BattleSceneCtrl.instance.soundListenerTransform.position);
  }

    /// <summary>
    /// Plays at the manager's default settings and returns its handle.
    /// </summary>
    public int SEPlay(int no) {
      return BrisanixSoundManager.se.Play((Brisanix.SE)no);
    }


  public int SEPlayLoop(int no, Vector3 sourcePosition, Vector3 listnerPosition) {
    GridVector2 playerGrid = FloorGridUtil.WoldToGrid(listnerPosition);
    GridVector2 sorceGrid = FloorGridUtil.WoldToGrid(sourcePosition);

    if (playerGrid.x == sorceGrid.x && playerGrid.z == sorceGrid.z)
    {
      float volume, pan;
      CalcPanVolume(sourcePosition, listnerPosition, out volume, out pan);
      return BrisanixSoundManager.se.PlayPan((Brisanix.SE)no, volume, pan);
    }
    // -1 means the source was in another grid cell and nothing was played.
    return -1;
  }

  public int SEPlayLoop(int no, Vector3 sourcePosition) {
    if (BattleSceneCtrl.instance == null) {
      // Without a listener this falls back to the unpositioned SEPlay and returns that handle.
      return SEPlay(no);
    }

    if (BattleSceneCtrl.instance.soundListenerTransform == null) {
      return SEPlay(no);
    }

    return SEPlayLoop(no, sourcePosition, BattleSceneCtrl.instance.soundListenerTransform.position);
  }

  /// <summary>
  /// リスナーが存在しない場合は再生しない
  /// </summary>
  /// <param name="no"></param>
  /// <param name="sourcePosition"></param>
  public int SETryPlayLoop(int no, Vector3 sourcePosition) {
    if (BattleSceneCtrl.instance == null) {
      return -1;
    }

    if (BattleSceneCtrl.instance.soundListenerTransform == null) {
      return -1;
    }

    return SEPlayLoop(no, sourcePosition, BattleSceneCtrl.instance.soundListenerTransform.position);
  }

  public void StopSe(int handle) {
    BrisanixSoundManager.se.Stop(handle);
  }


  public void VoicePlay(int no, Vector3 sourcePosition, Vector3 listnerPosition) {
    GridVector2 playerGrid = FloorGridUtil.WoldToGrid(listnerPosition);
    GridVector2 sorceGrid = FloorGridUtil.WoldToGrid(sourcePosition);

    if (playerGrid.x == sorceGrid.x && playerGrid.z == sorceGrid.z)
    {
      float volume, pan;
      CalcPanVolume(sourcePosition, listnerPosition, out volume, out pan);
      BrisanixSoundManager.voice.PlayPan(no, volume, pan);
    }
  }
  
  public void VoicePlay(int no, Vector3 sourcePosition) {
    if (BattleSceneCtrl.instance == null) {

      VoicePlay(no);
      return;
    }
    
    if (BattleSceneCtrl.instance.soundListenerTransform == null) {
      VoicePlay(no);
      return;
    }
    
    VoicePlay(no, sourcePosition, BattleSceneCtrl.instance.soundListenerTransform.position);
  }
  
  /// <summary>
  /// リスナーが存在しない場合は再生しない
  /// </summary>
  /// <param name="no"></param>
  /// <param name="sourcePosition"></param>
  public void VoiceTryPlay(int no, Vector3 sourcePosition) {
    if (BattleSceneCtrl.instance == null) {
      return;
    }
    
    if (BattleSceneCtrl.instance.soundListenerTransform == null) {
      return;
    }
    
    VoicePlay(no, sourcePosition, BattleSceneCtrl.instance.soundListenerTransform.position);
  }
  
  public int VoicePlay(int no) {
    return BrisanixSoundManager.voice.Play((Brisanix.VOICE)no);
  }

  /// <summary>
  /// 音量とパンを計算する
  /// </summary>
  /// <param name="source"></param>
  /// <param name="listner"></param>
  /// <param name="volume"></param>
  /// <param name="pan"></param>
  private void CalcPanVolume(Vector3 source, Vector3 listner, out float volume
                             , out float pan)
  {
    // Volume falls linearly with distance. With soundRange 18, a distance of 9 gives 1 - 0.5 =
    // 0.5, and 18 or more gives 0.
    volume = 1 - Mathf.Clamp(Vector3.Distance(source, listner) / soundRange, 0, 1);

    Camera mainCam = Camera.main;
    //ワールド座標からスクリーン座標への変換
    Vector3 dir = mainCam.WorldToScreenPoint(source) - mainCam.WorldToScreenPoint(listner);
    // Depth is dropped, so pan depends only on the on-screen direction from listener to source.
    dir.z = 0;
    
    pan = 0;
    // normalized.x runs from -1 (source to the left on screen) to 1 (to the right). A source
    // straight above gives 0. When both points project to the same spot, pan stays 0 so a zero
    // vector is never normalized.
    if (dir.magnitude > 0.0001f) {
      pan = dir.normalized.x;
    }
  }
}
