/*
 * During battle, shows an enemy vault's fill level by setting its frozen animation to a frame from
 * 0 to 3. Start reads this unit's battle resource entry and unit info, then sets the initial frame
 * from capacity minus the resources taken. The frame is recomputed on each resource-taking event
 * and resampled only when both the amount taken and the frame have changed.
 */
using TALDAREN.Network.CommonResponse;
using UnityEngine;
using SubData = TALDAREN.Network.CommonResponse.SubDescription.UnitInfo;
using SubDataResource = TALDAREN.Network.CommonResponse.SubDescription.ResourceData;

public class VaultCtrlBattle : EnemyUnitCtrl
{
    private const float AnimationTimeFull = 3f;

    private Animation anim;

    private SubData info;

    private BattleSceneResources.ResourceElement resourceElement;

    private int cacheUnitID = -1;

    /// <summary>
    /// Holds -1 until SetResource stores the first amount taken from this vault.
    /// </summary>
    private int droppedResource = -1;

    protected void Start()
    {
        base.Start();
        anim = GetComponentInChildren<Animation>();
        CheckUnit();
        // Setup and the resource handler are skipped when the battle data or the animation for
        // this unit is missing, as CheckResource needs resourceElement, anim and info.
        if (anim != null && info != null && resourceElement != null)
        {
            SetResource();
            base.onGetResource += OnGetResourceFunc;
        }
    }

    protected void SetResource()
    {
        int dropped = vaultUnitCapacity(resourceElement.deprived);
        droppedResource = dropped;
        AnimationState animationState = anim[anim.clip.name];
        animationState.speed = 0f;
        anim.Play();
        animationState.time = AnimationUpdate();
        anim.Sample();
    }

    protected void CheckResource()
    {
        int dropped = vaultUnitCapacity(resourceElement.deprived);
        if (droppedResource != dropped)
        {
            droppedResource = dropped;
            AnimationState animationState = anim[anim.clip.name];
            float frame = AnimationUpdate();
            if (animationState.time != frame)
            {
                animationState.time = frame;
                anim.Sample();
            }
        }
    }

    private float AnimationUpdate()
    {
        int capacity = vaultUnitCapacity(info.resources);
        int dropped = droppedResource;
        float fill = 0f;
        // A capacity of zero or less shows the empty frame.
        if (capacity <= 0)
        {
            fill = 0f;
        }
        else
        {
            // Example: capacity 1000 with 400 taken gives 0.6, times 3 is 1.8, floored to frame 1,
            // and taking nothing gives frame 3. A negative amount taken pushes the fill above 1,
            // where it is capped.
            fill = (float)(capacity - dropped) / (float)capacity;
            if (fill > 1f)
            {
                fill = 1f;
            }
        }
        return Mathf.Floor(Mathf.Clamp(fill * 3f, 0f, 3f) + 0.01f);
    }

    protected int vaultUnitCapacity(SubDataResource data)
    {
        if (data == null)
        {
            return 0;
        }
        // getBuildingId is read as a vault type. Mana vaults use the mana field, gold vaults use
        // the gold field, and any other type counts as zero.
        BrisanixUnitTypes brisanixUnitTypes = (BrisanixUnitTypes)getBuildingId;
        switch (brisanixUnitTypes)
        {
            case BrisanixUnitTypes.ManaVault:
                return data.mana;
            case BrisanixUnitTypes.GoldVault:
                return data.gold;
            default:
                return 0;
        }
    }

    protected void CheckUnit()
    {
        resourceElement = BattleSceneCtrl.instance.battleResources.resources[unitID];
        info = GameInfoBrisanix.instance.GetUnit(unitID);
        cacheUnitID = unitID;
    }

    private void OnGetResourceFunc(int damage)
    {
        CheckResource();
    }
}
