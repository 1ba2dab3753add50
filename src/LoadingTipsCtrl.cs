/*
 * Picks one loading-screen tip from the master data and drives its show and hide animation. Setup
 * first hides the tip, then takes a one-time snapshot of player state: level, tutorial progress,
 * the scene being left and the one being entered, and the last battle result. It keeps only the
 * tips whose condition ids all pass, using checker objects chosen by each condition's type number,
 * and picks one of them by weight. It then writes the tip's localized text into the label. Showing
 * it is left to SetVisible(true), which plays the widget's tweens and calls back when the main
 * alpha tween ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class LoadingTipsCtrl : MonoBehaviour
{
	#region private
	/// <summary>
	/// Player-state view read by the condition checkers. The properties have protected setters, so
	/// values are fixed once built, and GetUnits may return null when no unit data exists.
	/// </summary>
	abstract class IUserInfomationForTips
	{
		public abstract List<TALDAREN.Logic.LogicUnit> GetUnits( int unittype, System.Func<TALDAREN.Logic.LogicUnit,bool> match ) ;

		public virtual TipsMaster.TipsConditionSceneID prevScene{ get; protected set; }
		public virtual TipsMaster.TipsConditionSceneID nextScene{ get; protected set; }
		public virtual TipsMaster.TipsConditionTutorialState tutorialState{ get; protected set; }
		public virtual bool isVictory{ get; protected set; }
		public virtual int userRank{ get; protected set; }
	}

	/// <summary>
	/// Reads every value once in the constructor from global singletons, so the snapshot reflects
	/// the moment Setup ran, not later changes.
	/// </summary>
	class UserInfomationForTips : IUserInfomationForTips
	{
		#region public
		/// <summary>
		/// Maps the scene through ConvertScene2TipsSceneID before filling the snapshot, so Battle
		/// and Result are refined by the current battle mode.
		/// </summary>
		public UserInfomationForTips( Scene next ) : this(LoadingTipsCtrl.ConvertScene2TipsSceneID(next)){}

		public UserInfomationForTips( TipsMaster.TipsConditionSceneID next )
		{
			var gameInfo = GameInfoBrisanix.instance;
			var sceneManager = TALDAREN.SingletonMonoBehaviour<BrisanixSceneChangeManager>.instance;
			var logicDatabase = TALDAREN.Logic.LogicDataBase.instance;
			var myData = ( logicDatabase == null ) ? null : logicDatabase.GetPlayerData() as BrisanixLogicPlayerData;
			var battleCtrl = BattleSceneCtrl.instance;
			// A nonzero stored value means this is the first load after the tutorial. It overrides
			// every other tutorial check below.
			var isFirstLoadAfterTutorial = ( 0 != PlayerPrefs.GetInt(GameInfoBrisanix.PLAYER_PREFS_IS_FIRST_LOAD_AFTER_TUTORIAL, 0) );
			
			// With no player data the rank is 0, so "rank at least N" conditions fail for any N
			// above 0.
			this.userRank = ( myData == null ) ? 0 : myData.level ;
			// With no battle controller the snapshot counts as a victory.
			this.isVictory = (null == battleCtrl) ? true : battleCtrl.isWin;
			// With no scene manager the previous scene is taken as Scene.Other, which falls to the
			// default branch of ConvertScene2TipsSceneID and becomes None.
			this.prevScene = LoadingTipsCtrl.ConvertScene2TipsSceneID( (Scene)((null == sceneManager) ? (int)Scene.Other : (int)sceneManager.currentScene) );
			this.nextScene = next;
			
			// Priority is: first load after the tutorial gives Doing, a registered user gives
			// Finish, otherwise the game info's tutorial state is mapped. If game info is also
			// missing, Finish stands.
			this.tutorialState = TipsMaster.TipsConditionTutorialState.Finish;
			if( isFirstLoadAfterTutorial )
			{
				this.tutorialState = TipsMaster.TipsConditionTutorialState.Doing;
			}
			else if( TALDAREN.UserSetting.isUserRegister() )
			{
				this.tutorialState = TipsMaster.TipsConditionTutorialState.Finish;
			}
			else if( null != gameInfo )
			{
				switch(gameInfo.currentTutorialState)
				{
				case GameInfoBrisanix.TutorialState.None:   this.tutorialState = TipsMaster.TipsConditionTutorialState.First; break;
				case GameInfoBrisanix.TutorialState.Finish: this.tutorialState = TipsMaster.TipsConditionTutorialState.Finish;break;
				default:                                  this.tutorialState = TipsMaster.TipsConditionTutorialState.Doing; break;
				}
			}
		}

		/// <summary>
		/// Returns the units whose unitType equals the argument and that also pass match. It
		/// returns null, not an empty list, when the database or its unit list is missing, and
		/// every checker treats null as a failed condition.
		/// </summary>
		public override List<TALDAREN.Logic.LogicUnit> GetUnits( int unittype, System.Func<TALDAREN.Logic.LogicUnit,bool> match )
		{
			if( TALDAREN.Logic.LogicDataBase.instance == null ){ return null; }

			var units = TALDAREN.Logic.LogicDataBase.instance.GetAllUnit();
			if( units == null ){ return null; }

			return units.FindAll
			(
				(logic) =>
				{
					return( (unittype == logic.unitType) && match(logic) );
				}
			);
		}
		#endregion
	}

	/// <summary>
	/// Each implementation reads its parameters from the string option fields of one condition row.
	/// Any option that fails to parse makes Check return false, as does a null master or info.
	/// </summary>
	interface IConditionChecker
	{
		bool Check( TipsMaster.TipsConditionMaster master, IUserInfomationForTips info );
	}

	class ConditionUnitLvMore : IConditionChecker
	{
		public ConditionUnitLvMore(){}

		/// <summary>
		/// option01 is the unit type and option02 a minimum level, inclusive. For example, with
		/// option02 "5", owned units of that type at levels 3 and 7 pass, because 7 &gt;= 5.
		/// </summary>
		public bool Check( TipsMaster.TipsConditionMaster master, IUserInfomationForTips info )
		{
			if( ( master == null )|| ( info == null ) ){ return false; }

			int unitType = 0;
			if( ! int.TryParse(master.option01, out unitType) ){ return false; }

			int tipsLevel = 0;
			if( ! int.TryParse(master.option02, out tipsLevel) ){ return false; }

			var units = info.GetUnits( unitType, ( (logic) => ( tipsLevel <= logic.level ) ) );
			if( units == null ){ return false; }
			
			return ( 0 < units.Count );
		}
	}
	class ConditionUnitLvEqualiy : IConditionChecker
	{
		public ConditionUnitLvEqualiy(){}
		
		/// <summary>
		/// True only if some unit of the option01 type has exactly the option02 level.
		/// </summary>
		public bool Check( TipsMaster.TipsConditionMaster master, IUserInfomationForTips info )
		{
			if( ( master == null )|| ( info == null ) ){ return false; }
			
			int unitType = 0;
			if( ! int.TryParse(master.option01, out unitType) ){ return false; }
			
			int tipsLevel = 0;
			if( ! int.TryParse(master.option02, out tipsLevel) ){ return false; }
			
			var units = info.GetUnits(unitType, ( (logic) => ( tipsLevel == logic.level ) ) );
			if( units == null ){ return false; }
			
			return ( 0 < units.Count );
		}
	}
	class ConditionUnitLvBelow : IConditionChecker
	{
		public ConditionUnitLvBelow(){}
		
		/// <summary>
		/// The bound is inclusive: with option02 "5", a unit at level 5 passes, as does one at
		/// level 2.
		/// </summary>
		public bool Check( TipsMaster.TipsConditionMaster master, IUserInfomationForTips info )
		{
			if( ( master == null )|| ( info == null ) ){ return false; }
			
			int unitType = 0;
			if( ! int.TryParse(master.option01, out unitType) ){ return false; }
			
			int tipsLevel = 0;
			if( ! int.TryParse(master.option02, out tipsLevel) ){ return false; }
			
			var units = info.GetUnits( unitType, ( (logic) => ( tipsLevel >= logic.level ) ) );
			if( units == null ){ return false; }
			
			return ( 0 < units.Count );
		}
	}

	class ConditionUserRankMore : IConditionChecker
	{
		public ConditionUserRankMore(){}
		
		/// <summary>
		/// option01 is an inclusive minimum player rank. For example, "10" passes at rank 10 or
		/// above.
		/// </summary>
		public bool Check( TipsMaster.TipsConditionMaster master, IUserInfomationForTips info )
		{
			if( ( master == null )|| ( info == null ) ){ return false; }
			
			int tipsLevel = 0;
			if( ! int.TryParse(master.option01, out tipsLevel) ){ return false; }

			return tipsLevel <= info.userRank;
		}
	}
	class ConditionUserRankEqualiy : IConditionChecker
	{
		public ConditionUserRankEqualiy(){}
		
		public bool Check( TipsMaster.TipsConditionMaster master, IUserInfomationForTips info )
		{
			if( ( master == null )|| ( info == null ) ){ return false; }
			
			int tipsLevel = 0;
			if( ! int.TryParse(master.option01, out tipsLevel) ){ return false; }
			
			return tipsLevel == info.userRank;
		}
	}
	class ConditionUserRankBelow : IConditionChecker
	{
		public ConditionUserRankBelow(){}
		
		/// <summary>
		/// option01 is an inclusive maximum rank. Rank 0, used when player data is missing, passes
		/// any non-negative threshold.
		/// </summary>
		public bool Check( TipsMaster.TipsConditionMaster master, IUserInfomationForTips info )
		{
			if( ( master == null )|| ( info == null ) ){ return false; }
			
			int tipsLevel = 0;
			if( ! int.TryParse(master.option01, out tipsLevel) ){ return false; }
			
			return tipsLevel >= info.userRank;
		}
	}

	class ConditionSceneSequence : IConditionChecker
	{
		public ConditionSceneSequence(){}
		
		/// <summary>
		/// option01 and option02 are bit masks over scene id values, and both the previous and the
		/// next scene must share at least one bit with their mask. For example, mask 6 with a scene
		/// value of 2 gives 2 &amp; 6 = 2, a match. A mask of 0 never matches.
		/// </summary>
		public bool Check( TipsMaster.TipsConditionMaster master, IUserInfomationForTips info )
		{
			if( ( master == null )|| ( info == null ) ){ return false; }
			
			ulong prevScene = 0ul;
			if( ! ulong.TryParse(master.option01, out prevScene) ){ return false; }
			
			ulong nextScene = 0ul;
			if( ! ulong.TryParse(master.option02, out nextScene) ){ return false; }

			var matchPrev = (TipsMaster.TipsConditionSceneID)((ulong)info.prevScene & prevScene);
			var matchNext = (TipsMaster.TipsConditionSceneID)((ulong)info.nextScene & nextScene);
			return ( (0ul < (ulong)matchPrev) && (0ul < (ulong)matchNext) );
		}
	}

	class ConditionTutorial : IConditionChecker
	{
		public ConditionTutorial(){}
		
		/// <summary>
		/// option01 must equal the integer value of the snapshot's tutorial state enum.
		/// </summary>
		public bool Check( TipsMaster.TipsConditionMaster master, IUserInfomationForTips info )
		{
			if( ( master == null )|| ( info == null ) ){ return false; }

			int state = 0;
			if( ! int.TryParse(master.option01, out state) ){ return false; }

			return ((int)info.tutorialState == state);
		}
	}

	class ConditionBattleVictory : IConditionChecker
	{
		public ConditionBattleVictory(){}
		
		/// <summary>
		/// option01 goes through bool.TryParse, so only "true" or "false" (any case) parse; "1" or
		/// "0" fail the check.
		/// </summary>
		public bool Check( TipsMaster.TipsConditionMaster master, IUserInfomationForTips info )
		{
			if( ( master == null )|| ( info == null ) ){ return false; }

			bool victory = false;
			if( ! bool.TryParse(master.option01, out victory) ){ return false; }

			return (info.isVictory == victory);
		}
	}
	#endregion


	/// <summary>
	/// Root of the tip UI. Its TweenAlpha decides whether SetVisible animates at all, and its
	/// UITweener components are the animations that get played.
	/// </summary>
	[SerializeField]private UIWidget m_TipsTipWidget = null;
	[SerializeField]private UILabel m_TipsDescriptionLabel = null;
	[SerializeField]private UISprite m_TipsBackgroundSprite = null;


	#region public
	public bool Setup( Scene nextScene )
	{
		return this.Setup( LoadingTipsCtrl.ConvertScene2TipsSceneID(nextScene) );
	}

	/// <summary>
	/// Always hides the tip first. Returns false when master data is missing, no tip passes its
	/// conditions, or the widget or label reference is missing.
	/// </summary>
	public bool Setup( TipsMaster.TipsConditionSceneID nextScene )
	{
		this.SetVisible(false);

		if( ( null == Worker.WorkerMasterData.instance ) ){ return false; }
		if( Worker.WorkerMasterData.instance.tipsMaster == null ){ return false; }

		var tipsList = SelectTipsInCondition( Worker.WorkerMasterData.instance.tipsMaster, nextScene );
		var tips = RandomTips( tipsList );
		if( tips == null ){ return false; }

		return this.SetupTipsUI(tips);
	}
	
	public void SetVisible( bool active )
	{
		this.SetVisible( active, null );
	}
	/// <summary>
	/// callback runs when the widget's TweenAlpha finishes. If there is no widget or it has no
	/// TweenAlpha, the callback runs at once and nothing is activated, deactivated or played.
	/// </summary>
	public void SetVisible( bool active, System.Action callback )
	{
		UITweener mainTween = null;
		var animationList = new List<UITweener>();
		if( null != m_TipsTipWidget )
		{
			mainTween = m_TipsTipWidget.GetComponent<TweenAlpha>();

			// ＵＩ表示アニメーションを全部見つける
			var tips = m_TipsTipWidget;
			var uweList = tips.GetComponents<UITweener>();
			foreach( var uwe in uweList )
			{
				// nullの場合は次へ
				if( uwe == null ){ continue; }
				
				// リストに格納
				animationList.Add( uwe );
			}
		}

		if( null != mainTween )
		{
			// Clearing drops handlers left by earlier calls. Set then installs only this call's
			// callback, so a reused tween never fires an old callback or an old deactivation.
			mainTween.onFinished.Clear();

			EventDelegate.Set
			(
				mainTween.onFinished,
				() =>
				{
					if( callback == null ){ return; }
					callback();
				}
			);
			
			// The objects are activated before the tweens play, so the tweens run on visible
			// objects and fade them in.
			if(active)
			{
				// 表示オブジェクトをアクティブ
				if( null != m_TipsDescriptionLabel ){ m_TipsDescriptionLabel.cachedGameObject.SetActive(true); }
				if( null != m_TipsBackgroundSprite ){ m_TipsBackgroundSprite.cachedGameObject.SetActive(true); }
				if( null != m_TipsTipWidget ){ m_TipsTipWidget.cachedGameObject.SetActive(true); }
				
				// アニメーション再生
				foreach( var anim in animationList )
				{
					anim.PlayForward();
				}
			}
			else
			{
				// 非表示になったらGameObjectをDeactiveにする
				EventDelegate.Add
				(
					mainTween.onFinished,
					() =>
					{
						// 表示オブジェクトを非アクティブ
						if( null != m_TipsDescriptionLabel ){ m_TipsDescriptionLabel.cachedGameObject.SetActive(false); }
						if( null != m_TipsBackgroundSprite ){ m_TipsBackgroundSprite.cachedGameObject.SetActive(false); }
						if( null != m_TipsTipWidget ){ m_TipsTipWidget.cachedGameObject.SetActive(false); }
					}
				);
				
				// アニメーションを再生
				foreach( var anim in animationList )
				{
					anim.PlayReverse();
				}
			}
		}
		else
		{
			// アニメーション部材が見つからない場合、コールバックは即呼出
			if( callback != null )
			{
				callback();
			}
		}
	}

	/// <summary>
	/// True only when all three references are set and each object's own active flag is on. A
	/// parent being inactive is not checked.
	/// </summary>
	public bool IsVisible()
	{
		return
		(
			( null != m_TipsTipWidget ) &&
			( m_TipsTipWidget.cachedGameObject.activeSelf == true )&&
			( null != m_TipsDescriptionLabel ) &&
			( m_TipsDescriptionLabel.cachedGameObject.activeSelf == true )&&
			( null != m_TipsBackgroundSprite ) &&
			( m_TipsBackgroundSprite.cachedGameObject.activeSelf == true )
		);
	}
	#endregion

	#region private
	/// <summary>
	/// Only the widget and label are required here. A missing background sprite does not stop
	/// setup.
	/// </summary>
	private bool SetupTipsUI( TipsMaster.LoadingTipsMaster tips )
	{
		if( tips == null ){ return false; }
		if( null == m_TipsTipWidget ){ return false; }
		if( null == m_TipsDescriptionLabel ){ return false; }

		m_TipsDescriptionLabel.text = TALDAREN.LocalizeManager.Get( tips.description_localize_key );
		
		return true;
	}

	/// <summary>
	/// Example: weights 1 and 3 give a total of 4. A roll of 2.5 skips the first tip (running total
	/// 1) and picks the second (running total 4). Null entries add no weight and are never picked.
	/// </summary>
	private static TipsMaster.LoadingTipsMaster RandomTips( TipsMaster.LoadingTipsMaster[] tipsArray )
	{
		// 頭から重みを足し込んで1周分の重みを引く
		// 1周した値に対してランダムをかけ、
		// 最初に当たった要素を選ぶ

		// 何も無い場合は何も返しようが無いので、
		// そのままnullを返す
		if( tipsArray == null ){ return null; }
		if( tipsArray.Length <= 0 ){ return null; }

		float maxWeight = 0.0f;
		foreach( var tips in tipsArray )
		{
			if( tips == null ){ continue; }
			
			maxWeight += tips.weight;
		}

		// Unity's float Range can return the maximum itself. In that case no running total exceeds
		// it, and the fallback below returns the last element.
		float res = UnityEngine.Random.Range( 0.0f, maxWeight );
		float current = 0.0f;
		foreach( var tips in tipsArray )
		{
			if( tips == null ){ continue; }
			
			current += tips.weight;
			if( res < current )
			{
				return tips;
			}
		}

		// 計算が合わない場合、無理やり見つける(計算を間違えなければ起こり得ない)
		return tipsArray[tipsArray.Length-1];
	}

	private TipsMaster.LoadingTipsMaster[] SelectTipsInCondition( TipsMaster tipsMaster, TipsMaster.TipsConditionSceneID nextScene )
	{
		return SelectTipsInCondition( tipsMaster, CreateUserInfomation(nextScene) );
	}

	/// <summary>
	/// An empty array comes back when there are no tips. If the condition table or the snapshot is
	/// missing, the whole tip array is returned unfiltered.
	/// </summary>
	private TipsMaster.LoadingTipsMaster[] SelectTipsInCondition( TipsMaster tipsMaster, IUserInfomationForTips info )
	{
		if( tipsMaster == null ){ return new TipsMaster.LoadingTipsMaster[0]; }

		var tipsArray = tipsMaster.mst_loading_tips;
		var conditions = tipsMaster.mst_tips_conditions;
		if( ( tipsArray == null ) || ( tipsArray.Length == 0 ) ){ return new TipsMaster.LoadingTipsMaster[0]; }
		if( conditions == null ){ return tipsMaster.mst_loading_tips; }
		if( info == null ){ return tipsMaster.mst_loading_tips; }

		var CheckInfo = info;
		var tipsList = new List<TipsMaster.LoadingTipsMaster>();
		foreach( var tips in tipsMaster.mst_loading_tips )
		{
			// 条件にあわないものはスキップ
			if( ! CheckCondition(conditions, tips.condition_ids, CheckInfo) ){ continue; }
			
			tipsList.Add( tips );
		}

		return tipsList.ToArray();
	}

	/// <summary>
	/// Conditions combine with AND, and a single failing check excludes the tip. A tip with no ids,
	/// or whose ids match no row or an unknown type, passes.
	/// </summary>
	static bool CheckCondition( TipsMaster.TipsConditionMaster[] masters, uint[] conditionIds, IUserInfomationForTips info )
	{
		if( info == null ){ return true; }
		if( masters == null ){ return true; }
		if( conditionIds == null ){ return true; }
		
		foreach( var conditionId in conditionIds )
		{
			// 条件を見つける
			var conditionInfo = System.Array.Find
			(
				masters,
				(TipsMaster.TipsConditionMaster c)=>( c.id == conditionId )
			);
			if( conditionInfo == null ){ continue; }
			
			// 条件更新関数を作る
			var conditionLogic = CreateConditionCheker( conditionInfo.type );
			if( conditionLogic == null ){ continue; }
			
			// 条件を満たすか判定
			if( ! conditionLogic.Check( conditionInfo, info ) )
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Types 1 to 3 compare unit levels (at least, equal, at most), and 4 to 6 compare player rank
	/// the same way. Type 7 checks the scene transition, 8 the tutorial state and 9 the battle
	/// result. Any other type yields null, which CheckCondition skips.
	/// </summary>
	static IConditionChecker CreateConditionCheker( int type )
	{
		switch( type )
		{
		case 1:  return new ConditionUnitLvMore();
		case 2:  return new ConditionUnitLvEqualiy();
		case 3:  return new ConditionUnitLvBelow();

		case 4:  return new ConditionUserRankMore();
		case 5:  return new ConditionUserRankEqualiy();
		case 6:  return new ConditionUserRankBelow();

		case 7:  return new ConditionSceneSequence();
		case 8:  return new ConditionTutorial();
		case 9:  return new ConditionBattleVictory();

		default: return null;
		}
	}

	/// <summary>
	/// Character creation counts as Title and Tutorial counts as EditRoom. A Battle scene whose
	/// result UI is active counts as Result. Unlisted scenes give None.
	/// </summary>
	static TipsMaster.TipsConditionSceneID ConvertScene2TipsSceneID( Scene scene )
	{
		switch( scene )
		{
		case Scene.CharacterCreate: return TipsMaster.TipsConditionSceneID.Title;
		case Scene.Title:           return TipsMaster.TipsConditionSceneID.Title;
		case Scene.EditRoom:        return TipsMaster.TipsConditionSceneID.EditRoom;
		case Scene.EditFloor:       return TipsMaster.TipsConditionSceneID.EditFloor;
		case Scene.ViewRoom:        return TipsMaster.TipsConditionSceneID.ViewRoom;
		case Scene.Tutorial:        return TipsMaster.TipsConditionSceneID.EditRoom;
		case Scene.Battle:
			if( ( null != ResultUIContainer.instance )&&
				( null != ResultUIContainer.instance.resultUI )&&
				( true == ResultUIContainer.instance.resultUI.activeInHierarchy ) )
			{
				return ConvertTipsSceneGroup2ID( GameInfoBrisanix.instance, TipsMaster.TipsConditionSceneID.Result );
			}
			else
			{
				return ConvertTipsSceneGroup2ID( GameInfoBrisanix.instance, TipsMaster.TipsConditionSceneID.Battle );
			}
		case Scene.Result:
			return ConvertTipsSceneGroup2ID( GameInfoBrisanix.instance, TipsMaster.TipsConditionSceneID.Result );
		default:
			break;
		}

		return TipsMaster.TipsConditionSceneID.None;
	}
	/// <summary>
	/// Refines the Battle and Result group ids into mode-specific ids. Any other id, a null info,
	/// or a mode with no entry returns the group id unchanged; for example, TESTPLAY under Result
	/// stays Result.
	/// </summary>
	public static TipsMaster.TipsConditionSceneID ConvertTipsSceneGroup2ID( GameInfoBrisanix info, TipsMaster.TipsConditionSceneID scene )
	{
		switch( scene )
		{
		case TipsMaster.TipsConditionSceneID.Battle:
		{
			if( null != info )
			{
				switch( info.menuBattleMode )
				{
				case GameInfoBrisanix.BattleMode.SINGLEPLAY:         return TipsMaster.TipsConditionSceneID.BattleSingle;
				case GameInfoBrisanix.BattleMode.MULTIPLAY:          return TipsMaster.TipsConditionSceneID.BattleCOOP;
				case GameInfoBrisanix.BattleMode.TESTPLAY:           return TipsMaster.TipsConditionSceneID.BattleTest;
				case GameInfoBrisanix.BattleMode.CHALLANGE:          return TipsMaster.TipsConditionSceneID.BattleChallange;
				case GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE:   return TipsMaster.TipsConditionSceneID.TutorialDefence;
				case GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK:    return TipsMaster.TipsConditionSceneID.TutorialOffence;
				// Replay goes through the Replay case below, which picks the attack-win or
				// defense-win battle id.
				case GameInfoBrisanix.BattleMode.REPLAY:             return ConvertTipsSceneGroup2ID( info, TipsMaster.TipsConditionSceneID.Replay );
				}
			}
			break;
		}
		case TipsMaster.TipsConditionSceneID.Result:
		{
			if( null != info )
			{
				switch( info.menuBattleMode )
				{
				case GameInfoBrisanix.BattleMode.SINGLEPLAY:         return TipsMaster.TipsConditionSceneID.ResultSingle;
				case GameInfoBrisanix.BattleMode.MULTIPLAY:          return TipsMaster.TipsConditionSceneID.ResultCOOP;
				case GameInfoBrisanix.BattleMode.CHALLANGE:          return TipsMaster.TipsConditionSceneID.ResultChallange;
				case GameInfoBrisanix.BattleMode.TUTORIAL_DEFENCE:   return TipsMaster.TipsConditionSceneID.ResultSingle;
				case GameInfoBrisanix.BattleMode.TUTORIAL_ATTACK:    return TipsMaster.TipsConditionSceneID.ResultSingle;
				// A replayType of 0 chooses the attack-win result id, and any other value the
				// defense-win id.
				case GameInfoBrisanix.BattleMode.REPLAY:             return (0 == (int)info.replayType)?(TipsMaster.TipsConditionSceneID.ResultReplayAttackWin):(TipsMaster.TipsConditionSceneID.ResultReplayDefenseWin);
				}
			}
			break;
		}
		case TipsMaster.TipsConditionSceneID.Replay:
		{
			return ( 0 == (int)info.replayType)?(TipsMaster.TipsConditionSceneID.BattleReplayAttackWin):(TipsMaster.TipsConditionSceneID.BattleReplayDefenseWin);
		}
		}

		return scene;
	}

	/// <summary>
	/// Builds a new snapshot on each call, so every Setup reflects the current game state.
	/// </summary>
	UserInfomationForTips CreateUserInfomation( TipsMaster.TipsConditionSceneID nextScene )
	{
		return new UserInfomationForTips(nextScene);
	}
	#endregion
}
