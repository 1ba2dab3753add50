using UnityEngine;

/// <summary>
/// BrisanixBankVaultScriptableObjectのクラス
/// </summary>
public class BrisanixBankVault : ScriptableObject
{
	/// <summary>
	/// Plain serialized strings; nothing in this class reads or checks them.
	/// </summary>
	public string bluteAccount;//계좌
	public string bluteBalance;//잔액
}
