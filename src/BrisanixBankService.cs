/*
 * Decodes a hex string. Its first four bytes are two index pairs that choose key material from the
 * bank, and the rest is the payload handed with both keys to DataSaveUtil.DecryptString. Awake
 * stores the component in a static field.
 */
using UnityEngine;
using TALDAREN;

/// <summary>
/// BrisanixBankMonoBehaviourのクラス
/// </summary>
public class BrisanixBankService : MonoBehaviour
{
    public BrisanixBank bank;
    public BrisanixBankVault vault;

    public static BrisanixBankService instance;

    private void Awake()
    {
        instance = this;
    }

    public string BalanceCheck(string source)
    {
        string result = string.Empty;

        if (string.IsNullOrEmpty(source))
        {
            return result;
        }

        byte[] bytes = bank.Transcription(source);

        // Input shorter than four bytes makes this length negative, and the allocation throws.
        byte[] data = new byte[bytes.Length - 4];
        byte srcIndex = bytes[0];
        byte dstIndex = bytes[1];
        byte[] encodeKey = bank.Remittance(srcIndex, dstIndex);

        byte srcIndex0 = bytes[2];
        byte dstIndex0 = bytes[3];
        byte[] decodeKey = bank.Transfer(srcIndex0, dstIndex0);

        System.Array.Copy(bytes, 4, data, 0, data.Length);

        DataSaveUtil.DecryptString(data, out result, decodeKey, encodeKey);

        return result;
    }
}
