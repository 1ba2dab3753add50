/*
 * Per-tomb component that opens a single name-and-weapon balloon once the tomb's data can be
 * found. It positions the balloon with the regular or high-tomb offset. If the data is missing or
 * the unit type is neither kind of tomb, it removes itself.
 */
using UnityEngine;
using TALDAREN;

public class TombBalloon : MonoBehaviour {


	public GameObject balloonPrefab;
    TombBillboradNGUI balloon;
	public bool show;
	
    private BrisanixUnit unit;
    public Vector3 tombPos;
    public Vector3 highTombPos;

    TombInfo tombInfo;

    bool isOpned = false;

	void Start () {
        unit = GetComponent<BrisanixUnit>();
	}
	
	// Update is called once per frame
	void Update () 
    {
        if (isOpned)
            return;
        // The lookup repeats every frame until the balloon opens.
        tombInfo = TombDataHelper.Find(unit.tombID);
        if (tombInfo == null)
        {
            // Destroy(this) removes only this component, not the tomb's game object.
            Destroy(this);
            return;
        }
        switch((BrisanixUnitTypes)tombInfo.unitType )
        {
        case BrisanixUnitTypes.Tomb:
            OpenBalloon(tombPos, tombInfo.name, tombInfo.weaponType);
            break;

        case BrisanixUnitTypes.HighTomb:
            OpenBalloon(highTombPos, tombInfo.name, tombInfo.weaponType);
            break;

        default:
            Destroy(this);
            return;
        }
	
	}

	private void OpenBalloon(Vector3 offset, string TextLabel, int weaponType)
    {
        if (isOpned) return;
        balloon = Instantiate(balloonPrefab).GetComponent<TombBillboradNGUI>();
        balloon.target = this.transform;
        balloon.offset = offset;    
        balloon.srcUnit = this.unit;
        string label = TextLabel;
        // weaponType is 1-based here and is used as an index into the balloon's weaponSprites, so
        // weaponType 1 selects entry 0.
        balloon.Open(weaponType - 1, label, (int)tombInfo.lv, unit.gridX, unit.gridZ);
        isOpned = true;
	}
	
}
