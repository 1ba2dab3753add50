/*
 * A debug page that lists animation FBX files under the battle 3D asset folder matching a search
 * pattern, with one button per file. Each button's listener carries its file path and calls
 * OnClick with it. OnClick opens the motion confirm page for that file, activates the target
 * character and prepares its skill state. For characters with a CharaAnimation it also looks up
 * skill parameters for every slot in the first motion set whose clip name matches.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class DebugBattlePageMotionSelect : DebugBattlePageBase
{
  /// <summary>
  /// Listeners pairing each file button with its asset path.
  /// </summary>
  private List<DebugButtomEventListener<string>> m_DebugButtons = new List<DebugButtomEventListener<string>>();

  //---------------------------------------------------------------------------

  public DebugBattlePageMotionSelect( string search )
    : base( "DebugBattlePageMotionSelect.prefab" )
  {
    m_DebugButtons.ForEach( btn => { if ( null != btn ) { btn.Dispose(); } } );
    m_DebugButtons.Clear();

    // The pattern requires an "@" after the search word, so "Cha" gives "*Cha*@*.fbx".
    string[] fileNames = DebugBattleCheckUtility.GetDirectoryFiles( "Assets/Battle/3D Assets/", "*" + search + "*@*.fbx" );

    foreach ( string file in fileNames )
    {
      Button btn               = behaviour.AddButton( file );
      DebugButtomEventListener<string> listener
        = new DebugButtomEventListener<string>( btn, file );
      m_DebugButtons.Add( listener );
    }

    m_DebugButtons.ForEach( btn =>
    {
      btn.callbacks.Add( OnClick );
    } );

    // The Move button is found under the panel rather than the content root and opens the
    // character move page.
    Button moveButton = TALDAREN.Utility.GetComponentDeep<Button>( behaviour.panel, "Move" );
    moveButton.onClick.AddListener( this.OnClickMoveButton );
  }

  //---------------------------------------------------------------------------

  public DebugBattlePageMotionSelect( string search, string weapon )
    : base( "DebugBattlePageMotionSelect.prefab" )
  {
    m_DebugButtons.ForEach( btn => { if ( null != btn ) { btn.Dispose(); } } );
    m_DebugButtons.Clear();

    // The weapon text goes after the "@"; the weapon select page passes an empty word, which gives
    // "*Cha*@**.fbx".
    string[] fileNames = DebugBattleCheckUtility.GetDirectoryFiles( "Assets/Battle/3D Assets/", "*" + search + "*@*" + weapon + "*.fbx" );

    foreach ( string file in fileNames )
    {
      Button btn               = behaviour.AddButton( file );
      DebugButtomEventListener<string> listener
        = new DebugButtomEventListener<string>( btn, file );
      m_DebugButtons.Add( listener );
    }

    m_DebugButtons.ForEach( btn =>
    {
      btn.callbacks.Add( OnClick );
    } );

    Button moveButton = TALDAREN.Utility.GetComponentDeep<Button>( behaviour.panel, "Move" );
    moveButton.onClick.AddListener( this.OnClickMoveButton );
  }

  //---------------------------------------------------------------------------

  public override string GetName()
  {
    return ( "モーション選択画面." );
  }

  //---------------------------------------------------------------------------

  private void OnClick( string path )
  {
    if ( null == DebugBattleCheckOperator.instance ) { return; }
    if ( null == DebugBattleCheckOperator.instance.targetCharacter ) { return; }

    GameObject target = DebugBattleCheckOperator.instance.targetCharacter;

    DebugBattleCheckGUI gui = DebugBattleCheckOperator.instance.gui;
    if ( null == gui ) { return; }

    // The confirm page is built lazily by the GUI and titled with the file name alone, without its
    // directory.
    gui.AddPage( () => new DebugBattlePageMotionConfirm( Path.GetFileName( path ) ) );

    target.SetActive( true );
    // DontRequireReceiver keeps the "Visible" message from raising an error when no component
    // handles it.
    target.SendMessage( "Visible", 1, SendMessageOptions.DontRequireReceiver );

    CharaAnimation charaAnimation = target.GetComponent<CharaAnimation>();

    if ( null != charaAnimation )
    {
      // カスタムクリップを検索・取得
      AnimationClip clip = DebugBattleCheckUtility.LoadDatabaseAssetAtPath<AnimationClip>( path );

      SkillBase    skills = target.GetComponent<SkillBase>();
      CharacterStatus status = target.GetComponent<CharacterStatus>();
      Arm         arm    = target.GetComponent<Arm>();

      // The method stops if the clip fails to load or if any of the three components is missing.
      if ( null == clip )  { return; }
      if ( null == status ){ return; }
      if ( null == skills ){ return; }
      if ( null == arm )   { return; }

      // The target is marked as executing a skill built from its SkillBase with both numeric
      // arguments set to 0.
      status.currentSkillExecuted = new CharacterStatus.Skill( skills, 0, 0 );

      if ( arm.motionSets == null || 0 >= arm.motionSets.Length ) { return; }
      if ( arm.motionSets[0].skills == null ) { return; }
      if ( skills.skills == null ) { return; }
      if ( status.activeSkills == null ) { return; }

      // モーションからスキル修正を取得
      for ( int i = 0; i < arm.motionSets[0].skills.Length; i++ )
      {
        AnimationClip aClip = arm.motionSets[0].skills[i];
        if ( clip.name != aClip.name ) { continue; }
        // A matching slot beyond the end of SkillBase.skills throws instead of reading out of
        // range.
        if ( skills.skills.Length <= i ) { throw new System.Exception( "length mismatch of Arm.motionSets and SkillBase.skills."); }

        skills.GetSkillParam( skills.skills[i].id, status.level );
      }
    }
    else
    {
      PixieConstructorController scripting = target.GetComponent<PixieConstructorController>();

      if ( null != scripting )
      {
        // カスタムクリップを検索・取得
        AnimationClip clip = DebugBattleCheckUtility.LoadDatabaseAssetAtPath<AnimationClip>( path );
      }
    }
  }

  //---------------------------------------------------------------------------

  private void OnClickMoveButton()
  {
    if ( null == DebugBattleCheckOperator.instance ) { return; }
    if ( null == DebugBattleCheckOperator.instance.gui ) { return; }

    // Opens the character move page when the operator and its GUI exist.
    DebugBattleCheckOperator.instance.gui.AddPage<DebugBattlePageCharacterMove>();
  }
}
