/*
 * Holds one battle's player status as a single shared component, counting the non-null equipped
 * magics and tracking that count as magics are spent or added.
 */
using System.Collections.Generic;
using TALDAREN.Network.CommonResponse.SubDescription;
using static GameServer.Protocol.PlayersTargetStatus;
using UnityEngine;

public class BattlePlayerStatus : MonoBehaviour
{
    public static BattlePlayerStatus instance;

    public Response playerStatus { get; private set;}
    public int numMagic {get;private set;}

    private void Awake() {
        if(instance == null) {
            instance = this;
        } else {
            // Only the component is destroyed, so a later copy's GameObject stays while the first
            // instance keeps serving.
            Destroy(this);
        }
    }

    public void Setup(Response response)
    {
        playerStatus = response;
        numMagic =0;
        // A null response leaves playerStatus null and numMagic zero.
        if(playerStatus != null)
        {
            List<Magics> magics = new List<Magics>();
            foreach(Magics mgc in playerStatus.equipments.mgc)
            {
                if(mgc!=null)
                {
                    numMagic++;
                    magics.Add(mgc);
                }
            }
            magics.Sort(delegate (Magics x, Magics y)
            {
                return x.id.CompareTo(y.id);
            });
            // Writes back into the response object, so its mgc array loses its null slots and ends
            // up ordered by ascending id.
            playerStatus.equipments.mgc = magics.ToArray();
        }
    }

    public void SpendMagic()
    {
        // The count stops at zero, while AddMagic has no upper bound.
        if(numMagic >0)
        {
            numMagic--;
        }
    }

    public void AddMagic()
    {
        numMagic++;
    }
    
}
