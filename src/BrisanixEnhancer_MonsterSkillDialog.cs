/*
 * Fills a two-slot skill detail dialog for a monster, either as a plain status view or as an
 * enhancement preview that compares the current level with the next one. The constructor works out
 * both levels, then SetSkillInfo reads each skill slot from the monster master's level rows,
 * writes its header and description, and hides a slot that has no skill. For each shown slot, a
 * SetSkillParam overload fills info labels 1 to 4 in a fixed order through a shared labelIndex,
 * blanks the unused ones, and writes the effect text into label 5. The type field decides which
 * text formats are used.
 */
using UnityEngine;

using TALDAREN;
using static TALDAREN.DialogManager;
using TALDAREN.Logic;

// モンスターのスキル詳細ダイアログ
public class BrisanixEnhancer_MonsterSkillDialog : DialogBase
{
	// スキルで表示するステータスの数
	private const int SkillLeftParamNum = 4;
	
	// 表示用の値の変換レート
	private const float damageRate = 100.0f;
	
	//スキルタイプ
	private enum SkillType
	{
		/// <summary>
		/// Matches skill_type_info from the active skill master by plain cast; NONE or any unlisted
		/// value makes SetType write nothing.
		/// </summary>
		NONE = 0,
		ATTACK,
		SUPPORT,
		RECOVER,
		ATTACKAndRECOVER,
	}
	
	//スキル範囲
	private enum SkillRange
	{
		/// <summary>
		/// Matches skill_range_info by plain cast; NONE or any unlisted value makes SetRange write
		/// nothing.
		/// </summary>
		NONE = 0,
		FRONT,
		MULTI,
		GIRTH,
		SIMPLE,
		MINE,
	}
	
	//スキル射程
	private enum SkillDistance
	{
		/// <summary>
		/// Matches skill_distance_info by plain cast; NONE or any unlisted value makes SetDistance
		/// write nothing.
		/// </summary>
		NONE = 0,
		NEAR,
		MIDDLE,
		LONGE,	
	}

	/// <summary>
	/// Display mode: Enhance shows current-to-next comparisons, Info shows current values only. It
	/// is read by SetSkillInfo, SetDamageBoost and SetTime.
	/// </summary>
	BrisanixMonsterInfo_Container.Type type;
	
	/// <summary>
	/// コンストラクタ
	/// </summary>
	/// <param name='item'>
	/// 強化対象.
	/// </param>
	/// <param name='enemyGen'>
	/// スキル情報の取得元.
	/// </param>
	/// <param name='type'>
	/// 表示の種類.
	/// </param>
	public BrisanixEnhancer_MonsterSkillDialog(EnhancerItem item,EnemyGen enemyGen, BrisanixMonsterInfo_Container.Type type) : base("SummonPortalSkillDialogContainer", new string[]{"CloseButton"})
	{
		// Stored before SetSkillInfo runs at the end of the constructor, because that call and
		// every setter it reaches read this field.
		this.type = type;
		
		BrisanixLogicMonsterInfo info = MonsterDataHelper.GetMonsterInfo(item.id);
		BrisanixLogicMonsterInfo nextLevelInfo = null;
		
		// A real next level is built only when enhancing a monster below its max level. Otherwise
		// the next info repeats the current level, so a monster at max shows the same row twice.
		if(info.level < info.maxLv && type==BrisanixMonsterInfo_Container.Type.Enhance)
		{
			nextLevelInfo = new BrisanixLogicMonsterInfo(Worker.WorkerMasterData.instance.monsterMaster[info.monsterID]);
			nextLevelInfo.level = info.level + 1;
		}
		else 
		{
			nextLevelInfo = new BrisanixLogicMonsterInfo(Worker.WorkerMasterData.instance.monsterMaster[info.monsterID]);
			nextLevelInfo.level = info.level;
		}
		
		// スキル（戦闘参加）
		string text = LocalizeManager.Get("Defenses_Enhancer_001_061");
		
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, "HeaderLabel", text);
			
		SetSkillInfo(info, nextLevelInfo,enemyGen);
		}
	
	/// <summary>
	/// 解放処理
	/// </summary>
	public void Destroy()
	{
		
	}
		
	// スキル情報の設定
	void SetSkillInfo(BrisanixLogicMonsterInfo info, BrisanixLogicMonsterInfo nextlevelinfo, EnemyGen enemyGen)
	{
		int id = info.monsterID;
		// Monster levels start at 1 while level_info is indexed from 0, so level 3 reads
		// level_info[2].
		int lv = info.level-1;
		int nextLv = nextlevelinfo.level-1;
		
		if(type == BrisanixMonsterInfo_Container.Type.Info)
		{
			// In the status view the next row is the current one, so each slot's current and next
			// ID and level pairs are identical.
			nextLv = lv;
		}
		
		// If the monster ID is absent from the master, the method returns here and every skill
		// label keeps its existing text.
		if (Worker.WorkerMasterData.instance.monsterMaster.ContainsKey(id) == false)
			return;
		
		string text;
		
		//基本スキル
		int[] skillID =new int[2];
		int[] skillLv = new int[2];
		int[] skillIDNext = new int[2];
		int[] skillLvNext = new int[2];
		
		skillID[0] = Worker.WorkerMasterData.instance.monsterMaster[id].level_info[lv].skill_1_id;
		skillID[1] = Worker.WorkerMasterData.instance.monsterMaster[id].level_info[lv].skill_2_id;
		
		skillLv[0] = Worker.WorkerMasterData.instance.monsterMaster[id].level_info[lv].skill_1_skill_lv;
		skillLv[1] = Worker.WorkerMasterData.instance.monsterMaster[id].level_info[lv].skill_2_skill_lv;
		
		
		// The next-level row decides whether a slot is shown at all and supplies the skill name,
		// so a skill unlocked by the next level is already listed.
		skillIDNext[0] = Worker.WorkerMasterData.instance.monsterMaster[id].level_info[nextLv].skill_1_id;
		skillIDNext[1] = Worker.WorkerMasterData.instance.monsterMaster[id].level_info[nextLv].skill_2_id;
		
		skillLvNext[0] = Worker.WorkerMasterData.instance.monsterMaster[id].level_info[nextLv].skill_1_skill_lv;
		skillLvNext[1] = Worker.WorkerMasterData.instance.monsterMaster[id].level_info[nextLv].skill_2_skill_lv;
		
		//スキル名
		string[] skillName = {LocalizeManager.Get("Skill_Name_"+skillIDNext[0].ToString()),
							 LocalizeManager.Get("Skill_Name_"+skillIDNext[1].ToString())};
		
		
		//スキルヘッダー文章(未取得)
		string[] noInString =  new string[2]{
													LocalizeManager.Get("Defenses_Enhancer_001_064", skillName[0], skillLvNext[0]),
													LocalizeManager.Get("Defenses_Enhancer_001_065", skillName[1], skillLvNext[1])};
		
		//スキルヘッダー文章
		string[] skillString = null;
		
		//強化時
		if( type == BrisanixMonsterInfo_Container.Type.Enhance )
		{
			// When enhancing, an owned skill's header shows its current and next skill level. The
			// not-yet-owned header built above shows only the next skill level.
			string[] getSkillHeader =  new string[2]{
													LocalizeManager.Get("Defenses_Enhancer_001_066", skillName[0], skillLv[0], skillLvNext[0] ),
													LocalizeManager.Get("Defenses_Enhancer_001_067", skillName[1], skillLv[1], skillLvNext[1] )};
			skillString = getSkillHeader;
		}
		else
		{
			// The status header shows only the current skill level.
			string[] getSkillHeader =  new string[2]{
													LocalizeManager.Get("Defenses_Summon_002_021", skillName[0], skillLv[0] ),
													LocalizeManager.Get("Defenses_Summon_002_022", skillName[1], skillLv[1] )};
			skillString = getSkillHeader;
		}
		
		// Slot i writes to labels named with i+1, e.g. Skill1HeaderLabel for i = 0 and
		// Skill2Info3Label for i = 1.
		for(int i = 0;i<2;i++)
		{
			//スキル名ラベルのためにinteger -> string
			string index = (i+1).ToString();
			//スキルが設定されているなら
			if(skillIDNext[i]!=0)
			{
				//スキルヘッダーは入手しているかどうかで変わる
				if( skillID[i] == 0 )
				{
					// A skill present only at the next level has no current ID, so it gets the
					// not-yet-owned header.
					text = noInString[i];
					NGUIBridge.ChangeLabelInChildren(dialogGameObject, "Skill" + index + "HeaderLabel", text);
					
				} else {
					
					text = skillString[i];
					NGUIBridge.ChangeLabelInChildren(dialogGameObject, "Skill" + index + "HeaderLabel", text);
				}
				
				//スキルの説明
				text = LocalizeManager.Get("Defenses_Enhancer_001_062", LocalizeManager.Get("Skill_Info_"+skillIDNext[i].ToString()));
				NGUIBridge.ChangeLabelInChildren(dialogGameObject, "Skill" + index + "Bg2Sprite", text);
			}
			else
			{
				// With no skill at the compared level, the header and all five info labels are
				// hidden, and parameter filling is skipped.
				NGUIBridge.ChangeActive( dialogGameObject, "Skill" + index + "HeaderLabel",false);
					for(int j = 1; j < 6 ;j++)
				{
					NGUIBridge.ChangeActive( dialogGameObject, "Skill" + index + "Info"  + j.ToString() + "Label",false);
				}
				continue;
			}
			
		
			//強化ダイアログ
			if(skillID[i]==0 && skillIDNext[i]!=0 && type==BrisanixMonsterInfo_Container.Type.Enhance)
			{
				// A skill gained by the upgrade has no current parameters, so the single-level
				// overload shows its next-level values and the header turns red.
				SetSkillParam(i+1,skillIDNext[i],skillLvNext[i],enemyGen);
				NGUIBridge.ChangeColor<UILabel>( dialogGameObject, "Skill" + index + "HeaderLabel",Color.red);
			}
			
			//ステータスダイアログ
			else
			{
				// Owned skills, and every skill in the status view, use the two-level overload
				// with the current ID. In the status view both levels are equal.
				SetSkillParam(i+1,skillID[i],skillLv[i],skillLvNext[i],enemyGen);
				NGUIBridge.ChangeColor<UILabel>( dialogGameObject, "Skill" + index + "HeaderLabel",Color.white);
			}
			
		}
	}
	
	//スキルのパラメーターを設定(入手済みのスキル用)
	void SetSkillParam(int skillIndex, int skillID, int lv, int nextLv, EnemyGen enemyGen)
	{
		// 表示する文字に使用
		int labelIndex = 1;
		
		// EnemyGen未設定なら無視
		if (enemyGen == null) {
			return;
		}

		// スキルがなければ無視
		SkillBase baseSkill = enemyGen.GetEnemySkillBase();
		if (baseSkill == null) {
			return;
		}
		
		//スキルパラメーター
		SkillBase.SkillParam skillParam = baseSkill.GetSkillParam(skillID, lv);
		SkillBase.SkillParam nextSkillParam = baseSkill.GetSkillParam(skillID, nextLv);
		
		//スキルのタイプ、攻撃補正等を取得
		ActiveSkillMaster activeSkill = Worker.WorkerMasterData.instance.GetActiveSkill(skillID,lv);
		// Any failed lookup returns before writing, so this slot's info labels keep their previous
		// text.
		if( skillParam == null || nextSkillParam == null || activeSkill == null )
			return;
		
		// スキルのタイプの設定
		SetType(activeSkill.skill_type_info,skillIndex,ref labelIndex);
		
		// 攻撃補正の設定
		SetDamageBoost(skillParam, nextSkillParam, skillIndex,ref labelIndex);
		
		//スキルの発動時間の設定
		SetTime(skillParam, nextSkillParam, skillIndex,  ref labelIndex);
		
		//射程の設定
		SetDistance(activeSkill.skill_distance_info,skillIndex, ref labelIndex);
		
		//範囲の設定
		SetRange(activeSkill.skill_range_info,skillIndex, ref labelIndex);

		//余白の設定
		SetAir(skillIndex,ref labelIndex);
		
		//スキルの効果文の設定
		SetWord(skillIndex,skillID);
	}
	
	//スキルのパラメーターを設定(未入手のスキル用)
	void SetSkillParam(int skillIndex, int skillID, int lv, EnemyGen enemyGen)
	{
		// 表示する文字に使用
		int labelIndex = 1;
		
		// EnemyGen未設定なら無視
		if (enemyGen == null) {
			return;
		}
		
		
		// スキルがなければ無視
		SkillBase baseSkill = enemyGen.GetEnemySkillBase();
		if (baseSkill == null) {
			return;
		}
		
		//スキルパラメーター
		SkillBase.SkillParam skillParam = baseSkill.GetSkillParam(skillID, lv);
		
		//スキルのタイプ、攻撃補正等を取得
		ActiveSkillMaster activeSkill = Worker.WorkerMasterData.instance.GetActiveSkill(skillID,lv);
		// Same order and label rules as the two-level overload, but with single-value formats for
		// a skill gained through the enhancement.
		if(skillParam == null || activeSkill == null)
			return;
		
		// スキルのタイプの設定
		SetType(activeSkill.skill_type_info,skillIndex,ref labelIndex);
		
		// 攻撃補正の設定
		SetDamageBoost(skillParam, skillIndex,ref labelIndex);
		
		//スキルの発動時間の設定
		SetTime(skillParam, skillIndex,  ref labelIndex);
		
		//射程の設定
		SetDistance(activeSkill.skill_distance_info,skillIndex, ref labelIndex);
		
		//範囲の設定
		SetRange(activeSkill.skill_range_info,skillIndex, ref labelIndex);

		//余白の設定
		SetAir(skillIndex,ref labelIndex);
		
		//スキルの効果文の設定
		SetWord(skillIndex,skillID);
	}
	
	void SetDistance(int type , int skillIndex, ref int labelIndex)
	{
		string text = string.Empty;
		// リストの設定
		if( CheckParamNum(labelIndex) )
			return;

		string labelName =  "Skill" + skillIndex.ToString() + "Info" + labelIndex.ToString() + "Label";
		// NONE or an out-of-range value returns without advancing labelIndex, so the next setter
		// reuses this label.
		SkillDistance skillType = (SkillDistance)type;
		
		text = LocalizeManager.Get("Skill_Param_Name_003")+":";
		if( skillType == SkillDistance.NEAR )
		{
			text += LocalizeManager.Get("Skill_Distance_Info_001");
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
		}
		else if( skillType == SkillDistance.MIDDLE )
		{
			text += LocalizeManager.Get("Skill_Distance_Info_002");
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
		}
		else if( skillType == SkillDistance.LONGE )
		{
			text += LocalizeManager.Get("Skill_Distance_Info_003");
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
		}
		else
		{
			return;
		}
		
		// 設定した場合次に移る
		labelIndex++;
	}

	void SetRange(int type, int skillIndex, ref int labelIndex)
	{
		string text = string.Empty;
		// リストの設定
		if( CheckParamNum(labelIndex) )
			return;
		
		string labelName =  "Skill" + skillIndex.ToString() + "Info" + labelIndex.ToString() + "Label";
		// As in SetDistance, an unknown range value leaves both the label and labelIndex
		// unchanged.
		SkillRange skillType = (SkillRange)type;
		
		text = LocalizeManager.Get("Skill_Param_Name_004")+":";
		if( skillType == SkillRange.FRONT )
		{
			text += LocalizeManager.Get("Skill_Range_Info_001");
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
		}
		else if( skillType == SkillRange.MULTI )
		{
			text += LocalizeManager.Get("Skill_Range_Info_002");
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
		}
		else if( skillType == SkillRange.GIRTH )
		{
			text += LocalizeManager.Get("Skill_Range_Info_003");
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
		}
		else if( skillType == SkillRange.SIMPLE )
		{
			text += LocalizeManager.Get("Skill_Range_Info_004");
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
		}
		else if( skillType == SkillRange.MINE )
		{
			text += LocalizeManager.Get("Skill_Range_Info_005");
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
		}
		else
		{
			return;
		}
		
		// 設定した場合次に移る
		labelIndex++;
		}

	// スキルのタイプ情報を設定
	void SetType(int type, int skillIndex, ref int labelIndex)
	{
		string text = string.Empty;
		// リストの設定
		if( CheckParamNum(labelIndex) )
			return;
		
		string labelName =  "Skill" + skillIndex.ToString() + "Info" + labelIndex.ToString() + "Label";
		// SetType runs first in SetSkillParam, so a known type always lands in label 1.
		SkillType skillType = (SkillType)type;
		
		text = LocalizeManager.Get("Skill_Param_Name_001")+":";
		if( skillType == SkillType.ATTACK )
		{
			text += LocalizeManager.Get("Skill_Type_Info_001");
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
		}
		else if( skillType == SkillType.SUPPORT )
		{
			text += LocalizeManager.Get("Skill_Type_Info_002");
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
		}
		else if( skillType == SkillType.RECOVER )
		{
			text += LocalizeManager.Get("Skill_Type_Info_003");
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
		}
		else if( skillType == SkillType.ATTACKAndRECOVER )
		{
			text += LocalizeManager.Get("Skill_Type_Info_004");
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
		}
		else
		{
			return;
		}
		
		// 設定した場合次に移る
		labelIndex++;
	}
	
	// 攻撃補正情報を設定(enhance,強化用)
	void SetDamageBoost(SkillBase.SkillParam param, SkillBase.SkillParam nextParam, int skillIndex, ref int labelIndex)
	{
		string text = string.Empty;
		// リストの設定
		if( CheckParamNum(labelIndex) )
			return;
		
		// The label name is built before the boost check. A boost of zero or below writes nothing
		// and keeps labelIndex, so the time line moves up one label.
		string labelName =  "Skill" + skillIndex.ToString() + "Info" + labelIndex.ToString() + "Label";
		//攻撃補正情報あり
		if(param.damageBoost > 0.0f)
		{
			string parm, nextparam;
			// Only the current boost decides whether this row appears. Both values are scaled, so
			// 0.25 going to 0.5 is passed on as 25 and 50.
			parm = (param.damageBoost*damageRate).ToString();
			nextparam =(nextParam.damageBoost*damageRate).ToString();
			
			//強化時か
			if( type == BrisanixMonsterInfo_Container.Type.Enhance )
			{
				//攻撃補正情報あり
				text = LocalizeManager.Get("Skill_Param_Name_002")+":"+ LocalizeManager.Get("Skill_Param_005",parm,nextparam);
			}
			else
			{
				//攻撃補正情報あり
				text = LocalizeManager.Get("Skill_Param_Name_002")+":"+ LocalizeManager.Get("Skill_Param_002",parm);
			}
			
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
				
			// 設定した場合次に移る
			labelIndex++;
		}

	}
	
	// 攻撃補正情報を設定(status,statas用)
	void SetDamageBoost(SkillBase.SkillParam param,  int skillIndex, ref int labelIndex)
	{
		string text = string.Empty;
		// リストの設定
		if( CheckParamNum(labelIndex) )
			return;
		
		
		string labelName =  "Skill" + skillIndex.ToString() + "Info" + labelIndex.ToString() + "Label";
		//攻撃補正情報あり
		if(param.damageBoost > 0.0f)
		{
			string sp;
			// Status variant: one scaled value, e.g. a boost of 0.5 is shown as 50.
			sp = (param.damageBoost*damageRate).ToString();

			text = LocalizeManager.Get("Skill_Param_Name_002")+":"+ LocalizeManager.Get("Skill_Param_002",sp);
			
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );

			// 設定した場合次に移る
			labelIndex++;
			
		}

	}
	
	// スキル発動までの時間を設定(enhance,強化用)
	void SetTime(SkillBase.SkillParam param,SkillBase.SkillParam nextParam, int skillIndex,  ref int labelIndex)
	{
		string text = string.Empty;
		// リストの設定
		if( CheckParamNum(labelIndex) )
			return;
		
		string labelName =  "Skill" + skillIndex.ToString() + "Info" + labelIndex.ToString() + "Label";
		
		//スキル発動時間があるなら
		if(param.time > 0.0f)
		{
			string parm, nextparam;
			// Time values are shown unscaled, unlike the damage boost.
			parm =param.time.ToString();
			nextparam = nextParam.time.ToString();
			
			//強化時か
			if( type == BrisanixMonsterInfo_Container.Type.Enhance )
			{
				// The two-value format is used only in enhance mode; the status view uses the
				// single-value format even though both params were read.
				text = LocalizeManager.Get("Skill_Param_Name_005")+":"+ LocalizeManager.Get("Skill_Param_006",parm,nextparam);
			}
			else
			{
				text = LocalizeManager.Get("Skill_Param_Name_005")+":"+ LocalizeManager.Get("Skill_Param_003",parm);
			}
			
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
				
			// 設定した場合次に移る
			labelIndex++;
		}
	}
	
	// スキル発動までの時間を設定
	void SetTime(SkillBase.SkillParam param, int skillIndex,  ref int labelIndex)
	{
		string text = string.Empty;
		// リストの設定
		if( CheckParamNum(labelIndex) )
			return;
		
		string labelName =  "Skill" + skillIndex.ToString() + "Info" + labelIndex.ToString() + "Label";
		
		//スキル発動時間があるなら
		if(param.time > 0.0f)
		{
			string sp;
			sp =param.time.ToString();
			
			text = LocalizeManager.Get("Skill_Param_Name_005")+":"+  LocalizeManager.Get("Skill_Param_003",sp);
			
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, text );
			
			// 設定した場合次に移る
			labelIndex++;
		}
	}
	
	// 余白用のラベルを設定
	void SetAir(int skillIndex, ref int labelIndex)
	{
		// 表示する分設定
		for(int i=0;i<SkillLeftParamNum;i++)
		{	
			// リストの設定
			if( CheckParamNum(labelIndex) )
				return;
				
			// Blanks each remaining label up to 4, so labels this skill doesn't use show empty
			// text instead of whatever they held.
			string labelName =  "Skill" + skillIndex.ToString() + "Info" + labelIndex.ToString() + "Label";
			
			NGUIBridge.ChangeLabelInChildren( dialogGameObject, labelName, string.Empty );
				
			// 設定した場合次に移る
			labelIndex++;			
		}
	}
	
	//スキルの効果文の設定
	void SetWord(int skillIndex,int skillID)
	{
		
		// Label 5 is fixed and outside CheckParamNum's range, so the effect text is written
		// however many parameter lines were filled.
		int labelHardIndex= 5;
		string text = string.Empty;
		string labelName =  "Skill" + skillIndex.ToString() + "Info" + labelHardIndex.ToString() + "Label";
		text = LocalizeManager.Get("Skill_Info_"+skillID.ToString());
			
		NGUIBridge.ChangeLabelInChildren(dialogGameObject, labelName, text );
		
	}
	
	// ラベル数チェック
	bool CheckParamNum(int index)
	{
		// Returns true once the index passes 4, meaning all four parameter labels are taken. For
		// example, index 5 makes every setter return without writing.
		if( index > SkillLeftParamNum )
		{
			return true;
		}
		return false;
	}
	

}
