using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/*==========================================================================*/

/*! ストーリー用定義
*/
public static class StoryCommandDefines
{
	/*! UIカメラのデフォルトサイズ用ページ比(16:9) */
	public const float REFERENCE_ASPECT = 16f / 9f;

	/*! 背景用カメラの描画順位 */
    public const int BACKGROUND_CAMERA_DEPTH = 5;

	/*! 前面用カメラの描画順位 */
    public const int FOREGROUND_CAMERA_DEPTH = BACKGROUND_CAMERA_DEPTH + 1;
	
    /*===== ルートオブジェクト名.                                       =====*/

	/*! ルート */
	public const string STORY_OBJ_NAME_ROOT = ":root";

	/*! フェード */
	public const string STORY_OBJ_NAME_BGFADE = ":fade";

	/*! 背景テクスチャ */
	public const string STORY_OBJ_NAME_BGTEX = ":bg-tex";

	/*! メッセージ用背景 */
	public const string STORY_OBJ_NAME_BGMSG = ":bg-msg";

	/*! スキップ用ボタン */
	public const string STORY_OBJ_NAME_BGSKIP = ":bg-skip";

	/*! スキップ用スクリーン */
	public const string STORY_OBJ_NAME_SKIP_SCREEN = ":skip-screen";

	/*! ステージ */
	public const string STORY_OBJ_NAME_STAGE = ":stage";
	
	/*! スタンド */
	public const string STORY_OBJ_NAME_STAND = ":stand";

	/*! 上側グラデーション */
	public const string STORY_OBJ_NAME_GRADATION_TOP = ":gradation-top";

	/*! 上側スクリーン */
	public const string STORY_OBJ_NAME_OVERLAP_TOP = ":overlap-top";

	/*! 下側グラデーション */
	public const string STORY_OBJ_NAME_GRADATION_BOTTOM = ":gradation-bottom";

	/*! 下側スクリーン */
	public const string STORY_OBJ_NAME_OVERLAP_BOTTOM = ":overlap-bottom";
    
    /*===== コマンドグループ名.                                         =====*/

	/*! コマンドグループ */
	public const string CMD_GROUP = ":group";

	/*! コマンドグループ終端 */
	public const string CMD_GROUP_END = ":group-end";

	/*==========*/
	/*! 背景テクスチャ用のアンカー */
	public static readonly RectOffset TEXTURE_BG_ANCHOR = new RectOffset( 0, 0, 15, -15 );

	/*! 背景用のUV値 */
	public static readonly Rect TEXTURE_BG_UV = new Rect( 0f, 0f, 1f, 1f );

	/*! 画像の描画順位 */
	public static readonly int TEXTURE_DEPTH = 121;

	/*==========*/
	/*! パーティクルの描画順位 */
	public static readonly int PARTICLE_DEPTH = 4000;

	/*==========*/
	/*! メッセージシートのテキスト表示演出開始座標(オフセット) */
	public static readonly Vector3 MESSAGE_LABEL_TWEEN_FROM = new Vector3( 0f, 0f, 0f );

	/*! メッセージシートのアンカー(スマホ世界) */
	public static readonly RectOffset MESSAGE_SPRITE_ANCHOR = new RectOffset( -328, 330, -183, -287 );

	/*! メッセージシート位置差分 */
	public static readonly Vector3 MESSAGE_SPRITE_TWEEN_ADD = new Vector3( 0f, -10f, 0 );

	/*! メッセージシートのトゥイーンモーション時間 */
	public static readonly float MESSAGE_SPRITE_TWEEN_DURATION = 0.1f;
	

    /*==========*/

    /*! 命令データ */
	public class CmdData
	{
		/*! CSVで指定する命令 */
		public Cmd cmd;

		/*! 引数の型 */
		public string types;

		/*! 実行クラス */
		public System.Type task;
	}

	/*! CSVで指定する命令 */
	public enum Cmd
	{
		/// フェードイン
		/// param1 float 再生時間
		FADE_IN = 0,

		/// フェードアウト
		/// param1 int   R
		/// param2 int   G
		/// param3 int   B
		/// param4 float 再生時間
		FADE_OUT ,

		/// フェードイン(オール)
		/// param1 float 再生時間
		FADE_IN_ALL ,

		/// フェードアウト(オール)
		/// param1 int   R
		/// param2 int   G
		/// param3 int   B
		/// param4 float 再生時間
		FADE_OUT_ALL ,

		/// SE再生
		/// param1 int シートID(SOUND_SHEETS)
		SOUND_SE ,
		
		/// BGM再生
		/// param1 int シート指定
		SOUND_BGM ,
		
		/// BGM停止
		/// param1 int 停止する番号(1オリジン,0はすべて,-1の場合は引数不問で停止)
		SOUND_BGM_STOP ,
		
		/// BGM一時停止
		/// param1 int  番号(1オリジン)
		/// param2 bool true:一時停止　false:再開
		SOUND_BGM_PAUSE ,
		
		/// BGMフェードイン
		/// param1 int   番号(1オリジン)
		/// param2 float 時間(秒)
		SOUND_BGM_FADE_IN ,
		
		/// BGMフェードアウト
		/// param1 int   番号(1オリジン)
		/// param2 float 時間(秒)
		SOUND_BGM_FADE_OUT ,
		
		/// BGMフェードアウト(オール)
		/// param1 float 時間(秒)
		SOUND_BGM_FADE_OUT_ALL ,
		
		/// ボイス再生
		/// param1 int シートID（SOUND_SHEETS)
		SOUND_VOICE ,
		
		/// ボイス停止
		/// param1 ボイス番号
		SOUND_VOICE_STOP ,
		
		/// ボイスフェードイン
		/// param1 int   番号(1オリジン)
		/// param2 float 時間(秒)
		SOUND_VOICE_FADE_IN ,
		
		/// ボイスフェードアウト
		/// param1 int   番号(1オリジン)
		/// param2 float 時間(秒)
		SOUND_VOICE_FADE_OUT ,
		
		/// ボイスフェードアウト(オール)
		/// param1 float 時間(秒)
		SOUND_VOICE_FADE_OUT_ALL ,

		/// メッセージ追加
		/// param1 string TD.Message.Message
		MSG ,
		
		/// メッセージ追加（プラットフォーム別）
		/// param1 string TD.Message.Message
		MSG_PLATFORM ,
		
		/// メッセージクリア
		MSG_CLEAR ,
		
		/// メッセージシート表示
		MSG_SHOW ,
		
		/// メッセージシート非表示
		MSG_HIDE ,

		/// メッセージ背景表示
		MSG_BG_SHOW ,
		
		/// メッセージ背景非表示
		MSG_BG_HIDE ,

		/// ポーズ
		/// param1 float 再生時間
		PAUSE ,
		
		/// ウェイト
		/// param1 float 再生時間
		WAIT_TIME ,

		/// タッチ待ち
		WAIT_TAP ,

		/* 画像 */

		/// 画像登録
		/// param1 string 画像ファイルの名前(Resources/Story/Textures以下のパスと(.jpg|.bytes|.mp4)不要の拡張子)
		/// param2 string キーとなる名前（同じ名前で登録された画像はアンロードされます）
		GRAPH ,

		/// アトラス画像登録
		/// param1 string アトラスファイルの名前
		/// param2 string スプライト名
		/// param3 string キーになる名前
		GRAPH_ATLAS ,

		/// 画像深度指定
		/// param1 string キー名
		/// param2 int    深度
		GRAPH_DEPTH ,

		/// 画像初期座標指定
		/// param1 string キー名
		/// param2 float  X座標
		/// param3 float  Y座標
		/// param4 float  Z軸回転値
		GRAPH_POS ,

		/// 画像座標加算
		/// param1 string キー名
		/// param2 float  X座標
		/// param3 float  Y座標
		/// param4 float  Z軸回転値
		GRAPH_POS_ADD ,

		/// 画像Z軸回転値
		/// param1 string キー名
		/// param2 float  X軸回転値
		/// param3 float  Y軸回転値
		/// param4 float  Z軸回転値
		GRAPH_ROT ,

		/// 画像拡大縮小値
		/// param1 string キー名
		/// param2 float  横
		/// param3 float  縦
		/// param4 float  厚さ
		GRAPH_SCALE ,

		/// 画像削除
		/// param1 string キー名
		GRAPH_REMOVE ,

		/// 画像色設定
		/// param1 string キー名
		/// param2 float  色 赤
		/// param3 float  色 緑
		/// param4 float  色 青
		/// param5 float  色 不透明度
		/// param6 float  明るさ
		GRAPH_COLOR ,

		/// 画像アンカー上
		/// param1 string キー名
		/// param2 float 距離
		/// param3 float アンカー位置のX成分（-1は画面左端, 0は画面中央, 1は画面右端）
		/// param4 float アンカー位置のY成分（-1は画面下端, 0は画面中央, 1は画面上端）
		/// param5 float ピボットのX成分（-1は画像の左端, 0は画像の中央, 1は画像の右端）
		GRAPH_ANCHOR ,

		/// 画像アンカー上追加
		/// param1 string キー名
		/// param2 float 距離
		/// param3 float アンカー位置のX成分（0.5は画面中央、1は画面右端）
		/// param4 float アンカー位置のY成分（0.5は画面中央、1は画面上端）
		/// param5 float ピボットのX成分（0.5は画像の中央、1は画像の右端）
		GRAPH_ANCHOR_ADD ,

		/// 画像アンカー初期化
		/// param1 string キー名
		GRAPH_ANCHOR_INIT ,
		
		/// 画像アンカー削除
		/// param1 string キー名
		GRAPH_ANCHOR_REMOVE ,

		/// 画像位置トゥイーンモーション
		/// param1 string キー名
		/// param2 float 開始X座標(オフセット)
		/// param3 float 開始Y座標(オフセット)
		/// param4 float 再生時間
		/// param5 bool  パーティクル速度無視
		GRAPH_TWEEN_POSITION ,
		
		/// 画像位置トゥイーンモーション加算版
		/// param1 string キー名
		/// param2 float 再生時間
		/// param3 float 開始X座標(オフセット)
		/// param4 float 開始Y座標(オフセット)
		/// param5 bool  パーティクル速度無視
		GRAPH_TWEEN_POSITION_ADD ,

		/// 画像位置曲線トゥイーンモーション追加
		/// param1 string キー名
		/// param2 float  時間
		/// param3 float  X軸方向成分
		/// param4 float  Y軸方向成分
		/// param5 float  Z軸方向成分
		GRAPH_TWEEN_POSITION_CURVE_ADD ,
		
		/// 画像位置曲線トゥイーンモーション初期化
		/// param1 string キー名
		GRAPH_TWEEN_POSITION_CURVE_INIT ,
		
		/// 画像位置トゥイーンモーション再生方式
		/// param1 string キー名
		/// param2 int 0:ループ再生
		///            1:once 再生
		///            2:往復再生
		///            3:once 往復再生
		GRAPH_TWEEN_POSITION_PLAYSTYLE ,

		/// 画像位置トゥイーンモーションの方式
		/// param1 string キー名
		/// param2 int 0:At the begining
		///            1:At the end
		GRAPH_TWEEN_POSITION_METHOD ,
		
		/// 画像位置トゥイーンモーションの速度形態
		/// param1 string キー名
		/// param2 int 0:linear
		///            1:EaseIn
		///            2:EaseOut
		///            3:EaseBoth
		GRAPH_TWEEN_POSITION_PRESET ,
		
		/// 画像回転トゥイーンモーション
		/// param1 string キー名
		/// param2 float X軸回転(オフセット)
		/// param3 float Y軸回転(オフセット)
		/// param4 float Z軸回転(オフセット)
		/// param5 float 再生時間
		/// param6 bool  パーティクル速度無視
		GRAPH_TWEEN_ROTATION ,
		
		/// 画像回転トゥイーンモーション加算版
		/// param1 string キー名
		/// param2 float 再生時間
		/// param3 float X軸回転(オフセット)
		/// param4 float Y軸回転(オフセット)
		/// param5 float Z軸回転(オフセット)
		/// param6 bool  パーティクル速度無視
		GRAPH_TWEEN_ROTATION_ADD ,

		/// 画像回転曲線トゥイーンモーション追加
		/// param1 string キー名
		/// param2 float  時間
		/// param3 float  X軸回転成分
		/// param4 float  Y軸回転成分
		/// param5 float  Z軸回転成分
		GRAPH_TWEEN_ROTATION_CURVE_ADD ,
		
		/// 画像回転曲線トゥイーンモーション初期化
		/// param1 string キー名
		GRAPH_TWEEN_ROTATION_CURVE_INIT ,
		
		/// 画像回転トゥイーンモーションの再生方式
		/// param1 string キー名
		/// param2 int 0:ループ再生
		///            1:once 再生
		///            2:往復再生
		///            3:once 往復再生
		GRAPH_TWEEN_ROTATION_PLAYSTYLE ,
		
		/// 画像回転トゥイーンモーションの方式
		/// param1 string キー名
		/// param2 int 0:At the begining
		///            1:At the end
		GRAPH_TWEEN_ROTATION_METHOD ,
		
		/// 画像回転トゥイーンモーションの速度形態
		/// param1 string キー名
		/// param2 int 0:linear
		///            1:EaseIn
		///            2:EaseOut
		///            3:EaseBoth
		GRAPH_TWEEN_ROTATION_PRESET ,
		
		/// 画像拡縮トゥイーンモーション
		/// param1 string キー名
		/// param2 float X軸拡縮(オフセット)
		/// param3 float Y軸拡縮(オフセット)
		/// param4 float Z軸拡縮(オフセット)
		/// param5 float 再生時間
		/// param6 bool  パーティクル速度無視
		GRAPH_TWEEN_SCALE ,
		
		/// 画像拡縮トゥイーンモーション加算版
		/// param1 string キー名
		/// param2 float 再生時間
		/// param3 float X軸拡縮(オフセット)
		/// param4 float Y軸拡縮(オフセット)
		/// param5 float Z軸拡縮(オフセット)
		/// param6 bool  パーティクル速度無視
		GRAPH_TWEEN_SCALE_ADD ,
		
		/// 画像拡縮曲線トゥイーンモーション追加
		/// param1 string キー名
		/// param2 float  時間
		/// param3 float  X軸拡縮成分
		/// param4 float  Y軸拡縮成分
		/// param5 float  Z軸拡縮成分
		GRAPH_TWEEN_SCALE_CURVE_ADD ,
		
		/// 画像拡縮曲線トゥイーンモーション初期化
		/// param1 string キー名
		GRAPH_TWEEN_SCALE_CURVE_INIT ,
		
		/// 画像拡縮トゥイーンモーションの再生方式
		/// param1 string キー名
		/// param2 int 0:ループ再生
		///            1:once 再生
		///            2:往復再生
		///            3:once 往復再生
		GRAPH_TWEEN_SCALE_PLAYSTYLE ,
		
		/// 画像拡縮トゥイーンモーションの方式
		/// param1 string キー名
		/// param2 int 0:At the begining
		///            1:At the end
		GRAPH_TWEEN_SCALE_METHOD ,
		
		/// 画像拡縮トゥイーンモーションの速度形態
		/// param1 string キー名
		/// param2 int 0:linear
		///            1:EaseIn
		///            2:EaseOut
		///            3:EaseBoth
		GRAPH_TWEEN_SCALE_PRESET ,

		/// 画像色トゥイーンモーション
		/// param1 string キー名
		/// param2 float R(オフセット)
		/// param3 float G(オフセット)
		/// param4 float B(オフセット)
		/// param5 float A(オフセット)
		/// param6 float 再生時間
		/// param7 bool  パーティクル速度無視
		GRAPH_TWEEN_COLOR ,
		
		/// 画像色曲線トゥイーンモーション追加
		/// param1 string キー名
		/// param2 float A(オフセット)
		/// param3 float R(オフセット)
		/// param4 float G(オフセット)
		/// param5 float B(オフセット)
		GRAPH_TWEEN_COLOR_CURVE_ADD ,

		/// 画像色曲線トゥイーンモーション初期化
		/// param1 string キー名
		GRAPH_TWEEN_COLOR_CURVE_INIT ,
		
		/// 画像色トゥイーンモーションの再生方式
		/// param1 string キー名
		/// param2 int 0:ループ再生
		///            1:once 再生
		///            2:往復再生
		///            3:once 往復再生
		GRAPH_TWEEN_COLOR_PLAYSTYLE ,
		
		/// 画像色トゥイーンモーションの方式
		/// param1 string キー名
		/// param2 int 0:At the begining
		///            1:At the end
		GRAPH_TWEEN_COLOR_METHOD ,
		
		/// 画像色トゥイーンモーションの速度形態
		/// param1 string キー名
		/// param2 int 0:linear
		///            1:EaseIn
		///            2:EaseOut
		///            3:EaseBoth
		GRAPH_TWEEN_COLOR_PRESET ,

		/// 画像シェイク
		/// param1 string キー名
		/// param2 int キー名
		/// param3 float 揺れの大きさ X
		/// param4 float 揺れの大きさ Y
		GRAPH_QUAKE ,
		
		/// 画像シェイク終了
		/// param1 string キー名
		GRAPH_QUAKE_STOP ,
		
		/// 画像シェイクフェードイン
		/// param1 string キー名
		/// param2 int キー名
		/// param3 float 揺れの大きさ X
		/// param4 float 揺れの大きさ Y
		/// param5 float 時間
		GRAPH_QUAKE_FADE_IN ,
		
		/// 画像シェイクフェードアウト
		/// param1 string キー名
		/// param2 float 時間
		GRAPH_QUAKE_FADE_OUT ,

		/// 画像シェイク（オール）
		/// param1 int キー名
		/// param2 float 揺れの大きさ X
		/// param3 float 揺れの大きさ Y
		GRAPH_QUAKE_ALL ,
		
		/// 画像シェイク終了（オール）
		GRAPH_QUAKE_STOP_ALL ,
		
		/// 画像シェイクフェードイン（オール）
		/// param1 int キー名
		/// param2 float 揺れの大きさ X
		/// param3 float 揺れの大きさ Y
		/// param4 float 時間
		GRAPH_QUAKE_FADE_IN_ALL ,
		
		/// 画像シェイクフェードアウト（オール）
		/// param1 float 時間
		GRAPH_QUAKE_FADE_OUT_ALL ,

        /// 背景画像
        /// param1 string テクスチャ（Resources/Story/Texutres）
        GRAPH_BACKGROUND ,

        /// 背景画像色設定
		/// param1 float  色 赤
		/// param2 float  色 緑
		/// param3 float  色 青
		/// param4 float  色 不透明度
		/// param5 float  明るさ
        GRAPH_BACKGROUND_COLOR ,

        /// 背景画像アンカー上追加
        /// param1 float アンカーの位置X・Y（Unity1単位がUIカメラでいうと16、UI要素が0,0ならセンター。）-1,-1で左下へ
        /// param2 float アンカーの位置X・Y（Unity1単位がUIカメラでいうと16、UI要素が0,0ならセンター。）
		/// param3 float ピボットのX成分（-1は画像の左端, 0は画像の中央, 1は画像の右端）
		/// param4 float ピボットのY成分（-1は画像の下端, 0は画像の中央, 1は画像の上端）
        GRAPH_BACKGROUND_ANCHOR ,

        /// 背景画像アンカー初期化
        GRAPH_BACKGROUND_ANCHOR_INIT,

        /// 背景画像UI
        /// param1 float Rect x オフセット
        /// param2 float Rect y オフセット
        /// param3 float Rect 幅 オフセット
        /// param4 float Rect 高さ オフセット
        GRAPH_BACKGROUND_UV,

        /// 背景画像揺らし
        /// param1 int 0:BGシェイク～ 大きさ・回数は下の引数
        ///            1:縦ブレ～
        ///            2:ドキドキ～
        ///            3:横ブレ～
        ///            4:縦横ブレ～
        /// param2 float 変更の大きさ横
        /// param3 float 変更の大きさ縦
        GRAPH_BACKGROUND_QUAKE,

        /// 背景画像揺らし終了
        GRAPH_BACKGROUND_QUAKE_STOP ,

        /// 背景画像揺らし追加
        /// param1 int 0:BGシェイク～ 大きさ・回数は下の引数
        ///            1:縦ブレ～
        ///            2:ドキドキ～
        ///            3:横ブレ～
        ///            4:縦横ブレ～
        /// param2 float 変更の大きさ横
        /// param3 float 変更の大きさ縦
        /// param4 float 時間
        GRAPH_BACKGROUND_QUAKE_FADE_IN,

        /// 背景画像揺らし終了
        /// param1 float 時間
        GRAPH_BACKGROUND_QUAKE_FADE_OUT,

		/* パーティクル */

		/// パーティクル表示
		/// param1 string キー名
		/// param2 string @Resources/Story/Particleにあるprefabの名前
		PARTICLE ,
		
		/// パーティクル描画順位
		/// param1 string キー名
		/// param2 int    手前から何番目に表示するか
		PARTICLE_DEPTH ,

		/// パーティクル位置
		/// param1 string キー名
		/// param2 float  X座標
		/// param3 float  Y座標
		/// param4 float  Z座標
		PARTICLE_POS ,

		/// パーティクル回転値
		/// param1 string キー名
		/// param2 float  X軸回転
		/// param3 float  Y軸回転
		/// param4 float  Z軸回転
		PARTICLE_ROT ,

		/// パーティクル色
		/// param1 string キー名
		/// param2 float  色 赤
		/// param3 float  色 緑
		/// param4 float  色 青
		/// PARTICLE_COLOR     : 同キー名のパーティクルに適用
		/// PARTICLE_COLOR_ALL : すべてのパーティクルが対象
		PARTICLE_COLOR ,
		/// <summary>
		/// Takes the same argument list as PARTICLE_COLOR in CMD_LIST ("string,float,float,float"),
		/// so a script line must still give a leading string before the three colour components
		/// even though every particle is targeted. The shared description above covers both values,
		/// so keep the two entries and their type strings in step when either one changes.
		/// </summary>
		PARTICLE_COLOR_ALL ,

		/// パーティクル削除
		/// param1 string キー名
		PARTICLE_REMOVE ,

		/// パーティクル位置トゥイーンモーション
		/// param1 string キー名
		/// param2 float 開始X座標(オフセット)
		/// param3 float 開始Y座標(オフセット)
		/// param4 float 再生時間
		/// param5 bool  true であれば減速を無視して等速
		PARTICLE_TWEEN_POSITION ,
		
		/// パーティクル位置トゥイーンモーションの再生方式
		/// param1 string キー名
		/// param2 int 0:ループ再生
		///            1:once 再生
		///            2:往復再生
		///            3:once 往復再生
		PARTICLE_TWEEN_POSITION_PLAYSTYLE ,
		
		/// パーティクル位置トゥイーンモーションの方式効果
		/// param1 string キー名
		/// param2 int 0:At the begining
		///            1:At the end
		PARTICLE_TWEEN_POSITION_METHOD ,
		
		/// パーティクル位置トゥイーンモーションの速度形態
		/// param1 string キー名
		/// param2 int 0:linear
		///            1:EaseIn
		///            2:EaseOut
		///            3:EaseBoth
		PARTICLE_TWEEN_POSITION_PRESET ,
		
		/// パーティクル回転トゥイーンモーション
		/// param1 string キー名
		/// param2 float X軸回転(オフセット)
		/// param3 float Y軸回転(オフセット)
		/// param4 float Z軸回転(オフセット)
		/// param5 float 再生時間
		/// param6 bool  true であれば減速を無視して等速
		PARTICLE_TWEEN_ROTATION ,
		
		/// パーティクル回転トゥイーンモーションの再生方式
		/// param1 string キー名
		/// param2 int 0:ループ再生
		///            1:once 再生
		///            2:往復再生
		///            3:once 往復再生
		PARTICLE_TWEEN_ROTATION_PLAYSTYLE ,
		
		/// パーティクル回転トゥイーンモーションの方式
		/// param1 string キー名
		/// param2 int 0:At the begining
		///            1:At the end
		PARTICLE_TWEEN_ROTATION_METHOD ,
		
		/// パーティクル回転トゥイーンモーションの速度形態
		/// param1 string キー名
		/// param2 int 0:linear
		///            1:EaseIn
		///            2:EaseOut
		///            3:EaseBoth
		PARTICLE_TWEEN_ROTATION_PRESET ,

		/* 同期 */
		
		/// 非同期開始
		ASYNC ,
		
		/// 非同期開始（画像専用）
		ASYNC_GRAPH ,
		
		/// 非同期開始（フェード専用）
		ASYNC_FADE ,
		
		/// 非同期開始（パーティクル専用）
		ASYNC_PARTICLE ,
		
		/// 同期開始
		/// param1 int カウント数
		SYNC ,
		
		/// 同期開始（画像専用）
		/// param1 int カウント数
		SYNC_GRAPH ,
		
		/// 同期開始（フェード専用）
		/// param1 int カウント数
		SYNC_FADE ,
		
		/// 同期開始（パーティクル専用）
		/// param1 int カウント数
		SYNC_PARTICLE ,

		/// 画像パーティクルのアクティブ切替
		/// param1 string キー名
		ACTIVE ,

		/// 画像パーティクルのアクティブ切替
		/// param1 string キー名
		DEACTIVE ,

		/* カメラ操作 */

		/// 背景カメラ直交投影サイズ操作
		/// param1 float 直交投影サイズ
		CAEMRA_BACKGROUND_ORTHO_SIZE ,

		/// 背景カメラ直交投影サイズリセット
		CAEMRA_BACKGROUND_ORTHO_SIZE_RESET ,

		/// 前面カメラ直交投影サイズ操作
		/// param1 float 直交投影サイズ
		CAMERA_FOREGROUND_ORTHO_SIZE ,

		/// 前面カメラ直交投影サイズリセット
		CAMERA_FOREGROUND_ORTHO_SIZE_RESET ,
		
		/* システム */
		SYSTEM_FIN ,
		/// <summary>
		/// Reached from the ":skip" keyword in CMD_LIST, which has an empty argument list and a
		/// null task type. Anything that creates handlers from CmdData.task must check for null
		/// before using it for this value and for SYSTEM_FIN. Only FADE_IN has an explicit number;
		/// every later member counts up from it. Inserting or reordering a member above this point
		/// therefore renumbers it and everything after it, which matters wherever these values are
		/// stored or compared as integers.
		/// </summary>
		SYSTEM_SKIP ,
		/// <summary>
		/// No key in CMD_LIST maps to this value, so looking up a script keyword never yields it.
		/// It can only be produced by code that assigns it directly. Being the last member, a new
		/// value appended after it leaves every existing number unchanged.
		/// </summary>
		SYSTEM_GROUP ,
	}

	/*==========*/
	/*! コマンド名 */
	public static readonly Dictionary<string, CmdData> CMD_LIST = new Dictionary<string, CmdData> {
		{ "fade-in", new CmdData() {
			cmd = Cmd.FADE_IN,
			types = "float",
            task = typeof( StoryCommandLauncher.StoryCommand_FadeIn ),
		} } ,
		{ "fade-out", new CmdData() {
			cmd = Cmd.FADE_OUT,
			types = "float,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_FadeOut ),
		} } ,
		{ "fade-in-all", new CmdData() {
			cmd = Cmd.FADE_IN_ALL,
			types = "float",
            task = typeof( StoryCommandLauncher.StoryCommand_FadeInAll ),
		} } ,
		{ "fade-out-all", new CmdData() {
			cmd = Cmd.FADE_OUT_ALL,
			types = "float,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_FadeOutAll ),
		} } ,
		{ "sound-se", new CmdData() {
			cmd = Cmd.SOUND_SE,
			types = "int",
            task = typeof( StoryCommandLauncher.StoryCommand_SoundSE ),
		} } ,
		{ "sound-voice", new CmdData() {
			cmd = Cmd.SOUND_VOICE,
			types = "int",
            task = typeof( StoryCommandLauncher.StoryCommand_SoundVOICE ),
		} } ,
		{ "sound-voice-stop", new CmdData() {
			cmd = Cmd.SOUND_VOICE_STOP,
			types = "int",
            task = typeof( StoryCommandLauncher.StoryCommand_SoundVOICEStop ),
		} } ,
		{ "sound-voice-fade-in", new CmdData() {
			cmd = Cmd.SOUND_VOICE_FADE_IN,
			types = "int,float",
            task = typeof( StoryCommandLauncher.StoryCommand_SoundVOICEFadeIn ),
		} } ,
		{ "sound-voice-fade-out", new CmdData() {
			cmd = Cmd.SOUND_VOICE_FADE_OUT,
			types = "int,float",
            task = typeof( StoryCommandLauncher.StoryCommand_SoundVOICEFadeOut ),
		} } ,
		{ "sound-voice-fade-out-all", new CmdData() {
			cmd = Cmd.SOUND_VOICE_FADE_OUT_ALL,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_SoundVOICEFadeOutAll ),
		} } ,
		{ "sound-bgm", new CmdData() {
			cmd = Cmd.SOUND_BGM,
			types = "int",
            task = typeof( StoryCommandLauncher.StoryCommand_SoundBGM ),
		} } ,
		{ "sound-bgm-stop", new CmdData() {
			cmd = Cmd.SOUND_BGM_STOP,
			types = "int",
            task = typeof( StoryCommandLauncher.StoryCommand_SoundBGMStop ),
		} } ,
		{ "sound-bgm-pause", new CmdData() {
			cmd = Cmd.SOUND_BGM_PAUSE,
			types = "int,bool",
            task = typeof( StoryCommandLauncher.StoryCommand_SoundBGMPause ),
		} } ,
		{ "sound-bgm-fade-in", new CmdData() {
			cmd = Cmd.SOUND_BGM_FADE_IN,
			types = "int,float",
            task = typeof( StoryCommandLauncher.StoryCommand_SoundBGMFadeIn ),
		} } ,
		{ "sound-bgm-fade-out", new CmdData() {
			cmd = Cmd.SOUND_BGM_FADE_OUT,
			types = "int,float",
            task = typeof( StoryCommandLauncher.StoryCommand_SoundBGMFadeOut ),
		} } ,
		{ "sound-bgm-fade-out-all", new CmdData() {
			cmd = Cmd.SOUND_BGM_FADE_OUT_ALL,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_SoundBGMFadeOutAll ),
		} } ,
		{ "msg", new CmdData() {
			cmd = Cmd.MSG,
			types = "string",
            task = typeof( StoryCommandLauncher.StoryCommand_Msg ),
		} } ,
		{ "msg-platform", new CmdData() {
			cmd = Cmd.MSG_PLATFORM,
			types = "string",
            task = typeof( StoryCommandLauncher.StoryCommand_MsgPlatform ),
		} } ,
		{ "msg-clear", new CmdData() {
			cmd = Cmd.MSG_CLEAR,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_MsgClear ),
		} } ,
		{ "msg-show", new CmdData() {
			cmd = Cmd.MSG_SHOW,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_MsgShow ),
		} } ,
		{ "msg-hide", new CmdData() {
			cmd = Cmd.MSG_HIDE,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_MsgHide ),
		} } ,
		{ "msg-bg-show", new CmdData() {
			cmd = Cmd.MSG_BG_SHOW,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_MsgBackgroundShow ),
		} } ,
		{ "msg-bg-hide", new CmdData() {
			cmd = Cmd.MSG_BG_HIDE,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_MsgBackgroundHide ),
		} } ,
		{ "pause", new CmdData() {
			cmd = Cmd.PAUSE,
			types = "float",
            task = typeof( StoryCommandLauncher.StoryCommand_Pause ),
		} } ,
		{ "wait-time", new CmdData() {
			cmd = Cmd.WAIT_TIME,
			types = "float",
            task = typeof( StoryCommandLauncher.StoryCommand_WaitTime ),
		} } ,
		{ "wait-tap", new CmdData() {
			cmd = Cmd.WAIT_TAP,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_WaitTap ),
		} } ,
		{ "grph", new CmdData() {
			cmd = Cmd.GRAPH,
			types = "string,string",
            task = typeof( StoryCommandLauncher.StoryCommand_Graph ),
		} } ,
		{ "grph-atlas", new CmdData() {
			cmd = Cmd.GRAPH_ATLAS,
			types = "string,string,string",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphAtlas ),
		} } ,
		{ "grph-depth", new CmdData() {
			cmd = Cmd.GRAPH_DEPTH,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphDepth ),
		} } ,
		{ "grph-pos", new CmdData() {
			cmd = Cmd.GRAPH_POS,
			types = "string,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphPos ),
		} } ,
		{ "grph-pos-add", new CmdData() {
			cmd = Cmd.GRAPH_POS_ADD,
			types = "string,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphPosAdd ),
		} } ,
		{ "grph-rot", new CmdData() {
			cmd = Cmd.GRAPH_ROT,
			types = "string,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphRot ),
		} } ,
		{ "grph-scale", new CmdData() {
			cmd = Cmd.GRAPH_SCALE,
			types = "string,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphScale ),
		} } ,
		{ "grph-remove", new CmdData() {
			cmd = Cmd.GRAPH_REMOVE,
			types = "string",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphRemove ),
		} } ,
		{ "grph-color", new CmdData() {
			cmd = Cmd.GRAPH_COLOR,
			types = "string,float,float,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphColor ),
		} } ,
		{ "grph-anchor", new CmdData() {
			cmd = Cmd.GRAPH_ANCHOR,
			types = "string,float,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphAnchor ),
		} } ,
		{ "grph-anchor-add", new CmdData() {
			cmd = Cmd.GRAPH_ANCHOR_ADD,
			types = "string,float,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphAnchorAdd ),
		} } ,
		{ "grph-anchor-init", new CmdData() {
			cmd = Cmd.GRAPH_ANCHOR_INIT,
			types = "string",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphAnchorInit ),
		} } ,
		{ "grph-anchor-remove", new CmdData() {
			cmd = Cmd.GRAPH_ANCHOR_REMOVE,
			types = "string",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphAnchorRemove ),
		} } ,
		{ "grph-twn-pos", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_POSITION,
			types = "string,float,float,float,float,bool",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenPosition ),
		} } ,
		{ "grph-twn-pos-add", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_POSITION_ADD,
			types = "string,float,float,float,float,bool",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenPositionAdd ),
		} } ,
		{ "grph-twn-pos-curve-add", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_POSITION_CURVE_ADD,
			types = "string,float,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenPositionCurveAdd ),
		} } ,
		{ "grph-twn-pos-curve-init", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_POSITION_CURVE_INIT,
			types = "string,",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenPositionCurveInit ),
		} } ,
		{ "grph-twn-pos-playstyle", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_POSITION_PLAYSTYLE,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenPositionPlayStyle ),
		} } ,
		{ "grph-twn-pos-method", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_POSITION_METHOD,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenPositionMethod ),
		} } ,
		{ "grph-twn-pos-preset", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_POSITION_PRESET,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenPositionPreset ),
		} } ,
		{ "grph-twn-rot", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_ROTATION,
			types = "string,float,float,float,float,bool",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenRotation ),
		} } ,
		{ "grph-twn-rot-add", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_ROTATION_ADD,
			types = "string,float,float,float,float,bool",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenRotationAdd ),
		} } ,
		{ "grph-twn-rot-curve-add", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_ROTATION_CURVE_ADD,
			types = "string,float,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenRotationCurveAdd ),
		} } ,
		{ "grph-twn-rot-curve-init", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_ROTATION_CURVE_INIT,
			types = "string,",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenRotationCurveInit ),
		} } ,
		{ "grph-twn-rot-playstyle", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_ROTATION_PLAYSTYLE,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenRotationPlayStyle ),
		} } ,
		{ "grph-twn-rot-method", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_ROTATION_METHOD,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenRotationMethod ),
		} } ,
		{ "grph-twn-rot-preset", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_ROTATION_PRESET,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenRotationPreset ),
		} } ,
		{ "grph-twn-scale", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_SCALE,
			types = "string,float,float,float,float,bool",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenScale ),
		} } ,
		{ "grph-twn-scale-add", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_SCALE_ADD,
			types = "string,float,float,float,float,bool",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenScaleAdd ),
		} } ,
		{ "grph-twn-scale-curve-add", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_SCALE_CURVE_ADD,
			types = "string,float,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenScaleCurveAdd ),
		} } ,
		{ "grph-twn-scale-curve-init", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_SCALE_CURVE_INIT,
			types = "string,",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenScaleCurveInit ),
		} } ,
		{ "grph-twn-scale-playstyle", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_SCALE_PLAYSTYLE,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenScalePlayStyle ),
		} } ,
		{ "grph-twn-scale-method", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_SCALE_METHOD,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenScaleMethod ),
		} } ,
		{ "grph-twn-scale-preset", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_SCALE_PRESET,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenScalePreset ),
		} } ,
		{ "grph-twn-color", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_COLOR,
			types = "string,float,float,float,float,float,bool",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenColor ),
		} } ,
		{ "grph-twn-color-curve-add", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_COLOR_CURVE_ADD,
			types = "string,float,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenColorCurveAdd ),
		} } ,
		{ "grph-twn-color-curve-init", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_COLOR_CURVE_INIT,
			types = "string,",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenColorCurveInit ),
		} } ,
		{ "grph-twn-color-playstyle", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_COLOR_PLAYSTYLE,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenColorPlayStyle ),
		} } ,
		{ "grph-twn-color-method", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_COLOR_METHOD,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenColorMethod ),
		} } ,
		{ "grph-twn-color-preset", new CmdData() {
			cmd = Cmd.GRAPH_TWEEN_COLOR_PRESET,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphTweenColorPreset ),
		} } ,
		{ "grph-quake", new CmdData() {
			cmd = Cmd.GRAPH_QUAKE,
			types = "string,int,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphQuake ),
		} } ,
		{ "grph-quake-stop", new CmdData() {
			cmd = Cmd.GRAPH_QUAKE_STOP,
			types = "string",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphQuakeStop ),
		} } ,
		{ "grph-quake-fade-in", new CmdData() {
			cmd = Cmd.GRAPH_QUAKE_FADE_IN,
			types = "string,int,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphQuakeFadeIn ),
		} } ,
		{ "grph-quake-fade-out", new CmdData() {
			cmd = Cmd.GRAPH_QUAKE_FADE_OUT,
			types = "string,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphQuakeFadeOut ),
		} } ,
		{ "grph-quake-all", new CmdData() {
			cmd = Cmd.GRAPH_QUAKE_ALL,
			types = "int,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphQuakeAll ),
		} } ,
		{ "grph-quake-stop-all", new CmdData() {
			cmd = Cmd.GRAPH_QUAKE_STOP_ALL,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphQuakeStopAll ),
		} } ,
		{ "grph-quake-fade-in-all", new CmdData() {
			cmd = Cmd.GRAPH_QUAKE_FADE_IN_ALL,
			types = "int,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphQuakeFadeInAll ),
		} } ,
		{ "grph-quake-fade-out-all", new CmdData() {
			cmd = Cmd.GRAPH_QUAKE_FADE_OUT_ALL,
			types = "float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphQuakeFadeOutAll ),
		} } ,
        { "grph-bg", new CmdData()
        {
            cmd = Cmd.GRAPH_BACKGROUND,
            types = "string",
            task = typeof(StoryCommandLauncher.StoryCommand_GraphBackground),
        } },
        { "grph-bg-color", new CmdData() {
			cmd = Cmd.GRAPH_BACKGROUND_COLOR,
			types = "float,float,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_GraphBackgroundColor ),
		} } ,
        { "grph-bg-anchor", new CmdData()
        {
            cmd = Cmd.GRAPH_BACKGROUND_ANCHOR,
            types = "float,float,float,float",
            task = typeof(StoryCommandLauncher.StoryCommand_GraphBackgroundAnchor),
        } },
        { "grph-bg-anchor-init", new CmdData()
        {
            cmd = Cmd.GRAPH_BACKGROUND_ANCHOR_INIT,
            types = "",
            task = typeof(StoryCommandLauncher.StoryCommand_GraphBackgroundAnchorInit),
        } },
        { "grph-bg-uv", new CmdData()
        {
            cmd = Cmd.GRAPH_BACKGROUND_UV,
            types = "float,float,float,float",
            task = typeof(StoryCommandLauncher.StoryCommand_GraphBackgroundUV),
        } },
        { "grph-bg-quake", new CmdData()
        {
            cmd = Cmd.GRAPH_BACKGROUND_QUAKE,
            types = "int,float,float",
            task = typeof(StoryCommandLauncher.StoryCommand_GraphBackgroundQuake),
        } },
        { "grph-bg-quake-stop", new CmdData()
        {
            cmd = Cmd.GRAPH_BACKGROUND_QUAKE_STOP,
            types = "",
            task = typeof(StoryCommandLauncher.StoryCommand_GraphBackgroundQuakeStop),
        } },
        { "grph-bg-quake-fade-in", new CmdData()
        {
            cmd = Cmd.GRAPH_BACKGROUND_QUAKE_FADE_IN,
            types = "int,float,float,float",
            task = typeof(StoryCommandLauncher.StoryCommand_GraphBackgroundQuakeFadeIn),
        } },
        { "grph-bg-quake-fade-out", new CmdData()
        {
            cmd = Cmd.GRAPH_BACKGROUND_QUAKE_FADE_OUT,
            types = "float",
            task = typeof(StoryCommandLauncher.StoryCommand_GraphBackgroundQuakeFadeOut),
        } },
        { "ptcl", new CmdData() {
			cmd = Cmd.PARTICLE,
			types = "string,string",
            task = typeof( StoryCommandLauncher.StoryCommand_Particle ),
		} } ,
		{ "ptcl-depth", new CmdData() {
			cmd = Cmd.PARTICLE_DEPTH,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleDepth ),
		} } ,
		{ "ptcl-pos", new CmdData() {
			cmd = Cmd.PARTICLE_POS,
			types = "string,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticlePos ),
		} } ,
		{ "ptcl-rot", new CmdData() {
			cmd = Cmd.PARTICLE_ROT,
			types = "string,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleRot ),
		} } ,
		{ "ptcl-color", new CmdData() {
			cmd = Cmd.PARTICLE_COLOR,
			types = "string,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleColor ),
		} } ,
		{ "ptcl-color-all", new CmdData() {
			cmd = Cmd.PARTICLE_COLOR_ALL,
			types = "string,float,float,float",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleColorAll ),
		} } ,
		{ "ptcl-remove", new CmdData() {
			cmd = Cmd.PARTICLE_REMOVE,
			types = "string",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleRemove ),
		} } ,
		{ "ptcl-twn-pos", new CmdData() {
			cmd = Cmd.PARTICLE_TWEEN_POSITION,
			types = "string,float,float,float,float,bool",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleTweenPosition ),
		} } ,
		{ "ptcl-twn-pos-playstyle", new CmdData() {
			cmd = Cmd.PARTICLE_TWEEN_POSITION_PLAYSTYLE,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleTweenPositionPlayStyle ),
		} } ,
		{ "ptcl-twn-pos-method", new CmdData() {
			cmd = Cmd.PARTICLE_TWEEN_POSITION_METHOD,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleTweenPositionMethod ),
		} } ,
		{ "ptcl-twn-pos-preset", new CmdData() {
			cmd = Cmd.PARTICLE_TWEEN_POSITION_PRESET,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleTweenPositionPreset ),
		} } ,
		{ "ptcl-twn-rot", new CmdData() {
			cmd = Cmd.PARTICLE_TWEEN_ROTATION,
			types = "string,float,float,float,float,bool",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleTweenRotation ),
		} } ,
		{ "ptcl-twn-rot-playstyle", new CmdData() {
			cmd = Cmd.PARTICLE_TWEEN_ROTATION_PLAYSTYLE,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleTweenRotationPlayStyle ),
		} } ,
		{ "ptcl-twn-rot-method", new CmdData() {
			cmd = Cmd.PARTICLE_TWEEN_ROTATION_METHOD,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleTweenRotationMethod ),
		} } ,
		{ "ptcl-twn-rot-preset", new CmdData() {
			cmd = Cmd.PARTICLE_TWEEN_ROTATION_PRESET,
			types = "string,int",
            task = typeof( StoryCommandLauncher.StoryCommand_ParticleTweenRotationPreset ),
		} } ,

		{ "async", new CmdData() {
			cmd = Cmd.ASYNC,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_Async ),
		} } ,
		{ "sync", new CmdData() {
			cmd = Cmd.SYNC,
			types = "int",
            task = typeof( StoryCommandLauncher.StoryCommand_Sync ),
		} } ,
		{ "async-grph", new CmdData() {
			cmd = Cmd.ASYNC_GRAPH,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_AsyncGraph ),
		} } ,
		{ "sync-grph", new CmdData() {
			cmd = Cmd.SYNC_GRAPH,
			types = "int",
            task = typeof( StoryCommandLauncher.StoryCommand_SyncGraph ),
		} } ,
		{ "async-ptcl", new CmdData() {
			cmd = Cmd.ASYNC_PARTICLE,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_AsyncParticle ),
		} } ,
		{ "sync-ptcl", new CmdData() {
			cmd = Cmd.SYNC_PARTICLE,
			types = "int",
            task = typeof( StoryCommandLauncher.StoryCommand_SyncParticle ),
		} } ,
		{ "async-fade", new CmdData() {
			cmd = Cmd.ASYNC_FADE,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_AsyncFade ),
		} } ,
		{ "sync-fade", new CmdData() {
			cmd = Cmd.SYNC_FADE,
			types = "int",
            task = typeof( StoryCommandLauncher.StoryCommand_SyncFade ),
		} } ,

		{ "act", new CmdData() {
			cmd = Cmd.ACTIVE,
			types = "string",
            task = typeof( StoryCommandLauncher.StoryCommand_Active ),
		} } ,
		{ "dct", new CmdData() {
			cmd = Cmd.DEACTIVE,
			types = "string",
            task = typeof( StoryCommandLauncher.StoryCommand_Deactive ),
		} } ,

		{ "cmr-bg-size", new CmdData() {
			cmd = Cmd.CAEMRA_BACKGROUND_ORTHO_SIZE,
			types = "float",
            task = typeof( StoryCommandLauncher.StoryCommand_CameraBackgroundOrthoSize ),
		} } ,
		{ "cmr-bg-size-reset", new CmdData() {
			cmd = Cmd.CAEMRA_BACKGROUND_ORTHO_SIZE_RESET,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_CameraBackgroundOrthoSizeReset ),
		} } ,
		{ "cmr-fg-size", new CmdData() {
			cmd = Cmd.CAMERA_FOREGROUND_ORTHO_SIZE,
			types = "float",
            task = typeof( StoryCommandLauncher.StoryCommand_CameraForegroundOrthoSize ),
		} } ,
		{ "cmr-fg-size-reset", new CmdData() {
			cmd = Cmd.CAMERA_FOREGROUND_ORTHO_SIZE_RESET,
			types = "",
            task = typeof( StoryCommandLauncher.StoryCommand_CameraForegroundOrthoSizeReset ),
		} } ,

		/* システム命令 */
		{ ":fin", new CmdData() {
			cmd = Cmd.SYSTEM_FIN,
			types = "",
            task = null,
		} } ,
		{ ":skip", new CmdData() {
			cmd = Cmd.SYSTEM_SKIP,
			types = "",
            task = null,
		} } ,
	};
}
