/*
 * Enums for base-building game logic: menu actions, building categories and unit ids, command
 * kinds and their outcomes, cost-check results, gem kinds, unit status and generator stock status.
 * Several enums reuse member names with different values, so values must not be cast between them.
 */
namespace TALDAREN.Logic
{
    /// <summary>
    /// ActiveMenuType and CommandType share names such as Upgrade (1 here, 2 there) and
    /// CheatsBreakingTraps (18 vs 23), so casting one to the other picks a different member.
    /// </summary>
    public enum ActiveMenuType
    {
        Info = 0,
        Upgrade = 1,
        GetGold = 2,
        GetMana = 3,
        Remove = 4,
        Cancel = 5,
        QuickBuild = 6,
        Boost = 7,
        BoostAvaliable = 8,
        MonsterCreate = 9,
        SpellCreate = 10,
        Labo = 11,
        Collect = 12,
        RemoveCancel = 13,
        Sell = 14,
        Recycle = 15,
        AllRecycle = 16,
        AllRecycleCompletion = 17,
        CheatsBreakingTraps = 18,
        IntoInventory = 19,
        Brisanix_StartObjectEditMode = 20
    }

    /// <summary>
    /// Values are spaced by hundreds per group; 103 is skipped, and UnitTypes.GuildPortal's prefix
    /// 103 has no member here.
    /// </summary>
    public enum BuildingTypes
    {
        None = 0,
        TownHall = 100,
        Clan = 101,
        Carpenters = 102,
        ADVANCEMISSION_PLACE = 104,
        ResourceGenerators = 200,
        ResourceStorages = 201,
        MonsterCamps = 300,
        SpellFactories = 301,
        Labo = 302,
        Altars = 303,
        Defs = 400,
        Traps = 500,
        Accessories = 600,
        Obstacles = 700
    }

    /// <summary>
    /// Success is zero, so default(CommandResult) and any unset field read as Success.
    /// </summary>
    public enum CommandResult
    {
        Success = 0,
        Failed = 1,
        AlreadyFinished = 2
    }

    public enum CommandType
    {
        Build = 0,
        Move = 1,
        Upgrade = 2,
        Collect = 3,
        Cancel = 4,
        Remove = 5,
        RemoveCancel = 6,
        QuickFinish = 7,
        Boost = 8,
        Sell = 9,
        Recycle = 10,
        AllRecycle = 11,
        MonsterRefine = 12,
        UserEnhancersResearch = 13,
        UserEnhancersFinish = 14,
        MonsterCancel = 15,
        MonsterQuickFinish = 16,
        MonsterRemove = 17,
        MonstersRemove = 18,
        SpellRefine = 19,
        SpellUpgrade = 20,
        SpellCancel = 21,
        SpellQuickFinish = 22,
        CheatsBreakingTraps = 23,
        Forging = 24,
        ForgingQuickFinish = 25,
        ColletGraves = 26
    }

    /// <summary>
    /// Success is zero, so an unset value reads as Success rather than Error.
    /// </summary>
    public enum CostActionCheckResult
    {
        Success = 0,
        MaxLevel = 1,
        StatusNotNormal = 2,
        NotEnoughResource = 3,
        NotEnoughTownhallLv = 4,
        NotEnoughStorage = 5,
        Error = 6
    }

    public enum GemType
    {
        Free = 0,
        Buy = 1,
        /// <summary>
        /// Total is a third plain member, not a bit combination of Free and Buy (Free | Buy would
        /// be 1).
        /// </summary>
        Total = 2
    }

    public enum LogicUnitStatus
    {
        /// <summary>
        /// Normal is zero, the default for an unset status.
        /// </summary>
        Normal = 0,
        UnderConstruction = 1,
        Upgrading = 2,
        Removing = 3,
        Broken = 4,
        Temporary = 5
    }

    public enum ResourceGeneratorStockStatus
    {
        Ok = 0,
        NotEnoughStock = 1,
        StorageMax = 2
    }

    public enum UnitDirection
    {
        Default = 0,
        Rotated = 1
    }

    /// <summary>
    /// Each member's value divided by 1000 gives a BuildingTypes value: Cannon 400001 gives 400
    /// (Defs) and Plant01 700001 gives 700 (Obstacles). GuildPortal gives 103, which BuildingTypes
    /// lacks. Members are not declared in numeric order.
    /// </summary>
    public enum UnitTypes
    {
        None = 0,
        Mine = 200001,
        ManaPomp = 200002,
        DarkManaPomp = 200003,
        Vault = 201001,
        ManaTank = 201002,
        DarkManaTank = 201003,
        Torch = 600001,
        WhiteFlag = 600002,
        MonsterCampS = 300001,
        SpellFactories = 301001,
        Labo = 302001,
        Cannon = 400001,
        FireStatue = 400002,
        SlowMine = 500001,
        GlowSymbol = 500002,
        SpyEye = 500003,
        SilentChain = 500004,
        LightningTrap = 500005,
        CenterOfTown = 100001,
        ClanCastle = 101001,
        BuildersHut = 102001,
        GuildPortal = 103001,
        Plant01 = 700001,
        Plant02 = 700002,
        Plant03 = 700003,
        Plant04 = 700004,
        Plant05 = 700005,
        Plant06 = 700006,
        Plant07 = 700007,
        Plant08 = 700008,
        Plant09 = 700009
    }
}
