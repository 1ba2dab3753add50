/*
 * Each frame, finds the local player through BattleSceneCtrl and checks its CharacterStatus for
 * each condition that has an icon. It keeps a list of active conditions stamped with the time each
 * one began, sorted oldest first, and shows them on child sprites ordered by the number in their
 * names. Awake collects and orders the sprites and fills the condition-to-sprite table that Update
 * then reads. When there are more active conditions than sprites, the newest ones go unshown. When
 * activeUI is false, every icon is hidden.
 */
using UnityEngine;
using System.Collections.Generic;


/// <summary>
/// バトル画面ステータスアイコンコントローラ
/// </summary>
public class BattleUIStatusController : MonoBehaviour {

    //自分のオブジェクト
    GameObject targetPlayer;
    //自分のステータスコントローラ
    CharacterStatus targetStatus; 

    //アイコン
    List<UISprite> icons = new List<UISprite>();
    /// <summary>
    /// Child sprites count as icons only if their name is this prefix followed by a number.
    /// </summary>
    string nameFormat = "Sprite - icon_ijyou_";
    /// <summary>
    /// GetSpriteName pads the id to two digits, e.g. 7 gives "condition_icon_07".
    /// </summary>
    string spriteHeader = "condition_icon_";
    //状態とアイコン名の対応付け
    Dictionary<CommonDefine.Condition, string> iconSet = new Dictionary<CommonDefine.Condition,string>();

    //メインのUIサイズが小さいとき用フラグ
    public bool activeUI;

    //発生中の状態のリスト
    List<ConditionInfo> info = new List<ConditionInfo>();

    void CheckConditions()
    {
        GameObject player = BattleSceneCtrl.instance.myPlayer;
        if (player == null)
            return;

        // The status component is fetched again only when the player object changes, not every
        // frame.
        if (targetPlayer != player)
        {
            targetPlayer = player;
            targetStatus = player.GetComponent<CharacterStatus>();
        }

        //状態が発生しているかチェック。発生時刻を記録する。
        foreach(var x in iconSet.Keys)
        {
            UpdateConditionInfo(x);
        }


        //発生した順に並び替え
        info.Sort(delegate(ConditionInfo x, ConditionInfo y)
        {
            // Sorts ascending by start time, so the condition that began earliest takes the first
            // icon slot.
            if (x.onActiveTime - y.onActiveTime > 0)
                return 1;
            else if (x.onActiveTime - y.onActiveTime < 0)
                return -1;
            else
                return 0;
        });

    }

    void UpdateConditionInfo(CommonDefine.Condition con)
    {
        // There is at most one entry per condition, because UpdateConditionInfo adds one only when
        // none is found.
        ConditionInfo info2 = info.Find(delegate(ConditionInfo c)
        {
            return c.condition == con;
        });

        bool b = targetStatus.CheckCondition(con);

        if(b)
        {
            // An entry is added only when none exists, so its start time stays the frame it was
            // first seen and is not reset every frame.
            if (info2 == null)
            {
                ConditionInfo add = new ConditionInfo();
                add.condition = con;
                add.onActiveTime = Time.time;
                info.Add(add);
            }
        }
        else 
        {
            if (info2 != null)
            {
                // The entry is dropped when the condition ends, so if the condition comes back it
                // gets a new start time and moves to the end of the order.
                info.Remove(info2);
            }
        }
    }

    void RefleshIcons()
    {
        int counter = info.Count;
        // icons を入れる
        for (int cnt = 0; cnt < icons.Count; cnt++)
        {
            UISprite icon = icons[cnt];

            if (!activeUI)
            {
                icon.gameObject.SetActive(false);
                continue;
            }
            // Icon cnt shows the cnt-th oldest condition, e.g. with 3 active conditions and 5
            // icons, icons 0 to 2 are shown and icons 3 and 4 are hidden.
            if(counter > cnt)
            {
                icon.gameObject.SetActive(true);
                // info only holds conditions that are keys of iconSet, since CheckConditions only
                // checks those keys.
                icon.spriteName = iconSet[info[cnt].condition];
            }
            else
            {
                icon.gameObject.SetActive(false);
            }
        }
    }

    int ToInt(CommonDefine.Condition con)
    {
        return (int)con;
    }

    string GetSpriteName(int id)
    {
        return string.Format("{0}{1:00}", spriteHeader ,id);
    }


    void SetIcons()
    {
        //対応付け

        iconSet.Add(CommonDefine.Condition.HateUp, GetSpriteName(7));
        iconSet.Add(CommonDefine.Condition.AttackDown, GetSpriteName(13));
        iconSet.Add(CommonDefine.Condition.DefenceDown, GetSpriteName(2));
        iconSet.Add(CommonDefine.Condition.SpeedDown, GetSpriteName(8));
        iconSet.Add(CommonDefine.Condition.SkillBind, GetSpriteName(1));
        iconSet.Add(CommonDefine.Condition.StateDown, GetSpriteName(23));

        iconSet.Add(CommonDefine.Condition.AttackUp, GetSpriteName(14));
        iconSet.Add(CommonDefine.Condition.DefenceUp, GetSpriteName(3));
        iconSet.Add(CommonDefine.Condition.SpeedUp, GetSpriteName(9));
        iconSet.Add(CommonDefine.Condition.ElementalUp, GetSpriteName(15));


        iconSet.Add(CommonDefine.Condition.DodgeUp, GetSpriteName(4));
        iconSet.Add(CommonDefine.Condition.StateImmune, GetSpriteName(10));
        iconSet.Add(CommonDefine.Condition.TrapImmune, GetSpriteName(16));
        iconSet.Add(CommonDefine.Condition.AvoidNockback, GetSpriteName(5));
        iconSet.Add(CommonDefine.Condition.Counter, GetSpriteName(11));
        iconSet.Add(CommonDefine.Condition.ComboUp, GetSpriteName(6));
        iconSet.Add(CommonDefine.Condition.CriticalUp, GetSpriteName(18));

        iconSet.Add(CommonDefine.Condition.HPRegen, GetSpriteName(20));
        iconSet.Add(CommonDefine.Condition.MPRegen, GetSpriteName(19));

        iconSet.Add(CommonDefine.Condition.DamageTakenAttackUp, GetSpriteName(21));
        iconSet.Add(CommonDefine.Condition.DamageGivenHPDrain, GetSpriteName(22));
    }

    void Setup()
    {
        // Passing true also gathers inactive sprites, since hidden icons are still needed as
        // slots.
        GetComponentsInChildren<UISprite>(true, icons);
        // Walks backward so RemoveAt does not shift elements that have not been checked yet.
        for (int cnt = icons.Count; cnt > 0; cnt--)
        {
            var i = cnt - 1;
            UISprite sprite = icons[i];
            if (!sprite.name.StartsWith(nameFormat))
                icons.RemoveAt(i);
        }
        //ナンバー順にならべておく。（10→2などの並びを避ける）
        icons.Sort(delegate(UISprite x, UISprite y)
        {
            // Compares the numeric suffixes, e.g. "…_10" gives 10 and sorts after "…_2". A suffix
            // that is not a number makes Convert.ToInt32 throw.
            int head = nameFormat.Length;
            string a = x.name.Substring(head, x.name.Length - head);
            string b = y.name.Substring(head, y.name.Length - head);

            int xNumber = System.Convert.ToInt32(a);
            int yNumber = System.Convert.ToInt32(b);
            return xNumber - yNumber;
        });
    }


	// Use this for initialization
	void Awake () {
        // Both run in Awake, so the icon list and the table are ready before the first Update.
        Setup();
        SetIcons();
	}

	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
        CheckConditions();

        RefleshIcons();
	}

    class ConditionInfo
    {
        public CommonDefine.Condition condition;
        /// <summary>
        /// Time.time, in seconds, from the frame the condition was first seen.
        /// </summary>
        public float onActiveTime; //現状態になった日時
    }
}
