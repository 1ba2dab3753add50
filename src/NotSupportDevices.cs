/*
 * Tests the device against fixed memory and core thresholds, using Unity's SystemInfo sizes in MB.
 * IsSupport fails when RAM plus VRAM is below 1024 MB; for example, 768 + 128 = 896 fails.
 * IsPreLoad fails when system RAM alone is below 1024 MB or there are fewer than 4 processor
 * cores.
 */
using UnityEngine;

public class NotSupportDevices
{
    const int androidNotSupportMB = 1024;
    const int androidCoreNum = 4;

    /// <summary>
    /// 動作対象デバイスか
    /// </summary>
    /// <returns></returns>
    public static bool IsSupport()
    {
        //RAM+VRAM合算して、1024MB未満は対象外
        if (SystemInfo.systemMemorySize + SystemInfo.graphicsMemorySize < androidNotSupportMB)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// ダウンロード前ロードできるデバイス（リソース不足の原因などからダウンロード前にロードすると正しく動作しないデバイスか
    /// ）
    /// </summary>
    /// <returns></returns>
    public static bool IsPreLoad()
    {
        //実機では配置したモデルの描画がおかしくなる件の対策
        //組み込みＲＡＭサイズが足りない
        //RAMが足りない
        if (SystemInfo.systemMemorySize < androidNotSupportMB)
        {
            return false;
        }

        //プロセッサ コア数足りない
        if (SystemInfo.processorCount < androidCoreNum)
        {
            return false;
        }
        return true;
    }
}
