/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine;
using TALDAREN;
using TALDAREN.Network;
using TALDAREN.Logic;
using Worker;
using GameServer.Protocol;

public class DebugBattleMenuAgingController : MonoBehaviour {
}
