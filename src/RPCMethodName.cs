/// <summary>
/// Holds string constants that name remote calls, so every caller shares one spelling instead of
/// repeating literals.
/// </summary>
public class RPCMethodName {
	public const string syncRequestMasterSide = "SyncRequestMasterSide";
	public const string onNetSyncClientSide = "OnNetSyncClientSide";
	public const string damageBothSide = "DamageBothSide";
	public const string setConditionClientSide = "SetConditionClientSide";
	public const string keepAliveRPC = "KeepAliveRPC";
	public const string onRPC = "OnRPC";
}
