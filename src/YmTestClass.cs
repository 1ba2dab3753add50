/*
 * Test component with three int fields and an empty method taking default arguments.
 */
using UnityEngine;
using TALDAREN;

public class YmTestClass : CachedMonoBehaviour
{
    //デフォルト引数使用
    public int xx=10;
    public int yy=20;
    public int zz=30;
    public void Func(int x=1 , int y=2 , int z=3)
    {
    }
}
