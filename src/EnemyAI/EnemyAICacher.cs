/*
 * Specializes DataCacher for EnemyAIMain and adds no members of its own.
 */
using EnemyAI;
using TALDAREN.Network.CommonResponse;
using ICSharpCode.SharpZipLib.Zip;
using UnityEngine;

namespace EnemyAI
{
    public class EnemyAICacher : DataCacher<EnemyAIMain>
    {
        
    }
}
