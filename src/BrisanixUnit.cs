/*
 * Extends the shared Unit behaviour for buildings with game-specific visuals and menu handling. It
 * sets default active menus once logic is attached, and spawns or swaps range ring effects sized
 * by the effect ranges. On a level change it swaps the model, plays an upgrade effect sized per
 * unit type, refreshes related UI and plays a sound. The construction, upgrade and removal
 * handlers close the active menu when this building is the selected one.
 */
using UnityEngine;
using System.Collections;
using TALDAREN.Logic;
using TALDAREN;

public class BrisanixUnit : Unit {
  [SerializeField] EffectEventReciver effecter;

  /// <summary>
  /// Per-type override of the upgrade effect scale, set in the inspector.
  /// </summary>
  [System.Serializable]
  public class FigureSize {
    public BrisanixUnitTypes unitType;
    public float size;
  }
  public FigureSize[] figureSizes;

  void Start() {
    base.Start();

    StartCoroutine( CreateDefaultActiveMenu() );
  }

  /// <summary>
  /// Only counts debriTimeRemain down and clamps it at zero; it does not call the base Update.
  /// </summary>
  protected override void Update () {
    if(debriTimeRemain > 0f) {
      debriTimeRemain -= Time.deltaTime;
      if(debriTimeRemain < 0) {
        debriTimeRemain = 0;
      }
    }
  }

  /// <summary>
  /// Waits each frame until logic is attached, then sets three default menu groups, the last of
  /// them empty.
  /// </summary>
  IEnumerator CreateDefaultActiveMenu() {
    while( _logic == null ) {
      yield return null;
    }
    _logic.aDefaultActiveMenus = new int[][] { new int[]{0}, new int[]{5}, new int[]{} };
  }

  /// <summary>
  /// Tombs get no range effect. Ranges come from the logic when it exists, otherwise from info with
  /// 0 as its first argument.
  /// </summary>
  protected override void SetRangeEffect( bool enable ) {
    int lv = level;
    if(lv < 0) {
      lv = 0;
    }

    // 遺跡は効果範囲を設定しない
    if(isTomb) {
      return;
    }

    attackRangeMax = (logic == null) ?
        info.GetEffectMaxRange(0, buildingType) :
        logic.effectMaxRange;
    attackRangeMin = (logic == null) ?
        info.GetEffectMinRange(0) :
        logic.effectMinRange;

    // Loop effects are spawned as children named after their prefab, so the disabling branch can
    // find them by name.
    if(enable) {
      if(attackRangeMax > 0 && maxRangeLoopEffectPrefab != null) {
        GameObject effect = Instantiate(maxRangeLoopEffectPrefab, this.transform.position, this.transform.rotation) as GameObject;
        effect.transform.parent = this.transform;
        effect.transform.localPosition = Vector3.zero;
        effect.name = maxRangeLoopEffectPrefab.name;
        ShurikenScaler scaler = effect.GetComponent<ShurikenScaler>();
        scaler.SetScale(attackRangeMax);
      }
      if(attackRangeMin > 0 && minRangeLoopEffectPrefab != null) {
        GameObject effect = Instantiate(minRangeLoopEffectPrefab, this.transform.position, this.transform.rotation) as GameObject;
        effect.transform.parent = this.transform;
        effect.transform.localPosition = Vector3.zero;
        effect.name = minRangeLoopEffectPrefab.name;
        ShurikenScaler scaler = effect.GetComponent<ShurikenScaler>();
        scaler.SetScale(attackRangeMin);
      }
    }
    else {
      // A found loop effect is destroyed and the matching out effect takes its place; if no loop
      // child is found, nothing is spawned.
      if(attackRangeMax > 0 && maxRangeOutEffectPrefab != null) {
        Transform maxLoopObj = this.transform.FindChild( maxRangeLoopEffectPrefab.name );
        if(maxLoopObj != null) {
          Destroy( maxLoopObj.gameObject );

          GameObject effect = Instantiate(maxRangeOutEffectPrefab, this.transform.position, this.transform.rotation) as GameObject;
          effect.transform.parent = this.transform;
          effect.transform.localPosition = Vector3.zero;
          effect.name = maxRangeOutEffectPrefab.name;
          ShurikenScaler scaler = effect.GetComponent<ShurikenScaler>();
          scaler.SetScale(attackRangeMax);
        }
      }
      if(attackRangeMin > 0 && minRangeOutEffectPrefab != null) {
        Transform minLoopObj = this.transform.FindChild( minRangeLoopEffectPrefab.name );
        if(minLoopObj != null) {
          Destroy( minLoopObj.gameObject );

          GameObject effect = Instantiate(minRangeOutEffectPrefab, this.transform.position, this.transform.rotation) as GameObject;
          effect.transform.parent = this.transform;
          effect.transform.localPosition = Vector3.zero;
          effect.name = minRangeOutEffectPrefab.name;
          ShurikenScaler scaler = effect.GetComponent<ShurikenScaler>();
          scaler.SetScale(attackRangeMin);
        }
      }
    }
  }

  /// <summary>
  /// The model swap happens first, so renderers are collected again afterwards; a building in the
  /// inventory keeps its cached position.
  /// </summary>
  public override void OnLevelChanged(bool isQuickFinished) {
    base.OnLevelChanged(isQuickFinished);

    // 【アップグレード完了時に行うもの】
    // ・モデルの差し替え
    // ・エフェクトの再生

    Vector3 cachePosition = this.transform.position;
    UnitManager.instance.ChangeUnitModel( this.gameObject, unitType, level );
    if(inInventory) {
      this.transform.position = cachePosition;
    }

    SendMessage("OnUpgraded", SendMessageOptions.DontRequireReceiver);

    // マテリアルの差し替えを行う
    renderers = GetComponentsInChildren<Renderer>();

    GameObject effect = effecter.EffectPlay( "UpgradeEffect" );
    ShurikenScaler scaler = effect.GetComponent<ShurikenScaler>();
    float size = 1f;

    // The first figureSizes entry for this unit type sets the scale; otherwise the smaller tile
    // side is used, so a 3 by 4 building gets 3.
    bool isFind = false;
    foreach(var itm in figureSizes) {
      if(this.unitType == (int)itm.unitType) {
        size = itm.size;
        isFind = true;
        break;
      }
    }
    if(!isFind) {
      int tileX, tileZ;
      GetUnitSize(out tileX, out tileZ);
      size = tileX > tileZ ? tileZ : tileX;
    }
    scaler.SetScale(size);

    if(TALDAREN.GameController.instance.selected == this) {
      // 選択中の建物が選択解除されるので、メニューを閉じる
      BrisanixActiveMenuManager.instance.Close(false);
    }

    switch(unitType) {
    case (int)BrisanixUnitTypes.UnitTypeCenterOfTown:
      BrisanixShop_AllNewItemBadge.S_UpdateBadge();   // モンスターサーカス、ドラゴンファームタブバッジ更新
      break;
    }

    // Building type 102 refreshes the pixie count in the edit room UI, and 201 refreshes the
    // resource info.
    switch(this.buildingType) {
    case 102:
      TALDAREN.SingletonMonoBehaviour<EditRoom_SceneUIController>.instance.RefreshPixiesNum();
      break;

    case 201:
      // リソースを更新する
      Singleton<LogicResource>.instance.RefreshInfos();
      break;
    }

    // Level-up quests are checked only for upgrades that were not quick-finished.
    if(isQuickFinished == false) {
      UnitManager.instance.CallLvupQuest(this.logic.unitType, this.level);
    }

    // Reaching level 1 plays its own sound; higher levels choose the sound by whether the upgrade
    // was quick-finished.
    if(level == 1) {
      BrisanixSoundManager.se.Play(Brisanix.SE.ID_199);
    }
    else {
      if(isQuickFinished) {
        BrisanixSoundManager.se.Play(Brisanix.SE.ID_084);
      }
      else {
        BrisanixSoundManager.se.Play(Brisanix.SE.ID_200);
      }
    }
  }


  /// <summary>
  /// As in the other lifecycle handlers here, the base handler runs first and the menu is closed
  /// afterwards if this building is selected.
  /// </summary>
  public override void OnConstructionStart() {
    base.OnConstructionStart();

    if(TALDAREN.GameController.instance.selected == this) {
      // 選択中の建物が選択解除されるので、メニューを閉じる
      BrisanixActiveMenuManager.instance.Close(false);
    }
  }

  public override void OnConstructionFinished() {
    base.OnConstructionFinished();

    // マテリアルの差し替えを行う
    renderers = GetComponentsInChildren<Renderer>();

    if(TALDAREN.GameController.instance.selected == this) {
      // 選択中の建物が選択解除されるので、メニューを閉じる
      BrisanixActiveMenuManager.instance.Close(false);
    }
  }

  public override void OnRemoveFinished() {
    base.OnRemoveFinished();

    if(TALDAREN.GameController.instance.selected == this) {
      BrisanixActiveMenuManager.instance.Close(false);
    }
  }
}
