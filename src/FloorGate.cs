/*
 * Builds a gate object for one side of a floor. Create picks a prefab path by pattern, skin and
 * direction, instantiates it under the floor object and places it on the floor's edge. It then
 * hides children marked "_hide" through View and applies the skin material. When the prefab is not
 * in the cache, Create returns null and builds nothing.
 */
using UnityEngine;


public class FloorGate : MonoBehaviour
{
    public enum Direction
    {
        Right,
        Left
    }

    public FloorDesc desc;

    View view = new View();

    public static FloorGate Create(GameObject floorGo, FloorDesc desc, Direction dir)
    {
        GameObject go;

        string[] path_list = FloorSkinUtility.GetGatePrefabPath(desc.patternID, desc.skin);
        // Direction's declared order makes Right index 0 and Left index 1 into the path list.
        string path = path_list[(int)dir];

        // ロード
        var prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(path);

        // インスタンス作成
        if (prefab != null)
        {
            go = (GameObject)GameObject.Instantiate(prefab);
        }
        else
        {
            return null;
        }

        // FloorGateをAddして初期化開始
        var gate = go.AddComponent<FloorGate>();
        gate.desc = desc;

        // 配置座標
        go.transform.parent = floorGo.transform;
        Vector3 worldPos = Vector3.zero;
        switch (dir)
        {
            case Direction.Right:
				// Positions are logic-grid units measured from the floor's origin cell (width
				// times gridX, height times gridZ). The right gate sits at offset (16, 8) and is
				// pushed out by half the gate's X size; the left gate sits at (8, 16) and is
				// pushed out by half its Z size.
				worldPos = TALDAREN.GridUtil.Grid2World(CommonDefine.FLOOR_GRID_WIDTH * desc.gridX + 16, CommonDefine.FLOOR_GRID_HEIGHT * desc.gridZ + 8f);
				worldPos.x += FloorConfig.GetFloorGateSizeX() * 0.5f;
                break;
            case Direction.Left:
                worldPos = TALDAREN.GridUtil.Grid2World(CommonDefine.FLOOR_GRID_WIDTH * desc.gridX + 8f, CommonDefine.FLOOR_GRID_HEIGHT * desc.gridZ + 16);
				worldPos.z += FloorConfig.GetFloorGateSizeZ() * 0.5f;
                break;
        }
        go.transform.position = worldPos;

        gate.view.Initialize(gate);


        // Material type 2 for patternID 1 or 3, otherwise 1, matching FloorDesc.floorMaterial.
        int type = (desc.patternID == 1 || desc.patternID == 3)?2:1;

        FloorSkinUtility.SetupGateMaterial(go, type, desc.skin, (int)dir);

        return gate;
    }

    class View
    {
        public void Initialize(FloorGate gate)
        {
            // GetComponentsInChildren includes the gate's own transform and, by default, skips
            // children that are already inactive.
            Transform[] transfoms = gate.GetComponentsInChildren<Transform>();

            foreach (Transform trans in transfoms)
            {
                if (trans.name.Contains("_hide"))
                {
                    trans.gameObject.SetActive(false);
                }
            }
        }
    }

}
