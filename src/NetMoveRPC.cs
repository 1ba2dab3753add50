/*
 * Syncs a character's pose and combat state to other clients through an unreliable RPC instead of
 * Photon's serialize callback. On the owner, a self-restarting coroutine calls Serialize every
 * interval. Serialize compares current values with the prev* fields and writes only the changed
 * ones into a binary payload, led by a uint bit mask, and it periodically forces all fields.
 * Receivers decode that mask in the same bit order in OnNetSyncClientSide and push HP, MP, status,
 * condition, hate and MVP points straight into CharacterStatus. They keep the pose in a one-slot
 * target that Update eases toward, and in replay mode that easing runs regardless of ownership or
 * connection.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;

public class NetMoveRPC : Photon.MonoBehaviour
{
    private const int NumMaxBuffer = 25;
    public int SendRate = 10;
    /// <summary>
    /// Field offsets inside the packed status int; each field spans up to the next offset, as laid
    /// out in PackStatus.
    /// </summary>
    private const int ComboBitFieldStart = 2;
    private const int SkillBitFieldStart = 4;
    private const int AppealBitFieldStart = 8;
    private const int DamageStageBitFieldStart = 13;
    public bool sync = false;
    /// <summary>
    /// The prev* fields hold the last value sent on the owner and the last value received on other
    /// clients; Serialize compares against them to decide which fields to send.
    /// </summary>
    public Vector3 prevPosition = new Vector3();
    public Quaternion prevQuaternion = new Quaternion();
    public int prevHP = 0;
    public int prevMP = 0;
    public int prevStatus = 0;
    public int prevCondition = 0;
    public int prevHate = 0;
    public int[] prevGridPosition = new int[3];
    public int prevMVPPoint = 0;

    private float syncTimer = 0f;
    private float interval = 0f;
    SyncData[] syncDataes = new SyncData[ 1 ];
    CharacterStatus status;
    IEnumerator coroutine;
    PlayerCtrl playerCtrl;
    private void Awake()
    {
        // Computed once here, so the inspector value of SendRate is used but later changes are
        // not; 10 gives a 0.1 second wait.
        interval = 1 / (float)SendRate;
        status = GetComponent<CharacterStatus>();
        SyncData sd = new SyncData();
        sd.position = this.transform.position;
        sd.rotation = this.transform.rotation;
        syncDataes[0] = sd;
        prevPosition = transform.position;
        prevQuaternion = transform.rotation;
        prevHP = status._np_HP;
        prevMP = status._np_mp;
        // Seeding prev values from current state means the first send carries only fields that
        // changed since spawn, unless the full-send timer has fired.
        prevStatus = PackStatus();
        prevMVPPoint = status.mvpPoint;
        playerCtrl = GetComponent<PlayerCtrl>();
    }
    void Start()
    {
        // Only the owner runs the send loop; other clients only receive through
        // OnNetSyncClientSide.
        if (photonView.isMine)
        {
            coroutine = NetSync();
            StartCoroutine(coroutine);
        }
    }
    private void Update()
    {
        // In replay mode the transform eases toward received data on every client; live play needs
        // a connection, a non-owned view and sync on.
        if (GameInfoBrisanix.instance.IsReplay())
        {
            Sync();
        }
        else if (PhotonNetwork.connected == true)
        {
            if (!photonView.isMine && sync)
            {
                Sync();
            }
        }
    }
    void OnDestroy()
    {
        if (coroutine != null)
        {
            // coroutine refers to the latest NetSync instance because each cycle replaces it, so
            // this stops the pending one.
            StopCoroutine(coroutine);
        }
    }

    /// <summary>
    /// Restarts the stored loop instance, for example after it was stopped; it does nothing where
    /// Start never created one.
    /// </summary>
    public void StartSyncCoroutine()
    {
        if (coroutine != null)
        {
            StartCoroutine(coroutine);
        }
    }

    IEnumerator NetSync()
    {
        // Each instance waits one interval and sends at most one message. It then starts a fresh
        // instance of itself and ends, which forms a repeating loop.
        yield return new WaitForSeconds(interval);
        byte[] data = Serialize();
        var objlist = new System.Collections.Generic.List<object>();
        objlist.Add(data);
        // The payload is wrapped as a one-element object list, matching the objlist[0] unwrapping
        // in OnNetSyncClientSide.
        byte[] serializedData = RPCManager.instance.ObjectsToByteArray(objlist);
        // A null payload means nothing changed, so no message is sent this cycle.
        if (data != null)
        {
            RPCManager.RPCUnreliable(this.photonView, "OnNetSyncClientSide", PhotonTargets.Others, serializedData);
        }

        coroutine = NetSync();
        StartCoroutine(coroutine);
    }
    /// <summary>
    /// Returns the floor id plus the character's cell within the current grid square. The cell is
    /// the offset from the grid origin minus the square's centre, halved and floored, so an offset
    /// of 9.4 becomes 4 and 33 becomes 16, which the clamp lowers to 15.
    /// </summary>
    int[] GetGridPositions()
    {
        int[] gridPositions = new int[3];
        Vector3 onGridPosition = this.transform.position - FloorConfig.gridOrigine;
        TALDAREN.GridVector2 currentPosition = FloorGridUtil.WoldToGrid(this.transform.position);
        Vector3 gridCenterPosition = new Vector3((float)(currentPosition.x * CommonDefine.FLOOR_GRID_WIDTH),
                                                 0,
                                                 (float)(currentPosition.z * CommonDefine.FLOOR_GRID_HEIGHT)) * 2f;
        onGridPosition = (onGridPosition - gridCenterPosition) / 2f;
        // Prefer the controller's floor; objects without PlayerCtrl look their floor up by
        // GameObject.
        if (playerCtrl != null)
            gridPositions[0] = playerCtrl.onFloor;
        else
            gridPositions[0] = GameInfoBrisanix.instance.SearchFloorID(this.gameObject);
        gridPositions[1] = Mathf.FloorToInt(onGridPosition.x);
        gridPositions[2] = Mathf.FloorToInt(onGridPosition.z);
        if (gridPositions[1] >= 16)
            gridPositions[1] = 15;
        if (gridPositions[2] >= 16)
            gridPositions[2] = 15;
        return gridPositions;
    }

    byte[] Serialize()
    {
        Vector3 position = this.transform.position;
        Quaternion quaternion = this.transform.rotation;
        int hp = status._np_HP;
        int mp = status._np_mp;
        int sendStatus = PackStatus();
        int condition = status.GetConditionBitField();
        int hate = status.hate;
        int mvpPoint = status.mvpPoint;
        int[] gridposition = GetGridPositions();
        uint syncedDataFlags = 0;
        syncTimer += Time.deltaTime;
        bool Immediate = false;
        // When the accumulated timer exceeds 1.0, every field below is sent even if unchanged, so
        // a receiver that missed an unreliable message gets corrected.
        if (syncTimer > 1.0f)
        {
            syncTimer = 0;
            Immediate = true;
        }
        if (Immediate || position != prevPosition)
        {
            syncedDataFlags |= 1;
            prevPosition = position;
        }
        if (Immediate || quaternion != prevQuaternion)
        {
            syncedDataFlags |= 2;
            prevQuaternion = quaternion;
        }
        if (Immediate || hp != prevHP)
        {
            syncedDataFlags |= 4;
            prevHP = hp;
        }
        if (Immediate || mp != prevMP)
        {
            syncedDataFlags |= 8;
            prevMP = mp;
        }
        if (Immediate || sendStatus != prevStatus)
        {
            syncedDataFlags |= 16;
            prevStatus = sendStatus;
        }
        // Condition has no change check of its own: it rides along whenever any of the five fields
        // above is sent, but a change in hate, grid or MVP alone does not carry it.
        if (syncedDataFlags > 0)
        {
            syncedDataFlags |= 32;
            prevCondition = condition;
        }
        if (Immediate || hate != prevHate)
        {
            syncedDataFlags |= 64;
            prevHate = hate;
        }
        // Grid data is sent on a change only when the floor id is positive; a full send includes
        // it regardless.
        if (Immediate || (gridposition[0] > 0 && (
            prevGridPosition[0] != gridposition[0] ||
            prevGridPosition[1] != gridposition[1] ||
            prevGridPosition[2] != gridposition[2])))
        {
            syncedDataFlags |= 128;
            prevGridPosition = gridposition;
        }
        if (Immediate || mvpPoint != prevMVPPoint)
        {
            syncedDataFlags |= 256;
            prevMVPPoint = mvpPoint;
        }

        if (syncedDataFlags != 0)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(stream))
                {
                    // Field order after the mask must match the read order in OnNetSyncClientSide
                    // exactly; for example, mask 5 is followed by three position floats, then the
                    // HP int.
                    writer.Write(syncedDataFlags);
                    if ((syncedDataFlags & 1) != 0)
                    {
                        writer.Write(position.x);
                        writer.Write(position.y);
                        writer.Write(position.z);
                    }

                    if ((syncedDataFlags & 2) != 0)
                    {
                        writer.Write(quaternion.x);
                        writer.Write(quaternion.y);
                        writer.Write(quaternion.z);
                        writer.Write(quaternion.w);
                    }

                    if ((syncedDataFlags & 4) != 0)
                    {
                        writer.Write(hp);
                    }

                    if ((syncedDataFlags & 8) != 0)
                    {
                        writer.Write(mp);
                    }

                    if ((syncedDataFlags & 16) != 0)
                    {
                        writer.Write(sendStatus);
                    }

                    if ((syncedDataFlags & 32) != 0)
                    {
                        writer.Write(condition);
                    }

                    if ((syncedDataFlags & 64) != 0)
                    {
                        writer.Write(hate);
                    }

                    if ((syncedDataFlags & 128) != 0)
                    {
                        writer.Write(gridposition[0]);
                        writer.Write(gridposition[1]);
                        writer.Write(gridposition[2]);
                    }

                    if ((syncedDataFlags & 256) != 0)
                    {
                        writer.Write(mvpPoint);
                    }

                    // The timestamp always ends the payload, after the flagged fields.
                    writer.Write(UnixDateScript.FromNowDateTime());
                    return stream.ToArray();
                }
            }
        }
        return null;
    }
    [PunRPC]
    public void OnNetSyncClientSide(byte[] serializedData)
    {
        var objlist = RPCManager.instance.BytesToObjects(serializedData);
        // Empty or malformed wrappers are dropped without touching state.
        if (objlist == null || objlist.Length <= 0 || objlist[0] == null)
            return;
        var data = objlist[0] as byte[];
        //ここはデータ受信サイド
        SyncData sd = new SyncData(syncDataes[0]);

        MemoryStream stream = new MemoryStream(data);
        using (BinaryReader reader = new BinaryReader(stream))
        {
            uint sendFlags = reader.ReadUInt32();

            if ((sendFlags & 1) != 0)
            {
                sd.position.x = reader.ReadSingle();
                sd.position.y = reader.ReadSingle();
                sd.position.z = reader.ReadSingle();
            }

            if ((sendFlags & 2) != 0)
            {
                sd.rotation.x = reader.ReadSingle();
                sd.rotation.y = reader.ReadSingle();
                sd.rotation.z = reader.ReadSingle();
                sd.rotation.w = reader.ReadSingle();
            }
            if ((sendFlags & 4) != 0)
            {
                sd.hp = reader.ReadInt32();
                prevHP = sd.hp;
                status._HP = sd.hp;
            }

            if ((sendFlags & 8) != 0)
            {
                sd.mp = reader.ReadInt32();
                prevMP = sd.mp;
                status._mp = sd.mp;
            }
            if ((sendFlags & 16) != 0)
            {
                int sendStatus = reader.ReadInt32();
                prevStatus = sendStatus;
                UnpackStatus(sendStatus);
            }

            if ((sendFlags & 32) != 0)
            {
                int condition = reader.ReadInt32();
                status.SetConditionBitField(condition);
                prevCondition = condition;
            }
            if ((sendFlags & 64) != 0)
            {
                int hate = reader.ReadInt32();
                status.SetHate(hate);
                prevHate = hate;
            }
            if ((sendFlags & 128) != 0)
            {
                // Grid cells are stored in prevGridPosition only; they are not applied to the
                // transform.
                prevGridPosition[0] = reader.ReadInt32();
                prevGridPosition[1] = reader.ReadInt32();
                prevGridPosition[2] = reader.ReadInt32();
            }

            if ((sendFlags & 256) != 0)
            {
                int mvpPoint = reader.ReadInt32();
                status.SetMVPPoint(mvpPoint);
                prevMVPPoint = mvpPoint;
            }

            // Evaluated after UnpackStatus so it reflects a damage stage from this same message;
            // above 1, SyncLerp snaps rotation instead of slerping.
            sd.overwriteRotation = status.damageStage > 1;

            sd.timestamp = reader.ReadUInt32();
        }
        syncDataes[0] = sd;
    }

    void Sync()
    {
        SyncLerp();
    }
    /// <summary>
    /// 線形補間を使ったSyncメソッド
    /// </summary>
    private void SyncLerp()
    {
        SyncData syncData = syncDataes[0];

        // Position eases by deltaTime*5 of the remaining gap per frame, about 8.3% at 60 fps.
        Vector3 pos = Vector3.Lerp(transform.position, syncData.position, Time.deltaTime * 5);
        // Rotation snaps to the target while overwriteRotation is set; otherwise it eases like
        // position.
        Quaternion quat = syncData.overwriteRotation ? syncData.rotation : Quaternion.Slerp(transform.rotation, syncData.rotation, Time.deltaTime * 5);

        transform.position = pos;
        transform.rotation = quat;
    }

    [System.Flags]
    private enum StatusFlags
    {
        Attacking = 1 << 0,
        Died = 1 << 1,
    }

    private int PackStatus()
    {
        // Each value must fit its field width or it overlaps the next field; for example,
        // attacking with comboStage 2, skillTrigger 3 and damageStage 1 gives 1 + 8 + 48 + 8192 =
        // 8249.
        int statusbits = 0;
        statusbits = (status.attacking ? (int)StatusFlags.Attacking : 0);
        statusbits |= (status.died ? (int)StatusFlags.Died : 0);
        // Bit layout: 0 attacking, 1 died, 2-3 combo (0-3), 4-7 skill (0-15), 8-12 appeal (0-31),
        // 13-17 damage stage (0-31).
        statusbits |= (status.comboStage) << ComboBitFieldStart;
        statusbits |= (status.skillTrigger) << SkillBitFieldStart;
        statusbits |= (status.appealNumber) << AppealBitFieldStart;
        statusbits |= (status.damageStage) << DamageStageBitFieldStart;

        return statusbits;
    }

    private void UnpackStatus(int statusbits)
    {
        if (status != null)
        {
            status.attacking = (statusbits & (int)StatusFlags.Attacking) != 0;
            status.died = (statusbits & (int)StatusFlags.Died) != 0;
            // The masks match the field widths, 3 for two bits, 15 for four and 31 for five;
            // unpacking 8249 gives combo 2, skill 3, appeal 0 and damage stage 1.
            int combo = (statusbits >> ComboBitFieldStart) & 3;
            status.comboStage = combo;
            int skill = (statusbits >> SkillBitFieldStart) & 15;
            status.skillTrigger = skill;
            status.appealNumber = (statusbits >> AppealBitFieldStart) & 31;
            status.damageStage = (statusbits >> DamageStageBitFieldStart) & 31;
        }
    }

    private class SyncData
    {
        public Vector3 position;
        public Quaternion rotation;
        public int hp;
        public int mp;

        public double timestamp;
        public int mvpPoint;
        /// <summary>
        /// When true, SyncLerp sets rotation directly instead of slerping.
        /// </summary>
        public bool overwriteRotation;

        public SyncData()
        {

        }
        /// <summary>
        /// Copy constructor that carries the previous target forward, copying every field.
        /// </summary>
        public SyncData(SyncData src)
        {
            position = src.position;
            rotation = src.rotation;
            hp = src.hp;
            mp = src.mp;
            timestamp = src.timestamp;
            mvpPoint = src.mvpPoint;
            overwriteRotation = src.overwriteRotation;
        }
    }
}
