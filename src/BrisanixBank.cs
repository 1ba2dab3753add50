/*
 * Builds byte keys from hex strings held in two string arrays. Transcription turns a hex string
 * into bytes, two characters per byte. Remittance and Transfer each pick two entries by index,
 * parse both, and XOR them byte by byte. The result takes its length from the first entry, so the
 * second entry must be at least as long.
 */
using UnityEngine;
using TALDAREN;
using System;
using System.Collections.Generic;

/// <summary>
/// BrisanixBankScriptableObjectのクラス
/// </summary>
public class BrisanixBank : ScriptableObject
{
    public string[] accounts;
    public string[] balances;

    /// <summary>
    /// 송금 encrypt 생성 처리
    /// </summary>
    public byte[] Remittance(int src, int dst)
    {
        if (accounts.Length < src || accounts.Length < dst)
        {
            return null;
        }

        string mySrc = accounts[src];
        string mydst = accounts[dst];

        byte[] bytesSrc = Transcription(mySrc);
        byte[] bytesDst = Transcription(mydst);

        int size = bytesSrc.Length;
        byte[] genCode = new byte[size];

        for (int i = 0; i < size; i++)
        {
            // XOR of two bytes always fits in a byte. For example, 0x0F ^ 0xF0 gives 0xFF.
            genCode[i] = Convert.ToByte(bytesSrc[i] ^ bytesDst[i]);
        }

        return genCode;
    }

    /// <summary>
    /// 송금 encrypt 생성 처리
    /// </summary>
    public byte[] Transfer(int src, int dst)
    {
        if (balances.Length < src || balances.Length < dst)
        {
            return null;
        }

        string mySrc = balances[src];
        string myDst = balances[dst];

        byte[] bytesSrc = Transcription(mySrc);
        byte[] bytesDst = Transcription(myDst);

        int size = bytesSrc.Length;
        byte[] genCode = new byte[size];

        for (int i = 0; i < size; i++)
        {
            // Each byte of the first entry pairs with the mirrored byte of the second. With size
            // 4, index 0 pairs with index 3 and index 1 pairs with index 2.
            genCode[i] = Convert.ToByte(bytesSrc[i] ^ bytesDst[size - (i + 1)]);
        }

        return genCode;
    }

    public byte[] Transcription(string source)
    {
        List<byte> result = new List<byte>();

        // 2개의 값을 취득해 Resultに추가
        for (int i = 0; i < source.Length; i += 2)
        {
            // "1A" becomes 26. A string of odd length makes the last Substring run past the end
            // and throw.
            byte value = Convert.ToByte(source.Substring(i, 2), 16);
            result.Add(value);
        }

        return result.ToArray();
    }
}
