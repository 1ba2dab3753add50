/*
 * A debug page where the weapon for motion checking is chosen. It builds one button per entry of a
 * fixed dictionary that holds a single "Common" entry with an empty search word. A click remembers
 * the operator's current weapon master ID and pushes a motion select page for "Cha" files filtered
 * by that entry's search word. When this page becomes visible again after a later page closes, it
 * re-equips and re-instantiates the player with the remembered weapon.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Worker;

public class DebugBattlePageMotionWeaponSelect : DebugBattlePageBase
{
  private List<DebugButtomEventListener<DicValue>> m_DebugButtons;
  private int                                      m_SelectWeapon;
  
  //---------------------------------------------------------------------------

  public DebugBattlePageMotionWeaponSelect()
    : base( "DebugBattlePageScrollCommon.prefab" )
  {
    // -1 means nothing has been chosen, and OnBackVisible does nothing until a button has been
    // clicked.
    this.m_SelectWeapon = -1;

    m_DebugButtons = new List<DebugButtomEventListener<DicValue>>();
    m_DebugButtons.ForEach( btn => { if ( null != btn ) { btn.Dispose(); } } );
    m_DebugButtons.Clear();

    // Each key becomes a button label, and its value carries the search word used after the "@" in
    // the file pattern.
    Dictionary<string, DicValue> words = new Dictionary<string, DicValue>()
    {
      { "Common", new DicValue( string.Empty, 0, 1 ) }
    };

    foreach ( var word in words )
    {
      Button btn = behaviour.AddButton( word.Key );
      DebugButtomEventListener<DicValue> listener
        = new DebugButtomEventListener<DicValue>( btn, word.Value );
      m_DebugButtons.Add( listener );
    }

    m_DebugButtons.ForEach( btn =>
    {
      btn.callbacks.Add( OnClick );
    } );

    if ( null == behaviour.panelRect ) { return; }

    // Widens the scroll panel to 300 and keeps its height.
    behaviour.panelRect.sizeDelta = new Vector3( 300.0f, behaviour.panelRect.sizeDelta.y );
  }

  //---------------------------------------------------------------------------

  public override string GetName()
  {
    return ( "モーションを確認する武器を選択してください." );
  }

  //---------------------------------------------------------------------------

  protected override void OnBackVisible()
  {
    // Skips recreation when no weapon has been chosen yet.
    if ( this.m_SelectWeapon == -1 ) { return; }

    // 消されているかもしれないので再作成
    RecreatePlayer( this.m_SelectWeapon );
  }

  //---------------------------------------------------------------------------

  private void OnClick( DicValue value )
  {
    if ( null == DebugBattleCheckOperator.instance ) { return; }

    // The weapon equipped at click time is kept so that RecreatePlayer can restore it later.
    this.m_SelectWeapon = DebugBattleCheckOperator.instance.equipments.weaponMasterID;

    DebugBattleCheckGUI gui = DebugBattleCheckOperator.instance.gui;
    if ( null == gui ) { return; }

    // The entry's search word becomes the weapon part of the motion file pattern.
    gui.AddPage( () => new DebugBattlePageMotionSelect( "Cha", value.searchWord ) );
  }

  //---------------------------------------------------------------------------

  private void RecreatePlayer( int weapon )
  {
    if ( null == DebugBattleCheckOperator.instance ) { return; }

    // Unknown weapon IDs leave the current player untouched.
    if ( WorkerMasterData.instance.weaponMaster.ContainsKey( weapon ) )
    {
      PlayerGen.EquipmentsDesc setting = DebugBattleCheckOperator.instance.equipments;
      // The equipment set is updated with the weapon before the player is instantiated, so the new
      // player carries that weapon.
      setting.weapon = new TALDAREN.Network.CommonResponse.SubDescription.EquipInfo( weapon );

      DebugBattleCheckOperator.instance.SetupPlayerEquipments( setting );
      DebugBattleCheckOperator.instance.InstantiatePlayer();
    }
  }

  //========================================
  private struct DicValue
  {
    public string searchWord;
    public int    minId;
    public int    maxId;

    /// <summary>
    /// Orders the bounds so that DicValue("", 5, 2) gets minId 2 and maxId 5.
    /// </summary>
    public DicValue( string search, int min, int max )
    {
      this.searchWord = search;
      this.minId      = Mathf.Min( min, max );
      this.maxId      = Mathf.Max( min, max );
    }
  }
}
