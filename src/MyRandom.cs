/*
 * Generates pseudo-random numbers with a 32-bit linear congruential step, and scrambles them
 * through a 97-slot table in which each output's value picks the next slot to read. The same seed
 * gives the same sequence.
 */
using UnityEngine;

public class MyRandom
{
    private const int PoolSize = 97;

    private uint seed = 1;
    private uint[] pool = new uint[PoolSize];
    private int i = PoolSize - 1;

    public MyRandom(uint seed)
    {
        Init(seed);
    }

    public MyRandom()
    {
        Init((uint)System.Environment.TickCount);
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(uint x)
    {
        seed = x;
        for (int j = 0; j < PoolSize; j++)
        {
            pool[j] = SimpleRndI();
        }
    }

    /// <summary>
    /// 全周期を回る32bit値を求める
    /// </summary>
    public uint SimpleRndI()
    {
        // uint arithmetic wraps modulo 2^32. The multiplier leaves 1 modulo 4 and the increment is
        // odd, so the sequence visits all 2^32 values before it repeats.
        seed = seed * 1566083941 + 1;
        return seed;
    }

    /// <summary>
    /// 全周期を回る0〜1のランダムfloat値を求める
    /// </summary>
    public float SimpleRnd()
    {
        // 2.3283064e-10 is about 1/2^32. Float rounding can give 1 for results near 2^32, so the
        // value is capped below 1.
        var ret = 2.3283064e-10f * SimpleRndI();
        if (ret >= 1)
        {
            ret = 0.999999f;
        }
        return ret;
    }

    /// <summary>
    /// おまかせランダム
    /// </summary>
    public uint RndI()
    {
        // 2^32 / 44278013 is just over 97, so the quotient runs from 0 to 97; 97 is clamped to 96,
        // keeping the index inside the 97 slots.
        i = (int)(pool[i] / 44278013);
        if (i >= PoolSize)
        {
            i = PoolSize - 1;
        }
        var r = pool[i];
        // The slot just read is refilled with a fresh value, so the table never empties.
        pool[i] = SimpleRndI();
        return r;
    }

    /// <summary>
    /// おまかせ 0〜1の浮動小数点値
    /// </summary>
    public float Rnd()
    {
        var ret = 2.3283064e-10f * RndI();
        if (ret >= 1)
        {
            ret = 0.999999f;
        }
        return ret;
    }
}
