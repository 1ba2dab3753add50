/*
 * Provides a sequential cursor over a private list of objects that scripts can hand to one
 * another. Constructors copy the given elements, Write appends, and Read, Next and CanRead walk
 * one shared position. size mirrors the list length and is updated by each Write. Writing moves
 * the position to the last element written, so Reset is needed before reading from the start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

/// <summary>
/// スクリプト間で連続したリスト構造を跨いでアクセスするための構造。
/// </summary>
public class ObjectStream
{
    //リストの中身。
    List<object> list;
    //走査位置。
    int iterator;
    //リストのサイズ。
    int size;

    /// <summary>
    /// コンストラクター。新しいストリームを作る。
    /// </summary>
    public ObjectStream()
    {
        list = new List<object>();
        this.iterator = 0;
        this.size = list.Count;
    }

    /// <summary>
    /// コンストラクタ―。内部リストの初期容量を指定して新しいストリームを作る。
    /// </summary>
    public ObjectStream(int capacity)
    {
        list = new List<object>(capacity);
        this.iterator = 0;
        this.size = list.Count;
    }

    /// <summary>
    /// コンストラクター。配列から新しいストリームを作る。
    /// </summary>
    public ObjectStream(object[] src)
    {
        // Elements are copied into a new list, so later changes to the source array do not affect
        // the stream.
        list = new List<object>(src.Length);
        foreach (object child in src)
        {
            list.Add(child);
        }
        this.iterator = 0;
        this.size = list.Count;
    }

    /// <summary>
    /// コンストラクター。ObjectList型から新しいストリームを作る。
    /// </summary>
    public ObjectStream(List<object> src)
    {
        list = new List<object>(src.Count);
        foreach (object child in src)
        {
            list.Add(child);
        }
        this.iterator = 0;
        this.size = list.Count;
    }

    /// <summary>
    /// オブジェクトの読み込み。走査位置を進めない。
    /// </summary>
    /// <returns>読み込んだオブジェクト。</returns>
    public object Read()
    {
        if (list == null) return null;
        // Reading past the end throws instead of returning null; call CanRead first.
        if (iterator >= size) throw new System.IndexOutOfRangeException("ObjectStream reached lastpoint.");
        return list[iterator];
    }

    /// <summary>
    /// オブジェクトの読み込み。読み込んだ後に走査位置を進める。
    /// </summary>
    /// <returns>読み込んだオブジェクト。</returns>
    public object Next()
    {
        if (list == null) return null;
        if (iterator >= size) throw new System.IndexOutOfRangeException("ObjectStream reached lastpoint.");
        return list[iterator++];
    }

    /// <summary>
    /// オブジェクトの書き込み。自動的に末尾に書き込まれる。
    /// </summary>
    /// <param name="src">書き込むオブジェクト。</param>
    public void Write(object src)
    {
        if (list == null) return;
        list.Add(src);
        size = list.Count;
        // After writing A and then B the position is 1, so Read returns B, and a following Next
        // returns B and reaches the end.
        iterator = size - 1;
    }

    /// <summary>
    /// オブジェクトの書き込み。自動的に末尾の要素から順に書き込まれる。
    /// </summary>
    /// <param name="src">書き込む配列。</param>
    public void Write(object[] src)
    {
        if (list == null) return;
        if (src == null) return;
        foreach (object a in src)
        {
            list.Add(a);
        }
        size = list.Count;
        iterator = size - 1;
    }

    /// <summary>
    /// 読み込みが可能かをチェックする。
    /// </summary>
    /// <returns>読み込みが可能なら真。</returns>
    public bool CanRead()
    {
        if (list == null || iterator >= size) return false;
        return true;
    }

    /// <summary>
    /// 走査を先頭に戻す。
    /// </summary>
    public void Reset()
    {
        iterator = 0;
    }

    /// <summary>
    /// このストリームをオブジェクト配列に変換する。
    /// </summary>
    /// <returns>配列に変換されたストリーム。</returns>
    public object[] ToArray()
    {
        if (list == null) return null;
        return list.ToArray();
    }

    /// <summary>
    /// このストリームを列挙するイテレーターを取得する。
    /// </summary>
    /// <returns>イテレーター。</returns>
    public IEnumerator<object> GetEnumerator()
    {
        // foreach finds this method by pattern. Enumeration shares the read position: it restarts
        // from 0, and after a full pass it leaves the position at the end, so CanRead stays false
        // until Reset.
        iterator = 0;
        while (iterator < size)
        {
            yield return list[iterator];
            ++iterator;
        }
        yield break;
    }
}
