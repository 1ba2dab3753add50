using UnityEngine;
using System;

/// <summary>
/// RPC の引数を通信で送れる型に変え (ConvertBeforRPC)、受けた側で RPC メソッドの引数の型に戻す (ConvertAfterRPC)
/// </summary>
public static class TypeExtentions
{
	/// <summary>
	/// 送信前: 列挙型と符号なし・小さい整数は int にする (ベクトルと回転は Photon がそのまま送り、自分宛ての RPC もそのまま受ける)
	/// </summary>
	public static object ConvertBeforRPC(this object value)
	{
		if (value == null)
		{
			return null;
		}
		if (value is Enum)
		{
			return Convert.ToInt32(value);
		}
		if (value is uint || value is ushort || value is sbyte || value is char)
		{
			return Convert.ToInt32(value);
		}
		return value;
	}

	/// <summary>
	/// 受信後 (とリプレイログの読み込み後) の大まかな型合わせ:
	/// 3 つの実数の配列は Vector3、4 つは Quaternion、double は float、long は int に戻す.
	/// 戻したものにもう一度かけても変わらない
	/// </summary>
	public static object ConvertAfterRPC(this object value)
	{
		if (value == null)
		{
			return null;
		}
		float[] floats = value as float[];
		if (floats == null)
		{
			floats = ToFloats(value as object[]);
		}
		if (floats != null)
		{
			if (floats.Length == 3)
			{
				return new Vector3(floats[0], floats[1], floats[2]);
			}
			if (floats.Length == 4)
			{
				return new Quaternion(floats[0], floats[1], floats[2], floats[3]);
			}
			return value;
		}
		if (value is double)
		{
			return Convert.ToSingle(value);
		}
		if (value is long)
		{
			return Convert.ToInt32(value);
		}
		return value;
	}

	// リプレイログ (JSON) の実数 (double) だけの配列なら float 配列にする. 整数を含む配列や、送られた object[] はそのまま
	private static float[] ToFloats(object[] values)
	{
		if (values == null || values.Length == 0)
		{
			return null;
		}
		float[] floats = new float[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			if (values[i] is double)
			{
				floats[i] = Convert.ToSingle(values[i]);
			}
			else
			{
				return null;
			}
		}
		return floats;
	}
}
