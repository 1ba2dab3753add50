/*
 * Applies a floor skin's materials to floor and gate models and resolves the prefab paths and
 * model names that depend on the skin. Every lookup goes through GetSkinMaster, which falls back
 * to the master stored under key "0" when the ID is unknown. Boss and BossReverse floors share the
 * boss floor material, the boss gate prefabs and the gate_02 floor models, while every other type
 * uses the regular ones. Materials are loaded from MaterialPath plus the name given in the master
 * and assigned to named child objects; names with no matching child are skipped.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Network;
using CommonResponse = TALDAREN.Network.CommonResponse;
using Worker;

public class FloorSkinUtility{
    public const string MaterialPath = "GroundTemplate/Materials/";
    /// <summary>床、出入り口操作用のPrefabの場所</summary>
    public const string GatePrefabPrefixPath = "GroundTemplate/";
    /// <summary>床のモデル名</summary>
    public const string GroundModelName = "MC_floor";
    /// <summary>Baseのままの方の床の色を変更するオブジェクトの一覧</summary>
    public static string[] BaseMaterialChangeObjectNamesInFloor = {
        "base", "cup", "outerwall_hide", "outerwall_RL_appear", "outerwall_RR_appear", "outerwall_FL_appear", "outerwall_FR_appear",
        "torch_F_hide"
    };
    /// <summary>出入り口ごとの色を変えるオブジェクトの一覧</summary>
    public static string[,] BaseMaterialChangeObjectNamesInGate = {
        {"gate_01_door_appear", "gate_01_R_arch_hide", "gate_01_R_floor"},
        {"gate_01_door_appear", "gate_01_L_arch_hide", "gate_01_L_floor"},
        {"gate_02_door_appear", "gate_02_R_arch_hide", "gate_02_R_floor"},
        {"gate_02_door_appear", "gate_02_L_arch_hide", "gate_02_L_floor"},
    };

    /// <summary>出入り口の床部分のみのモデル名</summary>
    public static string[] GateFloorModelNames = {
        "gate_01_R_floor", "gate_01_L_floor", "gate_02_R_floor", "gate_02_L_floor",
    };

    public static FloorSkinMaster GetSkinMaster(int skinID) {
        if (WorkerMasterData.instance.floorMaster.skinTable.ContainsKey(skinID.ToString())) {
            return WorkerMasterData.instance.floorMaster.skinTable[skinID.ToString()];
        }
        return WorkerMasterData.instance.floorMaster.skinTable["0"];
    }

    public static string GetMCFloorMaterial( int skinID, int floorType ) {
        FloorSkinMaster master = GetSkinMaster(skinID);

        if (floorType == (int)FloorPatternType.Boss) {
            return master.floor_material_boss;
        }else if (floorType == (int)FloorPatternType.BossReverse) {
            return master.floor_material_boss;
        }else {
            return master.floor_material;
        }
    }

    /// <summary>
    /// Overload for a server floor record, passing its mst_floor_id as the floor master ID.
    /// </summary>
    public static void SetupFloorMaterial( GameObject floorGo, int skinID, CommonResponse.SubDescription.Floor floor ) {
        SetupFloorMaterial(floorGo, skinID, floor.mst_floor_id);
    }

    /// <summary>
    /// floorMasterID is compared directly against FloorPatternType values, so the master ID serves
    /// as the floor type. Every listed base object gets base_material, and the MC_floor model gets
    /// the floor material chosen by type.
    /// </summary>
    public static void SetupFloorMaterial( GameObject floorGo, int skinID, int floorMasterID ) {
        int floorType = floorMasterID;
        FloorSkinMaster master = GetSkinMaster(skinID);

        Material material = AssetsManager.instance.LoadResourceFromCache<Material>(MaterialPath + master.base_material);
        for (int i = 0; i < BaseMaterialChangeObjectNamesInFloor.Length; ++i) {
            GameObject go = Utility.FindChild(floorGo, BaseMaterialChangeObjectNamesInFloor[i]);
            ChangeMaterial(go, material);
        }

        GameObject modelGo = Utility.FindChild(floorGo, GroundModelName);
        Material floorMCMaterial = AssetsManager.instance.LoadResourceFromCache<Material>(MaterialPath + GetMCFloorMaterial(skinID, floorType));
        ChangeMaterial(modelGo, floorMCMaterial);
    }

    /// <summary>
    /// Assigning renderer.material gives that renderer its own material instance. Its shader is
    /// then looked up by name with Shader.Find and reassigned when found. Null objects and objects
    /// without a Renderer are left unchanged.
    /// </summary>
    private static void ChangeMaterial( GameObject go, Material changeMaterial ) {
        if (go == null) {
            return;
        }

        Renderer renderer = go.GetComponent<Renderer>();
        if (renderer != null) {
            renderer.material = changeMaterial;

            bool reloadShader = true;
            if (reloadShader) {
                Shader shader = Shader.Find(renderer.material.shader.name);
                if (shader == null) {
                    return;
                }
                // シェーダを再読み込み
                renderer.material.shader = shader;
            }
        }
    }

    /// <summary>
    /// The row is (gateID - 1) * 2 + dir, so gate 1 with dir 0 reads row 0 and gate 2 with dir 1
    /// reads row 3. gateID must be 1 or 2 and dir must be 0 or 1, or the array access throws. Every
    /// name in the chosen row gets the skin's base material.
    /// </summary>
    public static void SetupGateMaterial( GameObject gateGo, int gateID, int skinID, int dir ) {
        FloorSkinMaster master = GetSkinMaster(skinID);
        Material material = AssetsManager.instance.LoadResourceFromCache<Material>(MaterialPath + master.base_material);
        int index = (gateID - 1) * 2 + dir;

        int num = BaseMaterialChangeObjectNamesInGate.GetLength(1);
        for (int i = 0; i < num; ++i) {
            GameObject go = Utility.FindChild(gateGo, BaseMaterialChangeObjectNamesInGate[index, i]);
            ChangeMaterial(go, material);
        }
    }

    /// <summary>
    /// True only when model_name occurs at the very start of name.
    /// </summary>
    public static bool IsFloorSkinModel( int floorSkinID, string name ) {
        FloorSkinMaster master = GetSkinMaster(floorSkinID);
        if (name.IndexOf(master.model_name) == 0) {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 出入り口の 左右のプレハブのパスを返す
    /// </summary>
    /// <param name="floorType">床施設の種類</param>
    /// <param name="floorSkinID">床Skin ID</param>
    /// <returns>左右の順番のパスのArray</returns>
    public static string[] GetGatePrefabPath( int floorType, int floorSkinID ) {
        string prefix = GatePrefabPrefixPath;
        string[] ret = new string[2];
        FloorSkinMaster master = GetSkinMaster(floorSkinID);

        if (floorType == (int)FloorPatternType.Boss) {
            ret[0] = prefix + master.gate_r_boss;
            ret[1] = prefix + master.gate_l_boss;
            return ret;
        }else if (floorType == (int)FloorPatternType.BossReverse) {
            ret[0] = prefix + master.gate_r_boss;
            ret[1] = prefix + master.gate_l_boss;
            return ret;
        }else {
            ret[0] = prefix + master.gate_r;
            ret[1] = prefix + master.gate_l;
            return ret; 
        }
    }

    /// <summary>
    /// dir selects the side within a pair; boss types add 2. So Boss with dir 1 gives
    /// gate_02_L_floor, and a regular type with dir 0 gives gate_01_R_floor. dir must be 0 or 1.
    /// </summary>
    public static string GetGateFloorModelName(int floorType, int dir) {
        string result = string.Empty;
        if (floorType == (int)FloorPatternType.Boss) {
            result = GateFloorModelNames[2 + dir];
            return result;
        } else if (floorType == (int)FloorPatternType.BossReverse) {
            result = GateFloorModelNames[2 + dir];
            return result;
        } else {
            result = GateFloorModelNames[dir];
            return result;
        }
    }
}
