/*
 * Builds and manages one display copy of the player character for screens such as result, deck and
 * character-select views. Spawning loads the cached "Player" prefab, switches off its movement and
 * network-move components, and packs level, equipment, figure and skill data into a byte stream
 * for ActorCtrl. It then applies passive skills and equipment bonuses to CharacterStatus. The
 * player, eqChanger, characterStatus, charaAnim and head fields all describe the current instance
 * and are replaced on each spawn. Work that needs the equipment to be loaded runs in coroutines
 * that first poll isCompleteSetup: the layer change, appeal motion, weapon visibility and body
 * placement.
 */
using UnityEngine;
using System.Collections;
using TALDAREN.Network.CommonResponse.SubDescription;
using System.IO;

public class PlayerGen : MonoBehaviour, IRotatableModel
{
    /// <summary>
    /// Both accessors look up the component on every call and return null while no player is
    /// spawned.
    /// </summary>
    public PlayerCtrl playerCtrl
    {
        get { return (null == this.player) ? null : this.player.GetComponent<PlayerCtrl>(); }
    }
    public CharacterMove characterMove
    {
        get { return (null == this.player) ? null : this.player.GetComponent<CharacterMove>(); }
    }
    /// <summary>
    /// True only once a player exists and its EquipmentChanger2 reports finished setup; the waiting
    /// coroutines below poll this every frame.
    /// </summary>
    public bool isCompleteSetup
    {
        get { return this.player != null && this.eqChanger != null && this.eqChanger.isCompleteSetup == true; }
    }

    private GameObject player;
    private EquipmentChanger2 eqChanger;
    private CharacterStatus characterStatus;
    /// <summary>
    /// Optional; when set, each spawn attaches a new instance of it as a child of the player.
    /// </summary>
    public GameObject auraEffectPrefab; 

    private Transform head;
    private CharaAnimation charaAnim;
    /// <summary>
    /// Holds the running SetBodyPos coroutine so that a respawn can stop the earlier run before
    /// starting a new one.
    /// </summary>
    private System.Collections.IEnumerator getHeadPosCoroutine;

    /// <summary>
    /// Target world point for the head in HeadRotateY, and the spawn position used by the first
    /// SpawnMyPlayer overload.
    /// </summary>
    public Vector3 charaPosition = new Vector3(1f, 0f, 0f);
    /// <summary>
    /// Layer name applied to the player's renderers once equipment setup ends.
    /// </summary>
    public string charaLayer = "GUI";

    public struct SkillInfo
    {
        public int id;
        public int lv;
    }

    /// <summary>
    /// Per-slot equipment data plus four skill slots; the getters only forward to the EquipInfo
    /// fields, so replacing a slot field changes what they return.
    /// </summary>
    public class EquipmentsDesc
    {
        public EquipmentsDesc()
        {
            // Each skill slot starts as id 0 and lv 0.
            for (int i = 0; i < this.skillInfo.Length; i++)
            {
                this.skillInfo[i] = new SkillInfo();
            }
        }
        public EquipInfo weapon = new EquipInfo();
        public EquipInfo hlm = new EquipInfo();
        public EquipInfo bda = new EquipInfo();
        public EquipInfo glv = new EquipInfo();
        public EquipInfo bts = new EquipInfo();
        public EquipInfo acs = new EquipInfo();
        /// <summary>
        /// Its length sets how many id/lv pairs SpawnMyPlayer writes into the encoded stream.
        /// </summary>
        public SkillInfo[] skillInfo = new SkillInfo[4];

        public int weaponMasterID { get { return this.weapon.id; } }
        public int hlmMasterID { get { return this.hlm.id; } }
        public int bdaMasterID { get { return this.bda.id; } }
        public int glvMasterID { get { return this.glv.id; } }
        public int btsMasterID { get { return this.bts.id; } }
        public int acsMasterID { get { return this.acs.id; } }

        public int weaponLv { get { return this.weapon.lv; } }
        public int hlmLv { get { return this.hlm.lv; } }
        public int bdaLv { get { return this.bda.lv; } }
        public int glvLv { get { return this.glv.lv; } }
        public int btsLv { get { return this.bts.lv; } }
        public int acsLv { get { return this.acs.lv; } }

        public BonusParam[] weaponBonus { get { return this.weapon.bonus_params; } }
        public BonusParam[] hlmBonus{ get { return this.hlm.bonus_params; } }
        public BonusParam[] bdaBonus{ get { return this.bda.bonus_params; } }
        public BonusParam[] glvBonus{ get { return this.glv.bonus_params; } }
        public BonusParam[] btsBonus { get { return this.bts.bonus_params; } }
        public BonusParam[] acsBonus { get { return this.acs.bonus_params; } }
    }

    /// <summary>
    /// 回転
    /// </summary>
    /// <param name="y"></param>
    public void RotateY(float y)
    {
        if (null != this.player)
        {
            this.player.transform.Rotate(new Vector3(0f, y, 0f));
        }
    }

    /// <summary>
    /// 頭頂部を軸に回転する
    /// </summary>
    /// <param name="y"></param>
    public void HeadRotateY(float y)
    {
        // charaAnim is assigned in the same spawn that sets player, so it is available whenever
        // this guard passes.
        if (null != this.player)
        {
            // アニメーションを止める処理は冗長だが，安全のため
            if (this.charaAnim.enabled)
            {
                this.charaAnim.enabled = false;
            }
            Quaternion vq = Quaternion.Euler(new Vector3(0f, y, 0f));

            // Rotates the player-to-head offset by y about the vertical axis and adds
            // charaPosition, so the head's horizontal position lands on charaPosition. Example: y
            // 0, player (1,0,0), head (1.2,1.6,0.1), charaPosition (1,0,0) give offset
            // (-0.2,-1.6,-0.1) and vec (0.8,-1.6,-0.1), which becomes (0.8,0,-0.1) once y is
            // restored.
            Vector3 vec = vq * (this.player.transform.position - this.head.position) + this.charaPosition;
            // Keeping the current height means the turn only slides the body across the floor.
            vec.y = this.player.transform.position.y;
            this.player.transform.position = vec;
            // Multiplying composes with the current facing, so calls accumulate: two calls with 45
            // leave the body turned 90.
            this.player.transform.rotation *= vq;   // 足周りも回転して，主に横切りのエフェクトと足跡の発生向きをキャラの向きと一致させる
        }
    }

    /// <summary>
    /// 頭頂部を軸に回転する。与えられた頭の高さを基準に回転
    /// 敵の場合はアニメーションが頻繁に設定されて回転ができないため
    /// </summary>
    /// <param name="y"></param>
    public void HeadRotateYWithHeadPos(float y, Vector3 headPos)
    {
        if (null != this.player)
        {
            // アニメーションを止める処理は冗長だが，安全のため
            if (this.charaAnim.enabled)
            {
                this.charaAnim.enabled = false;
            }
            Quaternion vq = Quaternion.Euler(new Vector3(0f, y, 0f));
            // Same placement as HeadRotateY, but measured from the caller's headPos instead of the
            // head bone.
            Vector3 vec = vq * (this.player.transform.position - headPos) + this.charaPosition;
            vec.y = this.player.transform.position.y;
            this.player.transform.position = vec;
            this.player.transform.rotation *= vq;   // 足周りも回転して，主に横切りのエフェクトと足跡の発生向きをキャラの向きと一致させる
        }
    }

    /// <summary>
    /// キャラクターの現在の回転角度取得
    /// </summary>
    /// <returns></returns>
    public float GetRotateY()
    {
        if (null != this.player)
        {
            // Euler y read from the quaternion, in the 0 to 360 range.
            return this.player.transform.rotation.eulerAngles.y;
        }
        return 0f;
    }

    public Vector3 GetPosition()
    {
        if (null != this.player)
        {
            return this.player.transform.position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// キャラクタの作成
    /// </summary>
    public void SpawnMyPlayer(int level, EquipmentsDesc eqDesc, Figure figure, Skills[] skills, bool isResultMotion)
    {
        // Any previous instance is removed first; Remove may delay the actual destruction, but it
        // clears this.player at once so the new instance can take its place.
        if (null != this.player)
        {
            this.Remove();
        }
        // オブジェクト作る
        GameObject go = AssetsManager.instance.LoadResourceFromCache<GameObject>("Player");

        // 装備のセットアップ
        this.player = (GameObject)GameObject.Instantiate(go, charaPosition, Quaternion.identity);

        this.eqChanger = this.player.GetComponent<EquipmentChanger2>();
        this.characterStatus = this.player.GetComponent<CharacterStatus>();
        // 透明化するコンポーネント削除
        ActorCtrl ac = this.player.GetComponent<ActorCtrl>();
        // ActorCtrl stays on the object because it receives the encoded setup below, but it is
        // disabled, as is CharacterMove. Root motion is off so animations cannot shift the model.
        ac.enabled = false;
        CharacterMove cm = this.player.GetComponent<CharacterMove>();
        cm.enabled = false;
        Animator animator = this.player.GetComponent<Animator>();
        animator.applyRootMotion = false;


        // Destroy takes effect at the end of the frame, so the component still exists for the rest
        // of this method.
        Destroy(this.player.GetComponent<NetMoveRPC>());
        this.charaAnim = this.player.GetComponent<CharaAnimation>();

        // レベルの設定
        if (null != this.characterStatus)
        {
            this.characterStatus.level = level;
        }

        // エンコード形式で
        using (MemoryStream ms = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(ms))
        {
            // Stream layout: this object's name, the six equipment slots in the order weapon, hlm,
            // bda, glv, bts, acs, then the figure, then one id and lv pair per skill slot (four by
            // default). BinaryWriter writes the string with a length prefix and each int as four
            // bytes. The resulting array is exactly what SetupPlayerEncodedClientSide receives, so
            // reordering these writes changes the data it gets.
            writer.Write(this.name);
            writer.Write(eqDesc.weapon.ToSetupInfo());
            writer.Write(eqDesc.hlm.ToSetupInfo());
            writer.Write(eqDesc.bda.ToSetupInfo());
            writer.Write(eqDesc.glv.ToSetupInfo());
            writer.Write(eqDesc.bts.ToSetupInfo());
            writer.Write(eqDesc.acs.ToSetupInfo());
            
            writer.Write(figure.ToSetupInfo());
            for (int i = 0; i < eqDesc.skillInfo.Length; i++)
            {
                writer.Write(eqDesc.skillInfo[i].id);
                writer.Write(eqDesc.skillInfo[i].lv);
            }

            ac.SetupPlayerEncodedClientSide(ms.ToArray());
        }
        // アーム購読前に装備のセットアップの後に切り替え終了まで待たせる必要がある
        StartCoroutine(this.ChangePlayerLayer(this.player));
       
        // パッシブスキルのセットアップ
        characterStatus.SetupPassiveSkill(skills, false);

        // ステータス上昇のセットアップ
        this.characterStatus.CreateBonusParamArray();
        // Bonuses from all six slots are added into the array that CreateBonusParamArray has just
        // prepared, in slot order.
        this.characterStatus.SetBonusParameter(eqDesc.weaponBonus);
        this.characterStatus.SetBonusParameter(eqDesc.hlmBonus);
        this.characterStatus.SetBonusParameter(eqDesc.bdaBonus);
        this.characterStatus.SetBonusParameter(eqDesc.glvBonus);
        this.characterStatus.SetBonusParameter(eqDesc.btsBonus);
        this.characterStatus.SetBonusParameter(eqDesc.acsBonus);

        // StartCoroutine runs the coroutine up to its first yield before returning. The HP and MP
        // fill below therefore uses the maximum values as they stand at that point.
        StartCoroutine(characterStatus.AddStatusBonusParameter(false));

        this.characterStatus._HP = this.characterStatus._MaxHP;
        this.characterStatus._mp = this.characterStatus._maxMp;

        // オーラのエフェクトを付ける
        if(null!=this.auraEffectPrefab)
        {
            GameObject aura = Instantiate(this.auraEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            aura.transform.parent = this.player.transform;
        }
        //ここでプレイヤー外部からでも頭の状態を見られるようにする
        this.GetHeadObject();
    }

    /// <summary>
    /// Same build as the first overload, but at a caller-given position and rotation, and it also
    /// starts SetBodyPos to settle the body once the equipment is loaded.
    /// </summary>
    public void SpawnMyPlayer(int level, EquipmentsDesc eqDesc, Figure figure, Skills[] skills, bool isResultMotion, Vector3 pos, Quaternion rot)
    {
        if (null != this.player)
        {
            this.Remove();
        }
        
        // オブジェクト作る
        GameObject go = AssetsManager.instance.LoadResourceFromCache<GameObject>("Player");

        // 装備のセットアップ
        // キャラクター選択画像用に，generate_pos_chara_selectから生成位置と、向きをもってくる
        this.player = (GameObject)GameObject.Instantiate(go, pos, rot);
        this.characterStatus = this.player.GetComponent<CharacterStatus>();
        this.eqChanger = this.player.GetComponent<EquipmentChanger2>();
        // 透明化するコンポーネント削除
        ActorCtrl ac = this.player.GetComponent<ActorCtrl>();
        ac.enabled = false;
        CharacterMove cm = this.player.GetComponent<CharacterMove>();
        cm.enabled = false;
        Animator animator = this.player.GetComponent<Animator>();
        animator.applyRootMotion = false;


        Destroy(this.player.GetComponent<NetMoveRPC>());
        this.charaAnim = this.player.GetComponent<CharaAnimation>();

        // レベルの設定
        if (null != this.characterStatus)
        {
            this.characterStatus.level = level;
        }

        // エンコード形式で
        using (MemoryStream ms = new MemoryStream())
        using (BinaryWriter writer = new BinaryWriter(ms))
        { 
            writer.Write(this.name);
            writer.Write(eqDesc.weapon.ToSetupInfo());
            writer.Write(eqDesc.hlm.ToSetupInfo());
            writer.Write(eqDesc.bda.ToSetupInfo());
            writer.Write(eqDesc.glv.ToSetupInfo());
            writer.Write(eqDesc.bts.ToSetupInfo());
            writer.Write(eqDesc.acs.ToSetupInfo());
            
            writer.Write(figure.ToSetupInfo());
            for (int i = 0; i < eqDesc.skillInfo.Length; i++)
            {
                writer.Write(eqDesc.skillInfo[i].id);
                writer.Write(eqDesc.skillInfo[i].lv);
            }
            ac.SetupPlayerEncodedClientSide(ms.ToArray());
        }
        // アーム購読前に装備のセットアップの後に切り替え終了まで待たせる必要がある
        StartCoroutine(this.ChangePlayerLayer(this.player));
        
        // パッシブスキルのセットアップ
        characterStatus.SetupPassiveSkill(skills, false);

        // ステータス上昇のセットアップ
        this.characterStatus.CreateBonusParamArray();
        this.characterStatus.SetBonusParameter(eqDesc.weaponBonus);
        this.characterStatus.SetBonusParameter(eqDesc.hlmBonus);
        this.characterStatus.SetBonusParameter(eqDesc.bdaBonus);
        this.characterStatus.SetBonusParameter(eqDesc.glvBonus);
        this.characterStatus.SetBonusParameter(eqDesc.btsBonus);
        this.characterStatus.SetBonusParameter(eqDesc.acsBonus);

        StartCoroutine(characterStatus.AddStatusBonusParameter(false));

        this.characterStatus._HP = this.characterStatus._MaxHP;
        this.characterStatus._mp = this.characterStatus._maxMp;

        // オーラのエフェクトを付ける
        if (null != this.auraEffectPrefab)
        {
            GameObject aura = Instantiate(this.auraEffectPrefab, Vector3.zero, Quaternion.identity) as GameObject;
            aura.transform.parent = this.player.transform;
            // Setting transform.parent keeps the world position, so localPosition is reset to
            // place the aura at the player's origin.
            aura.transform.localPosition = Vector3.zero;
        }
        //ここでPlayerGenの外部からでも頭の状態を参照できるようにする
        this.GetHeadObject();

        // 頭頂部を軸に回転して床に接するか検証
        if (null != this.getHeadPosCoroutine)
        {
            // Only the latest SetBodyPos run is kept; an earlier run that is still waiting would
            // otherwise also call HeadRotateY on this newer player.
            StopCoroutine(this.getHeadPosCoroutine);
        }
        this.getHeadPosCoroutine = this.SetBodyPos();
        StartCoroutine(this.getHeadPosCoroutine);
    }

    /// <summary>
    /// Waiting for equipment setup means that renderers created while equipping are also moved to
    /// charaLayer; when eqChanger is missing, the layer changes at once. A player destroyed in the
    /// meantime compares equal to null under Unity's object equality and is skipped.
    /// </summary>
    private IEnumerator ChangePlayerLayer(GameObject player)
    {
        if (player != null && this.eqChanger != null)
        {
            while (!this.eqChanger.isCompleteSetup)
            {
                yield return null;
            }
        }
        if (player != null)
        {
            this.ChangeLayer(player);
        }
    }
    IEnumerator ChangeResultMotion(ActorCtrl actorCtrl, CommonDefine.Gender gender)
    {
        if (player != null && this.eqChanger != null)
        {
            while (!this.eqChanger.isCompleteSetup)
            {
                yield return null;
            }
        }
        // アームに男女どちらのモーションかを伝える
        actorCtrl.arm.SetResultMotion(gender, true);
    }

    /// <summary>
    /// Requires a spawned player; the motion reaches the arm of ActorCtrl only after equipment
    /// setup completes.
    /// </summary>
    public void SetAppealMotion(int appealNo)
    {
        ActorCtrl actorCtrl = this.player.GetComponent<ActorCtrl>();
        StartCoroutine(ChangeAppealMotion(actorCtrl, appealNo));
    }
    IEnumerator ChangeAppealMotion(ActorCtrl actorCtrl, int appealNo)
    {
        if (player != null && this.eqChanger != null)
        {
            while (!this.eqChanger.isCompleteSetup)
            {
                yield return null;
            }
        }
        actorCtrl.arm.SetAppealMotion(appealNo);
    }

    /// <summary>
    /// パッシブだけ抜いたスキル配列を作成
    /// </summary>
    /// <returns></returns>
    private Skills[] UpdatePassiveStatus()
    {
        // Makes two passes over the skill manager's states: the first counts the passive skills,
        // and the second copies their ids into an array of exactly that size. Example: three
        // states where the first and third are passive give a two-element array holding those ids
        // in state order. Only id is set on each Skills; null is returned when there are no
        // passives.
        var skillStates = TALDAREN.Singleton<BrisanixSkillManager>.instance.GetAllSkillState();
        int skillNum = 0;
        foreach (var skillInfo in skillStates)
        {
            SkillMaster blockSkill = TALDAREN.Singleton<BrisanixSkillManager>.instance.GetSkillInfo(skillInfo.id);
            if (blockSkill != null)
            {
                if (blockSkill.skill_type == BrisanixSkillType.Passive)
                {
                    skillNum++;
                }
            }
        }
        int i = 0;
        if (skillNum != 0)
        {
            var passiveSkills = new Skills[skillNum];
            for (int j = 0; j < skillNum; j++)
            {
                passiveSkills[j] = new TALDAREN.Network.CommonResponse.SubDescription.Skills();
            }
            foreach (var skillInfo in skillStates)
            {
                SkillMaster blockSkill = TALDAREN.Singleton<BrisanixSkillManager>.instance.GetSkillInfo(skillInfo.id);
                if (blockSkill != null)
                {
                    if (blockSkill.skill_type == BrisanixSkillType.Passive)
                    {
                        passiveSkills[i].id = blockSkill.id;
                        i++;
                    }
                }
            }
            return passiveSkills;
        }
        else
            return null;
    }

    /// <summary>
    /// 描画レイヤを切り替える．
    /// </summary>
    private void ChangeLayer(GameObject player)
    {
        // GetComponentsInChildren without arguments skips inactive children, so renderers under
        // inactive objects keep their layer.
        Renderer[] renderers = player.GetComponentsInChildren<Renderer>();
        foreach (Renderer renderer in renderers)
        {
            renderer.gameObject.layer = LayerMask.NameToLayer(this.charaLayer);
        }
    }

    /// <summary>
    /// 消す。
    /// </summary>
    public void Remove()
    {
        if (null == this.player)
        {
            return;
        }
        // While EquipmentChanger2 is enabled, its setup is flagged to cancel and destruction waits
        // until the changer is disabled or has no running coroutines. The changer is captured in a
        // local so the check keeps pointing at this player's changer after a new spawn replaces
        // the field.
        if (null != this.player && null != this.eqChanger && this.eqChanger.enabled)
        {
            this.eqChanger.isCancelSetup = true;
            EquipmentChanger2 ec = this.eqChanger;
            StartCoroutine(this.DelayedRemovePlayer(
                this.player,
                /* ECの実行が終わってるか */()=>
                {
                    return ec.enabled && ec.coroutineCount > 0;
                })
            );
        }
        else
        {
            GameObject.Destroy(this.player);
            this.eqChanger = null;
        }
        // Cleared in both branches, so callers see no player immediately, even while the delayed
        // destroy is still waiting.
        this.player = null;
    }

    /// <summary>
    /// 一旦レンダラを切って，オブジェクトが破棄できるようになるまで待ってから破棄してあげる．
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    private IEnumerator DelayedRemovePlayer(GameObject obj, System.Func<bool> delayedCondition)
    {
        // Only the direct children are deactivated; this hides the model while the root stays
        // active for the wait.
        foreach (Transform t in obj.transform) t.gameObject.SetActive(false);
        while (delayedCondition()) yield return null;
        GameObject.Destroy(obj);
    }

    /// <summary>
    /// ステータス取り出し
    /// </summary>
    /// <returns></returns>
    public CharacterStatus GetCharacterStatus()
    {
        // Returns null after Remove, even though characterStatus still refers to the old
        // component.
        if (this.player == null)
        {
            return null;
        }
        return this.characterStatus;
    }

    /// <summary>
    /// こっちはリザルト画面用
    /// </summary>
    public void SpawnMyPlayer(int level, EquipmentsDesc eqDesc, Figure figure)
    {
        // Result-screen entry: the passive skills come from the skill manager's current state
        // rather than from the caller.
        this.SpawnMyPlayer(level, eqDesc, figure, this.UpdatePassiveStatus(), true);
    }

    /// <summary>
    /// 情報更新（デッキ編成等で使用する)
    /// </summary>
    public void UpdateMyPlayer(int level, EquipmentsDesc eqDesc, Figure figure)
    {
        // Performs a full respawn through the result-screen path, not an in-place update.
        this.SpawnMyPlayer(level, eqDesc, figure, this.UpdatePassiveStatus(), true);
    }
    /// <summary>
    /// 情報更新　位置回転指定で更新
    /// </summary>
    public void UpdateMyPlayer(int level, EquipmentsDesc eqDesc, Figure figure, Vector3 pos, float rotY)
    {
        // rotY becomes a rotation about the vertical axis only.
        Quaternion vq = Quaternion.Euler(new Vector3(0f, rotY, 0f));
        this.SpawnMyPlayer(level, eqDesc, figure, this.UpdatePassiveStatus(), true, pos, vq);
        // The respawned model starts with its weapons shown, so a hidden state recorded in
        // weaponVisible is applied again once the equipment finishes loading.
        if (this.weaponVisible == false)
        {
            StartCoroutine(this.ChangeWeaponVisible(this.weaponVisible));
        }
    }

    /// <summary>
    /// バトルシーン用に待機モーションを待機ログモーションに変更する
    /// </summary>
    public void ChangeStayMotionToStayDeckMotion()
    {
        Arm arm = this.player.GetComponent<Arm>(); // ここでnull反応は洒落にならないので、直リンクにしてnull処理を書かなくて済むようにしたかった
        ClipChanger clipChanger = this.player.GetComponent<ClipChanger>();
        // The deck wait clip is assigned first; the coroutine applies the override only after the
        // clip changer reports its override controller ready.
        clipChanger.waitClip = arm.deckStayClip;
        StartCoroutine(ChangeStayMotionToStayDeckMotionCoroutine(clipChanger));
    }
    private IEnumerator ChangeStayMotionToStayDeckMotionCoroutine(ClipChanger clipChanger)
    {
        while (!clipChanger.isAnimatorOverrideControllerInit())
        {
            yield return null;
        }

        clipChanger.OverrideClip();
    }

    /// <summary>
    /// アニメーター描画の負荷率変更
    /// </summary>
    public void SetAnimatorCullingMode(AnimatorCullingMode mode)
    {
        Animator animator = this.player.GetComponent<Animator>();
        animator.cullingMode = mode;
    }

    /// <summary>
    /// 頭部分のオブジェクトを取得()
    /// </summary>
    private void GetHeadObject()
    {
        // Searches the player hierarchy for a Transform named Head; GetHeadPos returns
        // Vector3.zero while head is null.
        this.head = TALDAREN.Utility.FindComponentAll<Transform>(this.player.gameObject, "Head");
    }
    private IEnumerator SetBodyPos()
    {
        // Waits for equipment loading, then half a second more, before recentring the head over
        // charaPosition with a zero turn.
        while (this.isCompleteSetup == false)
        {
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        // プレイヤーを回転させて、床に足がつくようにする
        this.HeadRotateY(0f);
    }

    /// <summary>
    /// 外部より頭の状態を取る時、このメソッドを経由して取る
    /// キャラクター・選択の演出にて使われてる。
    /// </summary>
    /// <returns></returns>
    public Vector3 GetHeadPos()
    {
        return (this.head == null) ?
            Vector3.zero :
            this.head.position;
    }

    /// <summary>
    /// 外部よりプレイヤーの座標状態を取る時、このメソッドを経由して取る
    /// </summary>
    /// <returns></returns>
    public Vector3 GetPlayerPos()
    {
        return (this.player == null) ?
            Vector3.zero :
            this.player.transform.position;
    }

    /// <summary>
    /// Kept across respawns; defaults to shown.
    /// </summary>
    private bool weaponVisible = true;
    public void SetWeaponVisible(bool flag)
    {
        this.weaponVisible = flag;
        // The flag is stored at once, while the renderers change only after setup completes.
        StartCoroutine(ChangeWeaponVisible(flag));
    }
    public bool GetWeaponVisible()
    {
        return this.weaponVisible;
    }
    public IEnumerator ChangeWeaponVisible(bool flag)
    {
        // 装備のロードと，武器/盾の取得完了を待つ
        while(this.isCompleteSetup == false)
        {
            yield return null;
        }
        // Each object returned by the weapon's GetObjects has its Renderer toggled; nothing
        // happens when the weapon or its object list is null.
        if(null != this.eqChanger && null != this.eqChanger.weapon)
        {
            GameObject[] weapon = this.eqChanger.weapon.GetObjects();
            if (null != weapon)
            {
                foreach (var go in weapon)
                {
                    go.GetComponent<Renderer>().enabled = flag;
                }
            }
        }
    }

    public void SetPlayerVisible(bool flag)
    {
        if (null != this.player)
        {
            // Deactivating stops the player's components as well as hiding it;
            // SetPlayerVisibleRenderer below only hides the renderers and leaves the object
            // running.
            this.player.SetActive( flag );
        }
    }

    public void SetPlayerVisibleRenderer(bool flag)
    {
        if (null != this.player)
        {
            Renderer[] r = this.player.GetComponentsInChildren<Renderer>();
            foreach (var renderer in r)
            {
                renderer.enabled = flag;
            }
        }
    }
}
