using UnityEngine;

/// <summary>
/// UITextureにアニメーションをつけます
/// </summary>
public class UITextureAnimation : MonoBehaviour
{
	/// <summary>
	/// テクスチャ内のアニメーション枚数
	/// </summary>
	public Vector2 textureTile;

	/// <summary>
	/// ループするかしないか
	/// </summary>
	public bool loopFlag;

	/// <summary>
	/// コマ送りの時間
	/// </summary>
	public float changeTileTime;

	/// <summary>
	/// コマ送り用の時間
	/// </summary>
	float nowTIme;

	/// <summary>
	/// テクスチャ内の１枚の大きさ
	/// </summary>
	Vector2 oneTileSize;

	/// <summary>
	/// 終了したかどうか
	/// </summary>
	bool endFlag;

	/// <summary>
	/// 対象のテクスチャ
	/// </summary>
	UITexture targetTexture;

	/// <summary>
	/// 初期化
	/// </summary>
	void Start()
	{
		// 情報取得
		targetTexture = GetComponent<UITexture>();
		// textureTile holds the column and row counts. A zero count gives an infinite tile size.
		oneTileSize.x = 1.0f / textureTile.x;
		oneTileSize.y = 1.0f / textureTile.y;
		// UV origin is bottom-left, so this starts on the top-left tile. For example, with 4 rows,
		// y = 0.75.
		targetTexture.uvRect = new Rect(0.0f, 1.0f - oneTileSize.y, oneTileSize.x, oneTileSize.y);
	}

	/// <summary>
	/// 毎フレーム更新
	/// </summary>
	void Update()
	{
		// 終了していない場合の処理
		if (endFlag == false)
		{
			// 時間取得
			nowTIme += Time.deltaTime;

			// 規定の時間になったら
			if (nowTIme > changeTileTime)
			{
				// The timer resets to 0 rather than subtracting, so leftover time is dropped and
				// frames never skip.
				nowTIme = 0.0f;
				AddUv();
			}
		}
	}

	/// <summary>
	/// テクスチャのuvを変更し、アニメーションをコマ送りのようにします
	/// </summary>
	void AddUv()
	{
		if (targetTexture != null)
		{
			// UV座標変更
			Rect nowUvRect = targetTexture.uvRect;

			nowUvRect.x += oneTileSize.x;
		
			// 横の位置がテクスチャ幅を超えると右端に合わせ下にずらす
			if(nowUvRect.x >= 1)
			{
				nowUvRect.x = 0;
				nowUvRect = PlusUvPosY (nowUvRect);
			}

			// uv座標代入
			targetTexture.uvRect = nowUvRect;
		}
	}

	/// <summary>
	/// テクスチャのuvを変更し、アニメーションをコマ送りのようにします
	/// </summary>
	Rect PlusUvPosY (Rect uvRect)
	{
		// 縦のuv座標増加
		uvRect.y -= oneTileSize.y;

		// 縦の位置がテクスチャ幅を超えると横をもとの位置に合わせ、上端に戻す
		if (uvRect.y < -oneTileSize.y * 0.5f)
		{
			// ループする場合は上端に戻す
			if (loopFlag)
			{
				// A loop restarts on the second column of the top row, not at x = 0.
				uvRect.x = oneTileSize.x;
				uvRect.y = 1.0f - oneTileSize.y;
			}

			// ループしない場合は固定し、Endに
			else
			{
				// Without looping, the moved rect is still applied before animation stops.
				endFlag = true;
			}
		}

		return uvRect;
	}

	/// <summary>
	/// ロード開始時アニメーション開始
	/// </summary>
	public void StartLoading()
	{
		endFlag = false;
		nowTIme = 0.0f;
	}

	/// <summary>
	/// ロード終了
	/// </summary>
	public void EndLoading()
	{
		endFlag = true;
	}

    public bool isPlaying
    {
        // StartLoading restarts from the current tile, not from the first.
        get { return !endFlag; }
    }
}
