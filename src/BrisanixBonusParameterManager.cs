/*
 * Singleton helper that turns bonus parameter records, each a type and a float value, into names,
 * display text, gem refunds and summed stats. GetValueText looks up the type in master data to
 * choose a number style (ValueType) and a unit template (ValueFormat), then formats the value.
 * ConvertArrayValue spreads a record array into a 345-slot table indexed by type.
 * GetCommonParameter reads that table to add attack, defense, critical rate and evasion bonuses.
 * All lookups key on the record's type, which must stay below 345 to fit the table.
 */
using System;
using TALDAREN;
using TALDAREN.Logic;
using TALDAREN.Network.CommonResponse.SubDescription;

public class BrisanixBonusParameterManager : Singleton<BrisanixBonusParameterManager>
{
    /// <summary>
    /// Cast directly from the master data unit field, so these numeric values must match that data.
    /// Any other number falls to the default case and formats as empty text.
    /// </summary>
    public enum ValueFormat : int
    {
        Default = 0,
        Percent = 1,
        Time_Sec = 2,
        None = 3,
        Times = 4
    }

    /// <summary>
    /// Cast from the master data hang field, which chooses how the raw value is turned into text.
    /// </summary>
    public enum ValueType : int
    {
        Decimal = 0,
        Ratio = 1
    }

    /// <summary>
    /// Unlike BrisanixBonusParameter, the ID is not padded: 7 gives "BonusParam_Name_7".
    /// </summary>
    public string GetLocalizeName(int id)
    {
        if (id >= 345)
        {
            return String.Empty;
        }
        return LocalizeManager.Get("BonusParam_Name_" + id);
    }

    public void HasBonusParameter(CommonDefine.BonusParam bp)
    {
    }

    /// <summary>
    /// Fetches this equipment's bonus records from the player data and passes them to the array
    /// overload.
    /// </summary>
    public int GetBreakdownBonusGem(ulong equipUniqueID)
    {
        var playerData = (BrisanixLogicPlayerData)LogicDataBase.instance.GetPlayerData();
        return GetBreakdownBonusGem(playerData.brisanixEquipments.GetBonusParameter(equipUniqueID));
    }

    public int GetBreakdownBonusGem(BonusParam[] bparams)
    {
        if (bparams == null)
        {
            return 0;
        }
        // Uses the first RETURN_GEM_EQUIP record with its value truncated to int; a null array or
        // no such record gives 0.
        BonusParam gemParam = Array.Find(bparams, bp => bp.type == (int)CommonDefine.BonusParam.RETURN_GEM_EQUIP);
        if (gemParam != null)
        {
            return (int)gemParam.value;
        }
        return 0;
    }

    public string GetValueText(BonusParam bp)
    {
        EquipmentBonusParameters equipBonusParam = null;
        // A type missing from master data yields empty text rather than an error.
        if (!Worker.WorkerMasterData.instance.equipmentBonusParameters.TryGetValue(bp.type, out equipBonusParam))
        {
            return string.Empty;
        }

        ValueFormat vf = (ValueFormat)equipBonusParam.unit;
        ValueType vt = (ValueType)equipBonusParam.hang;
        float value = bp.value;

        return GetValueText(value, vf, vt);
    }

    public string GetValueText(float value, ValueFormat format, ValueType type)
    {
        string valueText = string.Empty;
        switch (type)
        {
            case ValueType.Decimal:
                // Whole values print without decimals (5.0 gives "5"); others such as 2.5 go
                // through ConvertSecondDecimalText.
                if ((int)value == value)
                {
                    valueText = ((int)value).ToString();
                }
                else
                {
                    valueText = Utility.ConvertSecondDecimalText(value);
                }
                break;
            case ValueType.Ratio:
                valueText = Utility.ConvertParcentTextWithoutMark(value);
                break;
        }

        // None and any unlisted format return empty text even though valueText was computed.
        switch (format)
        {
            case ValueFormat.Default:
                return LocalizeManager.Get("AboutUser_010_006", valueText);
            case ValueFormat.Percent:
                return LocalizeManager.Get("AboutUser_010_007", valueText);
            case ValueFormat.Time_Sec:
                return LocalizeManager.Get("AboutUser_010_008", valueText);
            case ValueFormat.None:
                return string.Empty;
            case ValueFormat.Times:
                return LocalizeManager.Get("AboutUser_010_009", valueText);
            default:
                return string.Empty;
        }
    }

    public LogicPlayerData.EquipmentCommonParameter GetCommonParameter(BonusParam[] bparams)
    {
        LogicPlayerData.EquipmentCommonParameter param = new LogicPlayerData.EquipmentCommonParameter();
        // bparams must not be null, since ConvertArrayValue iterates over it directly. Types
        // without a record read as 0 and add nothing.
        float[] bms = ConvertArrayValue(bparams);

        param.atk += (int)bms[(int)CommonDefine.BonusParam.PLUS_ATTACK];
        param.def += (int)bms[(int)CommonDefine.BonusParam.PLUS_DEFENSE];
        param.crt_rate += bms[(int)CommonDefine.BonusParam.PLUS_CRITICAL_RATE];
        param.eva_rate += bms[(int)CommonDefine.BonusParam.PLUS_EVASION_RATE];

        return param;
    }

    public float[] ConvertArrayValue(BonusParam[] bparams)
    {
        float[] bms = new float[345];

        foreach (var param in bparams)
        {
            // With duplicate types the last record wins, because each one overwrites its slot.
            bms[param.type] = param.value;
        }

        return bms;
    }
}
