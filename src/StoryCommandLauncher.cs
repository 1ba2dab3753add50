/*
 * Runs a story script. Each StoryCommand in a list is turned into a task object: its id is looked
 * up in a table of task types built from StoryCommandDefines.CMD_LIST, and the task is created by
 * reflection with one shared CommandTaskParameter. Execute is called every frame. It first updates
 * every task parked in the shared async list, then moves the seek index past finished or unmapped
 * commands, and updates the current task until that task sets isDone. Most tasks do their whole
 * job in the constructor and call Done at once; tween, timer and load tasks finish later through
 * tween callbacks, Update, Click or a coroutine. Async tasks sit in a FluctuationList whose adds
 * and removes wait for its next ForEach, and the Sync commands poll that list. Cleanup unloads and
 * destroys what the tasks created.
 */
using TALDAREN;
using Brisanix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// ストーリーコマンド発行クラス.
/// </summary>
public class StoryCommandLauncher
{
	/// <summary>
	/// コマンドとコマンドを実行するクラスの関連付け.
	/// </summary>
	private readonly Dictionary<StoryCommandDefines.Cmd, Type> CMD_ACTION_LIST;

	/// <summary>
	/// タスクに渡すパラメータ.
	/// </summary>
	private CommandTaskParameter m_CommandTaskParameter;

	/// <summary>
	/// 命令リスト.
	/// </summary>
	private List<StoryCommand> m_Commands;

	/// <summary>
	/// 実行中の命令の位置.
	/// </summary>
	private int m_CommandSeek;

	/// <summary>
	/// 実行中のタスク.
	/// </summary>
	private StoryCommandTask m_NowCommandTask;

	/// <summary>
	/// 非同期タスク.
	/// </summary>
	private FluctuationList<StoryCommandTask> m_AsyncCommandTasks;

	/// <summary>
	/// タスクの種類.
	/// </summary>
	public enum CommandType
	{
		/// <summary>
		/// Category each task reports through cmdType. The category Sync commands use it to wait
		/// only for pending async tasks of their own kind. Tasks that keep the base cmdType, such
		/// as the wait, pause and sync commands, report System, so no category sync ever waits on
		/// them.
		/// </summary>
		Fade = 0,
		Sound = 1,
		Msg = 2,
		Graph = 3,
		Particle = 4,
		System = 5,
	}

	/// <summary>
	/// 同期状態.
	/// </summary>
	[Flags]
	public enum SyncState
	{
		/// <summary>
		/// Bit flags. ASync is 14, the sum of the three category bits 2, 4 and 8, so
		/// StoryCommand_Async sets all three and StoryCommand_Sync clears all three. The
		/// single-tween base classes test the whole ASync mask, so setting any one category bit
		/// makes fade, graph and particle tweens run asynchronously. Only the quake base tests
		/// ASyncGraph alone.
		/// </summary>
		ASyncGraph = 2,
		ASyncFade = 4,
		ASyncParticle = 8,
		ASync = 14,
	}

    /// <summary>
	/// go格納.
	/// </summary>
	public class CommandTaskParameter
	{
		/// <summary>
		/// The command being launched. Execute overwrites it before each task is built, so a task
		/// must read its arguments while it is being constructed. The load coroutines read theirs
		/// before their first yield, and Unity runs that part inside StartCoroutine.
		/// </summary>
		public StoryCommand cmd;
		public IPageController page;
		public MonoBehaviour mono;
		public StoryCommonData commonData;
		/// <summary>
		/// Maps a handle name to every object commands can address. Keys starting with ':' are
		/// scene parts registered by the launcher constructor and are skipped by Cleanup; other
		/// keys come from the Graph, GraphAtlas and Particle load commands and are destroyed in
		/// Cleanup.
		/// </summary>
		public Dictionary<string, GameObject> storyObjects;
		/// <summary>
		/// Cache of instantiated atlases keyed by asset path, so several GraphAtlas commands on one
		/// path share one atlas instance. Cleanup destroys these instances and drops the path from
		/// the asset cache.
		/// </summary>
		public Dictionary<string, UIAtlas> atlasObjects;
		/// <summary>
		/// The same list instance the launcher updates each frame in Execute. A task adds itself
		/// here to keep receiving Update after the script has moved on, and removes itself when
		/// finished.
		/// </summary>
		public FluctuationList<StoryCommandTask> asyncTasks;
		public UIRoot uiRoot;
		public Transform bgContainer;
		public Transform fgContainer;
		public UISprite skipBtnBgSprite;
		public UIWidget skipScreen;
		public UISprite msgBgSprite;
		public UILabel msgLabel;
		public UITexture bgTexture;
		public UISprite fadeSprite;
		public Transform stage;
		public Camera fgCamera;
		public Camera bgCamera;
		/// <summary>
		/// Set by the Async commands and cleared by the Sync commands. The tween base classes read
		/// it when a tween starts, to decide whether that task finishes at once and keeps running
		/// from the async list.
		/// </summary>
		public SyncState syncState;
		/// <summary>
		/// Read only by StoryCommand_Pause to end a pause on a timer. The launcher constructor sets
		/// it to false, and nothing here sets it to true.
		/// </summary>
		public bool isAuto;

		/// <summary>
		/// True when any reference a task might need is null. Every task that checks this gives up
		/// at once through Done. The value fields syncState and isAuto are not checked. The
		/// launcher fills these references once, so a single scene object it failed to find turns
		/// every checking command into a no-op.
		/// </summary>
		public bool IsInvalid () {
			return null == this.mono
			|| null == this.cmd
				|| null == this.page
				|| null == this.commonData
				|| null == this.storyObjects
				|| null == this.atlasObjects
				|| null == this.asyncTasks
				|| null == this.uiRoot
				|| null == this.bgContainer
				|| null == this.fgContainer
				|| null == this.skipBtnBgSprite
				|| null == this.skipScreen
				|| null == this.msgBgSprite
				|| null == this.msgLabel
				|| null == this.bgTexture
				|| null == this.fadeSprite
				|| null == this.stage
				|| null == this.fgCamera
				|| null == this.bgCamera;
		}
	}

	/// <summary>
	/// リストの追加削除影響有り.
	/// </summary>
	public class FluctuationList<TClass> where TClass : class
	{
		/// <summary>
		/// クリア.
		/// </summary>
		private bool isClear;
		/// <summary>
		/// リスト.
		/// </summary>
		private List<TClass> m_List = new List<TClass>();
		/// <summary>
		/// 削除リスト.
		/// </summary>
		private List<TClass> m_RemoveList = new List<TClass>();
		/// <summary>
		/// 追加リスト.
		/// </summary>
		private List<TClass> m_AddList = new List<TClass>();
		/// <summary>
		/// Returns the inner list as it stands, without applying queued adds, removes or a pending
		/// Clear.
		/// </summary>
		public List<TClass> list { get { return this.m_List; } }
		/// <summary>
		/// Predicts the size once queued changes are applied. For example, 3 items with 1 queued
		/// remove and 2 queued adds gives 3 - 1 + 2 = 4. A pending Clear is not reflected until
		/// Update runs.
		/// </summary>
		public int count { get { return m_List.Count - m_RemoveList.Count + m_AddList.Count; } }

		/// <summary>
		/// 反映.
		/// </summary>
		private void Update()
		{
			// A pending Clear takes priority: it empties the list and discards every queued add
			// and remove, including adds queued after the Clear in the same frame.
			if (this.isClear) {
				this.isClear = false;
				this.m_List.Clear();
				this.m_RemoveList.Clear();
				this.m_AddList.Clear();
				return;
			}
			// Removes are applied before adds, so an item removed and re-added in one frame ends
			// up in the list. List.Remove drops only the first matching entry, and a remove for an
			// absent item does nothing.
			if (0 < this.m_RemoveList.Count) {
				foreach (var rm in this.m_RemoveList) {
					this.m_List.Remove(rm);
				}
				this.m_RemoveList.Clear();
			}
			if (0 < this.m_AddList.Count) {
				// Adds are appended in queue order with no duplicate check.
				this.m_List.AddRange(this.m_AddList);
				this.m_AddList.Clear();
			}
		}

		/// <summary>
		/// リストの内容物を見て回る.
		/// </summary>
		public void ForEach(Action<TClass> callback)
		{
			// Applies queued changes first, then iterates. Because Add and Remove only queue, a
			// callback may add or remove items (tasks remove themselves inside Update) without
			// changing the list during the loop; those changes land at the next ForEach. A null
			// callback still flushes the queue.
			this.Update();
			if (null ==callback) { return; }
			foreach (var contents in this.m_List) {
				callback(contents);
			}
		}

		/// <summary>
		/// リストを見て回り、探す.
		/// </summary>
		public bool Find(Func<TClass, bool> callback)
		{
			// Queued removes are not excluded, so a task that has already removed itself still
			// matches until the next ForEach flushes the queue.
			if (null == callback) { return false; }
			// Find does not apply queued changes. It looks at the list as it was after the last
			// ForEach and at the items queued for adding since then.
			foreach (var contents in this.m_List) {
				if (callback(contents)) {
					return true;
				}
			}
			foreach (var contents in this.m_AddList) {
				if (callback(contents)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// クリア.
		/// </summary>
		public void Clear()
		{
			// Only raises the flag. Items stay visible to list and Find until the next ForEach
			// runs Update.
			this.isClear = true;
		}

		/// <summary>
		/// 削除.
		/// </summary>
		public void Remove(TClass rm)
		{
			// Queued until the next ForEach. Removing the same item twice queues two entries, and
			// count subtracts both.
			this.m_RemoveList.Add(rm);
		}

		/// <summary>
		/// 追加.
		/// </summary>
		public void Add(TClass add)
		{
			// Queued until the next ForEach; Find already sees it through the add queue.
			this.m_AddList.Add(add);
		}
	}

	/// <summary>
	/// タスク.
	/// </summary>
	public abstract class StoryCommandTask
	{
		/// <summary>
		/// パラメータ.
		/// </summary>
		protected CommandTaskParameter m_Paramter;
		/// <summary>
		/// 終わっているかどうか.
		/// </summary>
		public bool isDone { get; private set; }
		/// <summary>
		/// タスクの種類.
		/// </summary>
		public virtual CommandType cmdType { get { return CommandType.System; } }

		/// <summary>
		/// Subclasses run their command in their own constructor right after this one, so a task
		/// may be Done before the launcher even stores it. The launcher checks isDone right after
		/// creation for that reason.
		/// </summary>
		public StoryCommandTask (CommandTaskParameter param)
		{
			this.isDone = false;
			this.m_Paramter = param;
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public virtual void Update()
		{ }

		/// <summary>
		/// アンドゥ（廃止するかも）.
		/// </summary>
		public virtual void Undo()
		{ }

		/// <summary>
		/// 強制的に終わらせる.
		/// </summary>
		public virtual void Close () { this.Done(); }

		/// <summary>
		/// クリック.
		/// </summary>
		public virtual void Click (string name)
		{ }

		/// <summary>
		/// 終わる.
		/// </summary>
		public void Done()
		{
			// One-way flag; nothing resets isDone. The launcher advances to the next command once
			// it sees it set on the current task.
			this.isDone = true;
		}
	}

	/// <summary>
	/// Fade系で使用するトゥイーンにも対応したタスク.
	/// </summary>
	public class StoryCommandFadeTweenTask : StoryCommandTask
	{
		/// <summary>
		/// トゥイーン格納.
		/// </summary>
		private UITweener tween;

		public StoryCommandFadeTweenTask(CommandTaskParameter param) : base(param)
		{ }
		/// <summary>
		/// Fade category, so while this task waits in the async list it holds up
		/// StoryCommand_SyncFade.
		/// </summary>
		public override CommandType cmdType
		{
			get { return CommandType.Fade; }
		}

		/// <summary>
		/// トゥイーン初期化.
		/// </summary>
		protected TTween InitializeTween<TTween> (CommandTaskParameter param, UISprite bgFadeSprite, Action<TTween> callback) where TTween : UITweener
		{
			// GetOrAddComponent reuses a tween already on the sprite, so every fade command shares
			// one TweenColor and inherits its style and curve. The tween is stored so Close can
			// jump it to the end.
			var twn = bgFadeSprite.GetOrAddComponent<TTween>();
			this.tween = twn;
			if (null == twn)
			{
				this.Done();
				return null;
			}
			// The callback configures and starts the tween; it may already call Done, in which
			// case the checks below are skipped.
			if (null != callback) { callback(twn); }

			// 上から同期.
			if (this.isDone) { return twn; }
			// A tween whose style is not Once keeps repeating, so the task does not wait for it
			// and finishes at once.
			if (twn.style != UITweener.Style.Once)
			{
				// スタイル変えちゃダメ.
				this.Done();
			}
			else if (twn.enabled && (param.syncState & SyncState.ASync) != 0)
			{
				// 非同期の場合.
				twn.onFinished.Add(new EventDelegate(() =>
				{
					// Runs when the tween finishes and takes the task out of the async list. The
					// task has already called Done, so the script goes on while the tween plays.
					param.asyncTasks.Remove(this);
				}));
				// Parked in the async list so a Sync command can wait for it or force it to finish
				// through Close.
				param.asyncTasks.Add(this);
				this.Done();
			}

			return twn;
		}

		public override void Close ()
		{
			// Setting tweenFactor to 1 moves the tween to its final value. The Sync commands call
			// this through Close when asked to force-finish, and base.Close then marks the task
			// done.
			this.tween.tweenFactor = 1.0f;
			base.Close();
		}
	}

	/// <summary>
	/// スクリーン拡張命令：フェードイン.
	/// </summary>
	public class StoryCommand_FadeIn : StoryCommandFadeTweenTask
	{
		/// <summary>
		/// Fades the fade sprite's alpha from its current value to 0 over argument 0 seconds,
		/// keeping its RGB. It finishes through the tween's onFinished.
		/// </summary>
		public StoryCommand_FadeIn(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// 黒フェードスプライト.
			var bg = param.fadeSprite;

			var tween = this.InitializeTween(param, bg, (TweenColor twn) =>
			{
				// If a previous fade is still playing, its finish handlers run now, so the earlier
				// task completes and leaves the async list, before the tween is stopped and
				// reused.
				if (twn.enabled)
				{
					EventDelegate.Execute(twn.onFinished);
					twn.enabled = false;
				}

				// The RGB comes from the sprite itself. Only alpha changes, for example (0,0,0,1)
				// to (0,0,0,0).
				var r = bg.color.r;
				var g = bg.color.g;
				var b = bg.color.b;

				twn.from = new Color(r, g, b, bg.color.a);
				twn.to = new Color(r, g, b, 0.0f);
				// Argument 0 is the duration in seconds.
				twn.duration = param.cmd.GetParam<float>(0, float.TryParse);

				// The old handlers, including an async-removal handler added for an earlier fade,
				// are cleared before the new Done handler is added.
				twn.onFinished.Clear();
				twn.onFinished.Add(new EventDelegate(() =>
				{
					this.Done();
				}));

				// Resetting to the beginning before PlayForward starts the tween from the new from
				// colour. Starting also enables the tween, which is what InitializeTween's async
				// check looks at.
				twn.ResetToBeginning();
				twn.PlayForward();
			});
		}
	}

	/// <summary>
	/// スクリーン拡張命令：フェードアウト.
	/// </summary>
	public class StoryCommand_FadeOut : StoryCommandFadeTweenTask
	{
		/// <summary>
		/// Fades the fade sprite to an opaque colour. Arguments 0 to 2 are RGB and argument 3 is
		/// the duration, so "0,0,0,0.5" turns the screen black over half a second.
		/// </summary>
		public StoryCommand_FadeOut(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// 黒フェードスプライト.
			var bg = param.fadeSprite;

			var tween = this.InitializeTween(param, bg, (TweenColor twn) =>
			{
				if (twn.enabled)
				{
					EventDelegate.Execute(twn.onFinished);
					twn.enabled = false;
				}

				var r = param.cmd.GetParam<float>(0, float.TryParse);
				var g = param.cmd.GetParam<float>(1, float.TryParse);
				var b = param.cmd.GetParam<float>(2, float.TryParse);

				twn.from = new Color(r, g, b, bg.color.a);
				// Only alpha animates toward 1. The RGB jumps to the given colour at once, because
				// from also takes the new RGB with the sprite's current alpha.
				twn.to = new Color(r, g, b, 1.0f);
				twn.duration = param.cmd.GetParam<float>(3, float.TryParse);

				// Old handlers are dropped before the Done handler is added, for the same reason
				// as in the fade-in.
				twn.onFinished.Clear();
				twn.onFinished.Add(new EventDelegate(() =>
				{
					this.Done();
				}));

				twn.ResetToBeginning();
				twn.PlayForward();
			});
		}
	}
		
	/// <summary>
	/// レイヤー制御拡張命令：全体フェードイン.
	/// </summary>
	public class StoryCommand_FadeInAll : StoryCommandTask
	{
		private FluctuationList<StoryCommandTask> m_AsyncTasks;

		public override CommandType cmdType
		{
			get { return CommandType.Fade; }
		}

		/// <summary>
		/// Fades in the whole screen through WipeCtrl and finishes once WipeCtrl reports it is no
		/// longer active.
		/// </summary>
		public StoryCommand_FadeInAll(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Argument 0 is the fade time in seconds.
			var time = param.cmd.GetParam<float>(0, float.TryParse);

			// WipeCtrl receives a speed, not a time: 1/time, so 2 seconds gives 0.5. A time of 0
			// is replaced by 100 to avoid dividing by zero.
			WipeCtrl.instance.FadeIn(0.0f == time ? 100.0f : 1.0f / time, 0);
			this.m_AsyncTasks = param.asyncTasks;
			// The task is not done yet, so it is both the current task and an async entry. Execute
			// therefore updates it through both paths until WipeCtrl finishes.
			this.m_AsyncTasks.Add(this);
		}

		/// <summary>
		/// Polled each frame. While WipeCtrl reports active the task keeps waiting, and after that
		/// it leaves the async list and completes.
		/// </summary>
		public override void Update()
		{
			if (WipeCtrl.instance.IsActive())
			{ return; }

			this.m_AsyncTasks.Remove(this);
			this.Done();
		}

		/// <summary>
		/// Empty, so a forced finish from a Sync command with argument 1 does not end this task; it
		/// still ends when WipeCtrl finishes.
		/// </summary>
		public override void Close()
		{ }
	}

	/// <summary>
	/// レイヤー制御拡張命令：全体フェードアウト.
	/// </summary>
	public class StoryCommand_FadeOutAll : StoryCommandTask
	{
		private FluctuationList<StoryCommandTask> m_AsyncTasks;
		
		public override CommandType cmdType
		{
			get { return CommandType.Fade; }
		}

		/// <summary>
		/// Fades the whole screen to a colour through WipeCtrl. Arguments 0 to 2 are RGB and
		/// argument 3 is the time.
		/// </summary>
		public StoryCommand_FadeOutAll(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Without a WipeCtrl instance the command finishes at once and nothing fades.
			if (null == WipeCtrl.instance)
			{
				this.Done();
				return;
			}

			var r = param.cmd.GetParam<float>(0, float.TryParse);
			var g = param.cmd.GetParam<float>(1, float.TryParse);
			var b = param.cmd.GetParam<float>(2, float.TryParse);
			var time = param.cmd.GetParam<float>(3, float.TryParse);

			// The colour is set before FadeOut starts, so the fade goes toward this colour.
			WipeCtrl.instance.SetColor(new Color(r, g, b));
			// As with the fade-in, the time becomes a speed: 1/time, or 100 when the time is 0.
			WipeCtrl.instance.FadeOut(0.0f == time ? 100.0f : 1.0f / time, 0);
			this.m_AsyncTasks = param.asyncTasks;
			this.m_AsyncTasks.Add(this);
		}

		public override void Update()
		{
			// Waits only while WipeCtrl reports it is still fading out, then leaves the async
			// list.
			if (WipeCtrl.instance.IsFadeingOut())
			{ return; }

			this.m_AsyncTasks.Remove(this);
			this.Done();
		}

		/// <summary>
		/// Empty, so a forced finish from a Sync command leaves this task to end on its own.
		/// </summary>
		public override void Close()
		{ }
	}


	/// <summary>
	/// サウンド拡張命令：効果音鳴動.
	/// </summary>
	public class StoryCommand_SoundSE : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Sound; }
		}

		public StoryCommand_SoundSE(CommandTaskParameter param) : base(param)
		{

			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Without a sound manager instance the command is skipped, so a story still runs
			// without audio.
			if (null == BrisanixSoundManager.instance)
			{
				this.Done();
				return;
			}

			// Plays sound effect number argument 0 and finishes at once; the script does not wait
			// for the sound to end.
			BrisanixSoundManager.se.PlayNo(param.cmd.GetParam<int>(0, int.TryParse));


			this.Done();
		}
	}

	/// <summary>
	/// サウンド拡張命令：ボイス音声鳴動.
	/// </summary>
	public class StoryCommand_SoundVOICE : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Sound; }
		}

		public StoryCommand_SoundVOICE(CommandTaskParameter param) : base(param)
		{

			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			if (null == BrisanixSoundManager.instance)
			{
				this.Done();
				return;
			}

			// Fades out every voice before starting the new one, so at most one voice plays at a
			// time from these commands.
			BrisanixSoundManager.voice.FadeoutAll();
			// Argument 0 is the voice number; the task finishes as soon as playback has been
			// requested.
			BrisanixSoundManager.voice.PlayNo(param.cmd.GetParam<int>(0, int.TryParse));
			this.Done();
		}
	}

	/// <summary>
	/// サウンド拡張命令：ボイス音声停止.
	/// </summary>
	public class StoryCommand_SoundVOICEStop : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Sound; }
		}

		public StoryCommand_SoundVOICEStop(CommandTaskParameter param) : base(param)
		{

			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			if (null == BrisanixSoundManager.instance)
			{
				this.Done();
				return;
			}

			// Argument 0 is cast to the VOICE enum and that cue is stopped.
			BrisanixSoundManager.voice.StopCueID((VOICE)param.cmd.GetParam<int>(0, int.TryParse));
			this.Done();
		}
	}

	/// <summary>
	/// サウンド拡張命令：ボイス音声フェードイン鳴動.
	/// </summary>
	public class StoryCommand_SoundVOICEFadeIn : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Sound; }
		}

		public StoryCommand_SoundVOICEFadeIn(CommandTaskParameter param) : base(param)
		{

			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			if (null == BrisanixSoundManager.instance)
			{
				this.Done();
				return;
			}

			BrisanixSoundManager.voice.FadeoutAll();
			// Same as the plain voice command but starts the new voice with a fade-in, after
			// fading out every other voice.
			BrisanixSoundManager.voice.PlayNo_Fadein(param.cmd.GetParam<int>(0, int.TryParse));
			this.Done();
		}
	}

	/// <summary>
	/// サウンド拡張命令：ボイス音声フェードアウト.
	/// </summary>
	public class StoryCommand_SoundVOICEFadeOut : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Sound; }
		}

		public StoryCommand_SoundVOICEFadeOut(CommandTaskParameter param) : base(param)
		{

			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			if (null == BrisanixSoundManager.instance)
			{
				this.Done();
				return;
			}

			// The VOICE cue in argument 0 is turned into a playback handle, and that handle is
			// faded with argument 1 as the fade value.
			int _voiceHandle = BrisanixSoundManager.voice.GetHandle((VOICE)param.cmd.GetParam<int>(0, int.TryParse));
			BrisanixSoundManager.voice.Fadeout(_voiceHandle, param.cmd.GetParam<float>(1, float.TryParse));
			this.Done();
		}
	}

	/// <summary>
	/// サウンド拡張命令：ボイス音声全フェードアウト.
	/// </summary>
	public class StoryCommand_SoundVOICEFadeOutAll : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Sound; }
		}

		public StoryCommand_SoundVOICEFadeOutAll(CommandTaskParameter param) : base(param)
		{

			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			if (null == BrisanixSoundManager.instance)
			{
				this.Done();
				return;
			}

			// Fades out every voice and finishes at once without waiting for the fade.
			BrisanixSoundManager.voice.FadeoutAll();
			this.Done();
		}
	}

	/// <summary>
	/// サウンド拡張命令：BGM鳴動.
	/// </summary>
	public class StoryCommand_SoundBGM : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Sound; }
		}

		public StoryCommand_SoundBGM(CommandTaskParameter param) : base(param)
		{

			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			if (null == BrisanixSoundManager.instance)
			{
				this.Done();
				return;
			}

			// Fades out every BGM track before starting track number argument 0, so tracks do not
			// overlap.
			BrisanixSoundManager.bgm.FadeoutAll();
			BrisanixSoundManager.bgm.PlayNo(param.cmd.GetParam<int>(0, int.TryParse));
			this.Done();
		}
	}

	/// <summary>
	/// サウンド拡張命令：BGM停止.
	/// </summary>
	public class StoryCommand_SoundBGMStop : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Sound; }
		}

		public StoryCommand_SoundBGMStop(CommandTaskParameter param) : base(param)
		{

			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			if (null == BrisanixSoundManager.instance)
			{
				this.Done();
				return;
			}

			// Argument 0 is cast to the BGM enum and that cue is stopped.
			BrisanixSoundManager.bgm.StopCueID((BGM)param.cmd.GetParam<int>(0, int.TryParse));
			this.Done();
		}
	}

	/// <summary>
	/// サウンド拡張命令：BGM一時停止.
	/// </summary>
	public class StoryCommand_SoundBGMPause : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Sound; }
		}

		public StoryCommand_SoundBGMPause(CommandTaskParameter param) : base(param)
		{

			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			if (null == BrisanixSoundManager.instance)
			{
				this.Done();
				return;
			}

			// The BGM cue in argument 0 is turned into a playback handle for Pause.
			int _bgmHandle = BrisanixSoundManager.bgm.GetHandle((BGM)param.cmd.GetParam<int>(0, int.TryParse));
			// Argument 1 is parsed as a bool and passed on to Pause; its meaning is the sound
			// manager's.
			BrisanixSoundManager.bgm.Pause(_bgmHandle, param.cmd.GetParam<bool>(1, bool.TryParse));
			this.Done();
		}
	}

	/// <summary>
	/// サウンド拡張命令：BGM鳴動フェード.
	/// </summary>
	public class StoryCommand_SoundBGMFadeIn : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Sound; }
		}

		public StoryCommand_SoundBGMFadeIn(CommandTaskParameter param) : base(param)
		{

			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			if (null == BrisanixSoundManager.instance)
			{
				this.Done();
				return;
			}

			BrisanixSoundManager.bgm.FadeoutAll();
			// Fades out the current BGM and starts track number argument 0 with a fade-in.
			BrisanixSoundManager.bgm.PlayNo_Fadein(param.cmd.GetParam<int>(0, int.TryParse));
			this.Done();
		}
	}

	/// <summary>
	/// サウンド拡張命令：BGMフェードアウト.
	/// </summary>
	public class StoryCommand_SoundBGMFadeOut : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Sound; }
		}

		public StoryCommand_SoundBGMFadeOut(CommandTaskParameter param) : base(param)
		{

			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			if (null == BrisanixSoundManager.instance)
			{
				this.Done();
				return;
			}

			// Fades the handle of BGM cue argument 0 with argument 1 as the fade value.
			int _bgmHandle = BrisanixSoundManager.bgm.GetHandle((BGM)param.cmd.GetParam<int>(0, int.TryParse));
			BrisanixSoundManager.bgm.Fadeout(_bgmHandle, param.cmd.GetParam<float>(1, float.TryParse));
			this.Done();
		}
	}

	/// <summary>
	/// サウンド拡張命令：BGM全フェードアウト.
	/// </summary>
	public class StoryCommand_SoundBGMFadeOutAll : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Sound; }
		}

		public StoryCommand_SoundBGMFadeOutAll(CommandTaskParameter param) : base(param)
		{

			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			if (null == BrisanixSoundManager.instance)
			{
				this.Done();
				return;
			}

			// Fades out every BGM track and finishes at once.
			BrisanixSoundManager.bgm.FadeoutAll();
			this.Done();
		}
	}

	/// <summary>
	/// メッセージ拡張命令：表示.
	/// </summary>
	public class StoryCommand_Msg : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Msg; }
		}

		public StoryCommand_Msg(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Appends the localized text for key argument 0 to the message label. Text builds up
			// across Msg commands until StoryCommand_MsgClear empties it.
			param.msgLabel.text += LocalizeManager.Get(param.cmd.GetParam(0));
			this.Done();
		}
	}

	/// <summary>
	/// メッセージ拡張命令：プラットフォーム別表示.
	/// </summary>
	public class StoryCommand_MsgPlatform : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Msg; }
		}

		public StoryCommand_MsgPlatform(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Like StoryCommand_Msg but fetches the text through LocalizeManager.GetSplitOS.
			param.msgLabel.text += LocalizeManager.GetSplitOS(param.cmd.GetParam(0));
			this.Done();
		}
	}

	/// <summary>
	/// メッセージ拡張命令：クリア.
	/// </summary>
	public class StoryCommand_MsgClear : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Msg; }
		}

		public StoryCommand_MsgClear(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Empties the label. The launcher constructor does the same when a script starts.
			param.msgLabel.text = string.Empty;
			this.Done();
		}
	}

	/// <summary>
	/// メッセージ拡張命令：画面隠し.
	/// </summary>
	public class StoryCommand_MsgHide : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Msg; }
		}

		public StoryCommand_MsgHide(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Plays the label's hide tween and finishes when the colour tween reaches its end, so
			// the script waits for the hide.
			Hide(param.msgLabel, () =>
			{ 
				this.Done();
			});
		}

		/// <summary>
		/// Hiding plays forward, from white at the label's fixed start position to clear at that
		/// position plus MESSAGE_SPRITE_TWEEN_ADD. Show plays the same pair in reverse.
		/// </summary>
		public static void Hide (UIWidget msgBg, EventDelegate.Callback callback)
		{
			TweenPosition twnPos;
			TweenColor twnColor;
			// Both tweens are set up again on every call, so their from and to never carry over
			// from an earlier call.
			SetTweenMessage(msgBg, out twnPos, out twnColor);

			twnPos.onFinished.Clear();
			twnPos.PlayForward();

			twnColor.onFinished.Clear();
			if (null != callback)
			{ twnColor.onFinished.Add(new EventDelegate(callback)); }
			twnColor.PlayForward();
		}
	}

	/// <summary>
	/// 画像拡張命令：メッセージ表示.
	/// </summary>
	public class StoryCommand_MsgShow : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Msg; }
		}

		public StoryCommand_MsgShow(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Plays the label's tween backward, back to opaque at its start position, and finishes
			// when the colour tween returns to its start.
			Show(param.msgLabel, () =>
			{
				this.Done();
			});
		}

		public static void Show (UIWidget msgBg, EventDelegate.Callback callback)
		{
			TweenPosition twnPos;
			TweenColor twnColor;
			SetTweenMessage(msgBg, out twnPos, out twnColor);

			twnPos.onFinished.Clear();
			// PlayReverse goes from the current state back to from, so showing an already shown
			// label changes little.
			twnPos.PlayReverse();

			twnColor.onFinished.Clear();
			if (null != callback)
			{ twnColor.onFinished.Add(new EventDelegate(callback)); }
			twnColor.PlayReverse();
		}
	}


	/// <summary>
	/// メッセージ拡張命令：背景隠し.
	/// </summary>
	public class StoryCommand_MsgBackgroundHide : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Msg; }
		}

		public StoryCommand_MsgBackgroundHide(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Hides the message background sprite and finishes when its colour tween ends.
			Hide(param.msgBgSprite, () =>
			{
				this.Done();
			});
		}

		/// <summary>
		/// Unlike the label version, the start position is taken from the sprite after its anchors
		/// are reset, in SetTweenMessageBg. The launcher constructor calls this with a null
		/// callback to start each script with the background hidden.
		/// </summary>
		public static void Hide(UIWidget msgBg, EventDelegate.Callback callback)
		{
			TweenPosition twnPos;
			TweenColor twnColor;
			SetTweenMessageBg(msgBg, out twnPos, out twnColor);

			twnPos.onFinished.Clear();
			twnPos.PlayForward();

			twnColor.onFinished.Clear();
			if (null != callback)
			{ twnColor.onFinished.Add(new EventDelegate(callback)); }
			twnColor.PlayForward();
		}
	}

	/// <summary>
	/// 画像拡張命令：メッセージ背景表示.
	/// </summary>
	public class StoryCommand_MsgBackgroundShow : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Msg; }
		}

		public StoryCommand_MsgBackgroundShow(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Shows the message background by playing its tweens in reverse; finishes when the
			// colour tween returns to white.
			Show(param.msgBgSprite, () =>
			{
				this.Done();
			});
		}

		public static void Show(UIWidget msgBg, EventDelegate.Callback callback)
		{
			TweenPosition twnPos;
			TweenColor twnColor;
			SetTweenMessageBg(msgBg, out twnPos, out twnColor);

			twnPos.onFinished.Clear();
			twnPos.PlayReverse();

			twnColor.onFinished.Clear();
			if (null != callback)
			{ twnColor.onFinished.Add(new EventDelegate(callback)); }
			twnColor.PlayReverse();
		}
	}

	/// <summary>
	/// 全体拡張命令：停止.
	/// </summary>
	public class StoryCommand_Pause : StoryCommandTask
	{
		private float m_Time;
		private float m_AutoTime;
		private CommandTaskParameter m_Param;
		public StoryCommand_Pause(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// The parameter is kept so Update can read isAuto, which may change after
			// construction.
			this.m_Param = param;
			// Argument 0 is the auto-advance delay in seconds.
			this.m_AutoTime = param.cmd.GetParam<float>(0, float.TryParse);
		}
		public override void Update()
		{
			// Unscaled time, so Time.timeScale does not affect the pause. Time counts only while
			// this is the current task, because only the current task's Update is called.
			this.m_Time += Time.unscaledDeltaTime;
			// In auto mode the pause ends once the delay has passed; otherwise only a "Tap" click
			// ends it. For example, a delay of 3 ends on the first frame at or after 3 seconds.
			if (this.m_Param.isAuto && this.m_AutoTime <= this.m_Time)
			{
				this.Done();
			}
		}
		/// <summary>
		/// Only the button name "Tap" counts. Other buttons passed through ClickButton are ignored.
		/// </summary>
		public override void Click(string name)
		{
			if ("Tap" != name)
			{
				return;
			}
			this.Done();
		}
	}

	/// <summary>
	/// 全体拡張命令：待ち時間.
	/// </summary>
	public class StoryCommand_WaitTime : StoryCommandTask
	{
		private float m_Time;
		private float m_AutoTime;
		public StoryCommand_WaitTime(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Argument 0 is the wait in seconds. Unlike the pause, taps are ignored and isAuto
			// does not matter.
			this.m_AutoTime = param.cmd.GetParam<float>(0, float.TryParse);
		}
		public override void Update()
		{
			this.m_Time += Time.unscaledDeltaTime;
			// Finishes on the first frame where the accumulated unscaled time reaches the wait.
			// With a wait of 0 that is the first Update.
			if (this.m_AutoTime <= this.m_Time)
			{
				this.Done();
			}
		}
	}

	/// <summary>
	/// 全体拡張命令：タップまで待つ。
	/// </summary>
	public class StoryCommand_WaitTap : StoryCommandTask
	{
		/// <summary>
		/// Has no argument check. It finishes only when ClickButton passes "Tap" while it is the
		/// current task.
		/// </summary>
		public StoryCommand_WaitTap(CommandTaskParameter param) : base(param)
		{ }
		public override void Click(string name)
		{
			if ("Tap" != name)
			{
				return;
			}
			this.Done();
		}
	}

	/// <summary>
	/// 画像拡張命令：ロード及び追加.
	/// </summary>
	public class StoryCommand_Graph : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_Graph(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Loading runs as a coroutine on the page's MonoBehaviour. The task stays the current
			// task until the coroutine calls Done, so the script waits for the load.
			param.mono.StartCoroutine(this.LoadTexture(param));
		}

		private IEnumerator LoadTexture(CommandTaskParameter param)
		{
			// Argument 1 is the handle name and argument 0 the texture path. Both are read before
			// the first yield, while param.cmd still holds this command.
			var handleName = param.cmd.GetParam(1);
			// もう存在している場合はスルー.
			if (param.storyObjects.ContainsKey(handleName))
			{
				this.Done();
				yield break;
			}

			var filePath = param.cmd.GetParam(0);
			// The object is named after the file name without its folders, for example "a/b/c.png"
			// becomes "c.png".
			var fileName = Path.GetFileName(filePath);

			Texture2D tex2d = null;
			// The callback is the only place the texture is set, so tex2d stays null when loading
			// fails.
			yield return param.mono.StartCoroutine(AssetsManager.instance.LoadResourceFromCacheAsync<Texture2D>(filePath, (Texture2D asset) => {
				tex2d = asset;
			}));
			if (null == tex2d)
			{
				// 読めなかったらフェードさせながらやめる.
				this.Done();
				yield break;
			}

			// The new object sits under the stage with an identity local transform, so position,
			// rotation and scale commands start from the stage's origin.
			var go = new GameObject();
			go.transform.SetParent(param.stage.transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localEulerAngles = Vector3.zero;
			go.transform.localScale = Vector3.one;
			go.name = fileName;

			var tex = go.AddComponent<UITexture>();
			tex.mainTexture = tex2d;
			tex.width = tex2d.width;
			tex.height = tex2d.height;
			// Starts at the base texture depth; StoryCommand_GraphDepth later sets depths relative
			// to this same base.
			tex.depth = StoryCommandDefines.TEXTURE_DEPTH;
			tex.uvRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f);
			tex.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			// Created fully transparent, so it stays invisible until a colour command or colour
			// tween changes its colour.
			tex.color = Color.clear;
			// Registered only after the load, so commands for this handle that run before that
			// find nothing and finish at once.
			param.storyObjects.Add(handleName, go);

			this.Done();
		}
	}

	/// <summary>
	/// 画像拡張命令：アトラスから作成.
	/// </summary>
	public class StoryCommand_GraphAtlas : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_GraphAtlas(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Same coroutine pattern as the texture load, but builds a sprite from an atlas.
			param.mono.StartCoroutine(this.LoadTexture(param));
		}

		private IEnumerator LoadTexture(CommandTaskParameter param)
		{
			// Argument 0 is the atlas path, argument 1 the sprite name (also used as the object
			// name) and argument 2 the handle name.
			var handleName = param.cmd.GetParam(2);
			// もう存在している場合はスルー.
			if (param.storyObjects.ContainsKey(handleName))
			{
				this.Done();
				yield break;
			}

			var filePath = param.cmd.GetParam(0);
			var fileName = param.cmd.GetParam(1);

			UIAtlas atlas = null;
			// A cached atlas for the same path is reused. Otherwise the prefab is loaded and its
			// atlas copied.
			if (!param.atlasObjects.TryGetValue(filePath, out atlas) || null == atlas)
			{
				yield return param.mono.StartCoroutine(AssetsManager.instance.LoadResourceFromCacheAsync<GameObject>(filePath, (GameObject asset) =>
				{
					atlas = asset.GetComponent<UIAtlas>();
					if (null == atlas) { return; }
					// The atlas is instantiated, not used straight from the loaded prefab, and
					// parented under bgContainer. The cache owns this copy and Cleanup destroys
					// it.
					atlas = UnityEngine.Object.Instantiate<UIAtlas>(atlas);
					atlas.transform.SetParent(param.bgContainer);
					if (null == atlas)
					{
						return;
					}
					// Cached by path, so later GraphAtlas commands on this atlas skip the load.
					param.atlasObjects.Add(filePath, atlas);
				}));
			}
			if (null == atlas)
			{
				// 読めなかったらフェードさせながらやめる.
				this.Done();
				yield break;
			}

			var go = new GameObject();
			go.transform.SetParent(param.stage.transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localEulerAngles = Vector3.zero;
			go.transform.localScale = Vector3.one;
			go.name = fileName;

			var sprite = go.AddComponent<UISprite>();
			sprite.atlas = atlas;
			sprite.spriteName = fileName;
			// MakePixelPerfect sizes the sprite to its native pixel size before depth and colour
			// are set.
			sprite.MakePixelPerfect();
			sprite.depth = StoryCommandDefines.TEXTURE_DEPTH;
			sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
			// Like the texture version, it starts transparent until a colour command shows it.
			sprite.color = Color.clear;
			param.storyObjects.Add(handleName, go);

			this.Done();
		}
	}

	/// <summary>
	/// 画像拡張命令：深度変更.
	/// </summary>
	public class StoryCommand_GraphDepth : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_GraphDepth(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Argument 0 is the handle, argument 1 the depth offset. Objects without a UIWidget,
			// such as particles, are skipped.
			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}
			var widget = go.GetComponent<UIWidget>();
			if (null == widget)
			{
				this.Done();
				return;
			}
			var depth = param.cmd.GetParam<int>(1, int.TryParse);
			// Depth is relative to the base, not added to the current value: an argument of 3
			// always gives TEXTURE_DEPTH + 3.
			widget.depth = StoryCommandDefines.TEXTURE_DEPTH + depth;
			this.Done();
		}
	}


	/// <summary>
	/// 画像拡張命令：位置変更.
	/// </summary>
	public class StoryCommand_GraphPos : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_GraphPos(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Argument 0 is the handle. Arguments 1 and 2 are screen ratios and argument 3 is the
			// raw z.
			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			var xRate = param.cmd.GetParam<float>(1, float.TryParse);
			var yRate = param.cmd.GetParam<float>(2, float.TryParse);

			// Ratios are turned into UI units by CalcScreenPos; for example (0,0) is the stage
			// centre and y = 1 is half the UI height above it.
			var newPos = CalcScreenPos(param.uiRoot, xRate, yRate);
			// z is not scaled, because CalcScreenPos returns 0 for it.
			newPos.z = param.cmd.GetParam<float>(3, float.TryParse);
			go.transform.localPosition = newPos;

			this.Done();
		}
	}


	/// <summary>
	/// 画像拡張命令：位置変更.
	/// </summary>
	public class StoryCommand_GraphPosAdd : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_GraphPosAdd(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			var xRate = param.cmd.GetParam<float>(1, float.TryParse);
			var yRate = param.cmd.GetParam<float>(2, float.TryParse);

			var newPos = CalcScreenPos(param.uiRoot, xRate, yRate);
			newPos.z = param.cmd.GetParam<float>(3, float.TryParse);
			// Adds the converted offset, including the raw z, to the current position, so repeated
			// commands keep moving the object.
			go.transform.localPosition += newPos;

			this.Done();
		}
	}

	/// <summary>
	/// 画像拡張命令：回転.
	/// </summary>
	public class StoryCommand_GraphRot : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_GraphRot(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			var xRate = param.cmd.GetParam<float>(1, float.TryParse);
			var yRate = param.cmd.GetParam<float>(2, float.TryParse);
			var zRate = param.cmd.GetParam<float>(3, float.TryParse);

			// Arguments 1 to 3 are absolute Euler angles in degrees; the names say "Rate" but no
			// scaling is applied.
			go.transform.localEulerAngles = new Vector3(xRate, yRate, zRate);

			this.Done();
		}
	}

	/// <summary>
	/// 画像拡張命令：スケール.
	/// </summary>
	public class StoryCommand_GraphScale : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_GraphScale(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			var xRate = param.cmd.GetParam<float>(1, float.TryParse);
			var yRate = param.cmd.GetParam<float>(2, float.TryParse);
			var zRate = param.cmd.GetParam<float>(3, float.TryParse);

			// Arguments 1 to 3 are the absolute local scale; (1,1,1) restores the load-time scale.
			go.transform.localScale = new Vector3(xRate, yRate, zRate);

			this.Done();
		}
	}

	/// <summary>
	/// 画像拡張命令：削除.
	/// </summary>
	public class StoryCommand_GraphRemove : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_GraphRemove(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			// The handle is dropped before Destroy. Unity destroys the object at the end of the
			// frame, and a later load may reuse the handle at once.
			param.storyObjects.Remove(handleName);
			UnityEngine.Object.Destroy(go);

			this.Done();
		}
	}

	/// <summary>
	/// 画像拡張命令：色変更.
	/// </summary>
	public class StoryCommand_GraphColor : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_GraphColor(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			var widget = go.GetComponent<UIWidget>();
			if (null == widget)
			{
				this.Done();
				return;
			}

			var r = param.cmd.GetParam<float>(1, float.TryParse);
			var g = param.cmd.GetParam<float>(2, float.TryParse);
			var b = param.cmd.GetParam<float>(3, float.TryParse);
			var a = param.cmd.GetParam<float>(4, float.TryParse);
			var time = param.cmd.GetParam<float>(5, float.TryParse);

			// Arguments 1 to 4 are RGBA and argument 5 the time. A time of 0 or less sets the
			// colour at once and finishes.
			if (time <= 0.0f)
			{
				widget.color = new Color(r, g, b, a);
				this.Done();
			}
			else
			{
				// The TweenColor is reused if present, so any style set earlier by a style command
				// on this object still applies.
				var twn = go.GetOrAddComponent<TweenColor>();
				twn.from = widget.color;
				twn.to = new Color(r, g, b, a);
				twn.duration = time;
				twn.onFinished.Clear();
				// The task finishes when the tween ends, so the script waits for the colour
				// change.
				twn.onFinished.Add(new EventDelegate(() =>
				{
					this.Done();
				}));

				twn.ResetToBeginning();
				twn.PlayForward();
				// With a repeating style the tween never ends, so the task finishes now and the
				// colour keeps animating.
				if (twn.style != UITweener.Style.Once)
				{
					// スタイル変えちゃダメ.
					this.Done();
				}
			}
		}
	}

	/// <summary>
	/// 画像拡張命令：アンカー変更.
	/// </summary>
	public class StoryCommand_GraphAnchor : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_GraphAnchor(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			var widget = go.GetComponent<UIWidget>();
			if (null == widget)
			{
				this.Done();
				return;
			}

			var lt = param.cmd.GetParam<int>(1, int.TryParse);
			var br = param.cmd.GetParam<int>(2, int.TryParse);
			var up = param.cmd.GetParam<int>(3, int.TryParse);
			var dn = param.cmd.GetParam<int>(4, int.TryParse);

			// All four anchors are aimed at bgContainer, and the absolute offsets are replaced by
			// arguments 1 to 4 (left, right, top, bottom).
			widget.leftAnchor.target =
				widget.rightAnchor.target =
				widget.topAnchor.target =
				widget.bottomAnchor.target = param.bgContainer;
			widget.leftAnchor.absolute = lt;
			widget.rightAnchor.absolute = br;
			widget.topAnchor.absolute = up;
			widget.bottomAnchor.absolute = dn;

			// ResetAnchors followed by UpdateAnchors applies the new targets and offsets this
			// frame, not at NGUI's next anchor update.
			widget.ResetAnchors();
			widget.UpdateAnchors();

			this.Done();
		}
	}
	/// <summary>
	/// 画像拡張命令：アンカー変更.
	/// </summary>
	public class StoryCommand_GraphAnchorAdd : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_GraphAnchorAdd(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			var widget = go.GetComponent<UIWidget>();
			if (null == widget)
			{
				this.Done();
				return;
			}

			var lt = param.cmd.GetParam<int>(1, int.TryParse);
			var br = param.cmd.GetParam<int>(2, int.TryParse);
			var up = param.cmd.GetParam<int>(3, int.TryParse);
			var dn = param.cmd.GetParam<int>(4, int.TryParse);

			widget.leftAnchor.target =
				widget.rightAnchor.target =
				widget.topAnchor.target =
				widget.bottomAnchor.target = param.bgContainer;
			// Like StoryCommand_GraphAnchor, but adds to the existing offsets, so a left of 10
			// twice moves the edge by 20.
			widget.leftAnchor.absolute += lt;
			widget.rightAnchor.absolute += br;
			widget.topAnchor.absolute += up;
			widget.bottomAnchor.absolute += dn;

			widget.ResetAnchors();
			widget.UpdateAnchors();

			this.Done();
		}
	}

	/// <summary>
	/// 画像拡張命令：デフォルトアンカー.
	/// </summary>
	public class StoryCommand_GraphAnchorInit : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_GraphAnchorInit (CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			var widget = go.GetComponent<UIWidget>();
			if (null == widget)
			{
				this.Done();
				return;
			}
			
			widget.leftAnchor.target =
				widget.rightAnchor.target =
				widget.topAnchor.target =
				widget.bottomAnchor.target = param.bgContainer;
			// Restores the default background anchor offsets with bgContainer as target, the same
			// values the launcher uses for the background texture.
			widget.leftAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.left;
			widget.rightAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.right;
			widget.topAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.top;
			widget.bottomAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.bottom;

			widget.ResetAnchors();
			widget.UpdateAnchors();

			this.Done();
		}
	}

	/// <summary>
	/// 画像拡張命令：アンカー外し.
	/// </summary>
	public class StoryCommand_GraphAnchorRemove : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommand_GraphAnchorRemove (CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			var widget = go.GetComponent<UIWidget>();
			if (null == widget)
			{
				this.Done();
				return;
			}

			// Anchors are reset, then their targets are cleared, then reset again, so the widget
			// keeps its current rectangle with no anchors left.
			widget.ResetAnchors();

			widget.leftAnchor.target =
			widget.rightAnchor.target =
			widget.topAnchor.target =
			widget.bottomAnchor.target =
			(Transform)null;

			widget.ResetAnchors();
			widget.UpdateAnchors();

			this.Done();
		}
	}

	/// <summary>
	/// 画像拡張命令：タイル用トゥイーンにも対応したタスク.
	/// </summary>
	public class StoryCommandGraphTweenTask : StoryCommandTask
	{
		/// <summary>
		/// トゥイーン格納.
		/// </summary>
		private UITweener tween;

		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		public StoryCommandGraphTweenTask(CommandTaskParameter param) : base(param)
		{ }

		/// <summary>
		/// トゥイーン初期化.
		/// </summary>
		protected TTween InitializeTween<TTween>(CommandTaskParameter param, string handleName, Action<TTween> callback) where TTween : UITweener
		{
			// Argument-driven lookup. A missing handle or destroyed object finishes the task
			// without creating a tween.
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return null;
			}

			// One tween of each type per object, shared by every command on that object, so curve,
			// style and method commands set state that later tween commands use.
			var twn = go.GetOrAddComponent<TTween>();
			this.tween = twn;
			if (null == twn)
			{
				this.Done();
				return null;
			}
			// Disabled before the callback, so the tween does not keep playing old settings while
			// it is reconfigured. Callbacks that only change settings leave it disabled and call
			// Done.
			twn.enabled = false;
			if (null != callback) { callback(twn); }

			// 上から同期.
			if (this.isDone) { return twn; }
			// A style other than Once would never end the tween, so the task finishes at once.
			if (twn.style != UITweener.Style.Once)
			{
				// スタイル変えちゃダメ.
				this.Done();
			}
			else if (twn.enabled && (param.syncState & SyncState.ASync) != 0)
			{
				// 非同期の場合.
				twn.onFinished.Add(new EventDelegate(() =>
				{
					// Runs when the tween ends, to drop the task from the async list it joined
					// below.
					param.asyncTasks.Remove(this);
				}));
				// In async mode the task is listed for the Sync commands and is Done at once, so
				// the script moves on while the tween plays.
				param.asyncTasks.Add(this);
				this.Done();
			}

			return twn;
		}

		public override void Close()
		{
			// Used by a forced sync: tweenFactor 1 jumps the tween to its end value.
			this.tween.tweenFactor = 1.0f;
			base.Close();
		}
	}

	/// <summary>
	/// 画像拡張命令：位置タイル.
	/// </summary>
	public class StoryCommand_GraphTweenPosition : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenPosition(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenPosition twn) =>
			{
				if (twn.enabled)
				{
					EventDelegate.Execute(twn.onFinished);
					twn.enabled = false;
				}

				// Starts from where the object is now, not from the tween's previous from value,
				// so consecutive moves chain without jumps.
				var from = twn.cachedTransform.localPosition;
				twn.ResetToBeginning();
				twn.from = from;

				var xRate = param.cmd.GetParam<float>(1, float.TryParse);
				var yRate = param.cmd.GetParam<float>(2, float.TryParse);
				// Arguments 1 and 2 are screen ratios and argument 3 is the raw z; argument 4 is
				// the duration and argument 5 the steeper-curves flag.
				var to = CalcScreenPos(param.uiRoot, xRate, yRate);
				to.z = param.cmd.GetParam<float>(3, float.TryParse);

				var duration = param.cmd.GetParam<float>(4, float.TryParse);
				var steeperCurves = param.cmd.GetParam<bool>(5, bool.TryParse);

				twn.duration = duration;
				twn.to = to;
				twn.steeperCurves = steeperCurves;

				twn.onFinished.Clear();
				// The task finishes when the move ends, unless InitializeTween finished it earlier
				// for async mode or a repeating style.
				twn.onFinished.Add(new EventDelegate(() =>
				{
					this.Done();
				}));

				// PlayForward enables the tween, which lets InitializeTween tell that a real tween
				// is running.
				twn.PlayForward();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：相対位置タイル.
	/// </summary>
	public class StoryCommand_GraphTweenPositionAdd : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenPositionAdd(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenPosition twn) =>
			{
				if (twn.enabled)
				{
					EventDelegate.Execute(twn.onFinished);
					twn.enabled = false;
				}

				// Same as StoryCommand_GraphTweenPosition, but the target is relative to the
				// position at the start.
				var baseFrom = twn.cachedTransform.localPosition;
				twn.ResetToBeginning();
				twn.from = baseFrom;

				var xRate = param.cmd.GetParam<float>(1, float.TryParse);
				var yRate = param.cmd.GetParam<float>(2, float.TryParse);
				var to = CalcScreenPos(param.uiRoot, xRate, yRate);
				to.z = param.cmd.GetParam<float>(3, float.TryParse);

				var duration = param.cmd.GetParam<float>(4, float.TryParse);
				var steeperCurves = param.cmd.GetParam<bool>(5, bool.TryParse);
				twn.duration = duration;
				twn.steeperCurves = steeperCurves;
				// The converted offset is added to the start, for example (100,0,0) + (50,20,0)
				// gives a target of (150,20,0). z adds up the same way.
				twn.to = baseFrom + to;

				twn.onFinished.Clear();
				twn.onFinished.Add(new EventDelegate(() =>
				{
					this.Done();
				}));
				
				twn.PlayForward();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対位置タイル追加.
	/// </summary>
	public class StoryCommand_GraphTweenPositionCurveAdd : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenPositionCurveAdd(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenPosition twn) =>
			{
				var time = param.cmd.GetParam<float>(1, float.TryParse);
				var value = param.cmd.GetParam<float>(2, float.TryParse);
				var inTangent = param.cmd.GetParam<float>(3, float.TryParse);
				var outTangent = param.cmd.GetParam<float>(4, float.TryParse);

				// Changes the TweenPosition curve on the object in place without playing it; the
				// next position tween on this object uses the edited curve.
				SetOrAddTweenCurve(twn, time, value, inTangent, outTangent);

				// Calling Done inside the callback means InitializeTween returns without the style
				// or async checks.
				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対位置タイル初期化.
	/// </summary>
	public class StoryCommand_GraphTweenPositionCurveInit : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenPositionCurveInit(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenPosition twn) =>
			{
				// Puts back a straight line from (0,0) to (1,1), undoing keys added by the
				// curve-add command.
				twn.animationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対位置タイル再生方法.
	/// </summary>
	public class StoryCommand_GraphTweenPositionPlayStyle : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenPositionPlayStyle(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenPosition twn) =>
			{
				// Argument 1 is cast straight to UITweener.Style. A style other than Once makes
				// later position tweens on this object finish their task at once.
				twn.style = (UITweener.Style)param.cmd.GetParam<int>(1, int.TryParse);

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対位置タイル再生メソッド.
	/// </summary>
	public class StoryCommand_GraphTweenPositionMethod : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenPositionMethod(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenPosition twn) =>
			{
				// Argument 1 is cast straight to UITweener.Method, the easing used by later
				// position tweens on this object.
				twn.method = (UITweener.Method)param.cmd.GetParam<int>(1, int.TryParse);

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対位置タイルプリセット適用.
	/// </summary>
	public class StoryCommand_GraphTweenPositionPreset : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenPositionPreset(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenPosition twn) =>
			{
				var presetIndex = param.cmd.GetParam<int>(1, int.TryParse);
				// Argument 1 picks a preset from the common data. Its curve, steeper flag, method
				// and style all replace the tween's own.
				var preset = param.commonData.GetTweenCurve(presetIndex);
				twn.animationCurve = preset.curves;
				twn.steeperCurves = preset.isSteeper;
				twn.method = preset.method;
				twn.style = preset.style;
				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：回転.
	/// </summary>
	public class StoryCommand_GraphTweenRotation : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenRotation(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenRotation twn) =>
			{
				if (twn.enabled)
				{
					EventDelegate.Execute(twn.onFinished);
					twn.enabled = false;
				}
				// Starts from the object's current local Euler angles, which Unity reports in the
				// range 0 to 360.
				var from = twn.cachedTransform.localEulerAngles;
				twn.ResetToBeginning();
				twn.from = from;

				var xRate = param.cmd.GetParam<float>(1, float.TryParse);
				var yRate = param.cmd.GetParam<float>(2, float.TryParse);
				var zRate = param.cmd.GetParam<float>(3, float.TryParse);

				var duration = param.cmd.GetParam<float>(4, float.TryParse);
				var steeperCurves = param.cmd.GetParam<bool>(5, bool.TryParse);
				twn.duration = duration;
				twn.steeperCurves = steeperCurves;
				// The tween lerps the Euler angles, so going from 350 to 10 turns back through 180
				// instead of taking the short way.
				twn.to = new Vector3(xRate, yRate, zRate);

				twn.onFinished.Clear();
				twn.onFinished.Add(new EventDelegate(() =>
				{
					this.Done();
				}));

				twn.PlayForward();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：相対回転.
	/// </summary>
	public class StoryCommand_GraphTweenRotationAdd : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenRotationAdd(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenRotation twn) =>
			{
				if (twn.enabled)
				{
					EventDelegate.Execute(twn.onFinished);
					twn.enabled = false;
				}
				var baseFrom = twn.cachedTransform.localEulerAngles;
				twn.ResetToBeginning();
				twn.from = baseFrom;

				var xRate = param.cmd.GetParam<float>(1, float.TryParse);
				var yRate = param.cmd.GetParam<float>(2, float.TryParse);
				var zRate = param.cmd.GetParam<float>(3, float.TryParse);

				var duration = param.cmd.GetParam<float>(4, float.TryParse);
				var steeperCurves = param.cmd.GetParam<bool>(5, bool.TryParse);
				twn.duration = duration;
				twn.steeperCurves = steeperCurves;
				// The target is the start angles plus arguments 1 to 3, so 0,0,90 turns a further
				// quarter turn about z.
				twn.to = baseFrom + new Vector3(xRate, yRate, zRate);

				twn.onFinished.Clear();
				twn.onFinished.Add(new EventDelegate(() =>
				{
					this.Done();
				}));

				twn.PlayForward();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対回転追加.
	/// </summary>
	public class StoryCommand_GraphTweenRotationCurveAdd : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenRotationCurveAdd(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenRotation twn) =>
			{
				var time = param.cmd.GetParam<float>(1, float.TryParse);
				var value = param.cmd.GetParam<float>(2, float.TryParse);
				var inTangent = param.cmd.GetParam<float>(3, float.TryParse);
				var outTangent = param.cmd.GetParam<float>(4, float.TryParse);

				// Adds or replaces a key on the rotation curve at argument 1 time with value, in
				// and out tangents from arguments 2 to 4.
				SetOrAddTweenCurve(twn, time, value, inTangent, outTangent);

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対回転初期化.
	/// </summary>
	public class StoryCommand_GraphTweenRotationCurveInit : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenRotationCurveInit(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenRotation twn) =>
			{
				// Restores the linear curve for rotation tweens on this object.
				twn.animationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対回転再生方法.
	/// </summary>
	public class StoryCommand_GraphTweenRotationPlayStyle : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenRotationPlayStyle(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenRotation twn) =>
			{
				// Sets the play style of the object's rotation tween; see the position version for
				// what a non-Once style does.
				twn.style = (UITweener.Style)param.cmd.GetParam<int>(1, int.TryParse);

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対回転再生メソッド.
	/// </summary>
	public class StoryCommand_GraphTweenRotationMethod : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenRotationMethod(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenRotation twn) =>
			{
				// Sets the easing method of the object's rotation tween.
				twn.method = (UITweener.Method)param.cmd.GetParam<int>(1, int.TryParse);

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対回転プリセット適用.
	/// </summary>
	public class StoryCommand_GraphTweenRotationPreset : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenRotationPreset(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenRotation twn) =>
			{
				var presetIndex = param.cmd.GetParam<int>(1, int.TryParse);
				// Applies a common-data preset to the rotation tween, replacing curve, steeper
				// flag, method and style.
				var preset = param.commonData.GetTweenCurve(presetIndex);
				twn.animationCurve = preset.curves;
				twn.steeperCurves = preset.isSteeper;
				twn.method = preset.method;
				twn.style = preset.style;
				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：スケール.
	/// </summary>
	public class StoryCommand_GraphTweenScale : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenScale(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenScale twn) =>
			{
				if (twn.enabled)
				{
					EventDelegate.Execute(twn.onFinished);
					twn.enabled = false;
				}
				// Starts from the current local scale, so the scale change chains on from earlier
				// scale commands.
				var from = twn.cachedTransform.localScale;
				twn.ResetToBeginning();
				twn.from = from;

				var xRate = param.cmd.GetParam<float>(1, float.TryParse);
				var yRate = param.cmd.GetParam<float>(2, float.TryParse);
				var zRate = param.cmd.GetParam<float>(3, float.TryParse);

				var duration = param.cmd.GetParam<float>(4, float.TryParse);
				var steeperCurves = param.cmd.GetParam<bool>(5, bool.TryParse);
				twn.duration = duration;
				twn.steeperCurves = steeperCurves;
				// Arguments 1 to 3 are the absolute target scale; argument 4 is the duration and
				// argument 5 the steeper flag.
				twn.to = new Vector3(xRate, yRate, zRate);

				twn.onFinished.Clear();
				twn.onFinished.Add(new EventDelegate(() =>
				{
					this.Done();
				}));

				twn.PlayForward();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：相対スケール.
	/// </summary>
	public class StoryCommand_GraphTweenScaleAdd : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenScaleAdd(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenScale twn) =>
			{
				if (twn.enabled)
				{
					EventDelegate.Execute(twn.onFinished);
					twn.enabled = false;
				}
				var baseFrom = twn.cachedTransform.localScale;
				twn.ResetToBeginning();
				twn.from = baseFrom;

				var xRate = param.cmd.GetParam<float>(1, float.TryParse);
				var yRate = param.cmd.GetParam<float>(2, float.TryParse);
				var zRate = param.cmd.GetParam<float>(3, float.TryParse);

				var duration = param.cmd.GetParam<float>(4, float.TryParse);
				var steeperCurves = param.cmd.GetParam<bool>(5, bool.TryParse);
				twn.duration = duration;
				twn.steeperCurves = steeperCurves;
				// Relative target: start plus arguments, so (1,1,1) plus (0.5,0.5,0) gives
				// (1.5,1.5,1).
				twn.to = baseFrom + new Vector3(xRate, yRate, zRate);
				
				twn.onFinished.Clear();
				twn.onFinished.Add(new EventDelegate(() =>
				{
					this.Done();
				}));

				twn.PlayForward();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対スケール追加.
	/// </summary>
	public class StoryCommand_GraphTweenScaleCurveAdd : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenScaleCurveAdd(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenScale twn) =>
			{
				var time = param.cmd.GetParam<float>(1, float.TryParse);
				var value = param.cmd.GetParam<float>(2, float.TryParse);
				var inTangent = param.cmd.GetParam<float>(3, float.TryParse);
				var outTangent = param.cmd.GetParam<float>(4, float.TryParse);

				// Edits the scale tween's curve in place; see SetOrAddTweenCurve for how a key at
				// an existing time is replaced.
				SetOrAddTweenCurve(twn, time, value, inTangent, outTangent);

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対スケール初期化.
	/// </summary>
	public class StoryCommand_GraphTweenScaleCurveInit : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenScaleCurveInit(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenScale twn) =>
			{
				// Restores the linear curve for scale tweens on this object.
				twn.animationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対スケール再生方法.
	/// </summary>
	public class StoryCommand_GraphTweenScalePlayStyle : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenScalePlayStyle(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenScale twn) =>
			{
				// Sets the play style of the object's scale tween.
				twn.style = (UITweener.Style)param.cmd.GetParam<int>(1, int.TryParse);

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対スケール再生メソッド.
	/// </summary>
	public class StoryCommand_GraphTweenScaleMethod : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenScaleMethod(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenScale twn) =>
			{
				// Sets the easing method of the object's scale tween.
				twn.method = (UITweener.Method)param.cmd.GetParam<int>(1, int.TryParse);

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ相対スケールプリセット適用.
	/// </summary>
	public class StoryCommand_GraphTweenScalePreset : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenScalePreset(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenScale twn) =>
			{
				var presetIndex = param.cmd.GetParam<int>(1, int.TryParse);
				// Applies a common-data preset to the scale tween.
				var preset = param.commonData.GetTweenCurve(presetIndex);
				twn.animationCurve = preset.curves;
				twn.steeperCurves = preset.isSteeper;
				twn.method = preset.method;
				twn.style = preset.style;
				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：色彩.
	/// </summary>
	public class StoryCommand_GraphTweenColor : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenColor(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenColor twn) =>
			{
				if (twn.enabled)
				{
					EventDelegate.Execute(twn.onFinished);
					twn.enabled = false;
				}

				// A colour tween needs a UIWidget on the same object; without one, such as on a
				// particle object, the task finishes and nothing animates.
				var widget = twn.GetComponent<UIWidget>();
				if (null == widget)
				{
					this.Done();
					return;
				}

				// Starts from the widget's current colour, so a transparent new image can be faded
				// in from clear.
				var from = widget.color;
				twn.ResetToBeginning();
				twn.from = from;

				var r = param.cmd.GetParam<float>(1, float.TryParse);
				var g = param.cmd.GetParam<float>(2, float.TryParse);
				var b = param.cmd.GetParam<float>(3, float.TryParse);
				var a = param.cmd.GetParam<float>(4, float.TryParse);

				// Argument order differs from the other tweens: 1 to 4 are RGBA, 5 the duration
				// and 6 the steeper flag.
				var duration = param.cmd.GetParam<float>(5, float.TryParse);
				var steeperCurves = param.cmd.GetParam<bool>(6, bool.TryParse);
				twn.duration = duration;
				twn.steeperCurves = steeperCurves;
				twn.to = new Color(r, g, b, a);

				twn.onFinished.Clear();
				twn.onFinished.Add(new EventDelegate(() =>
				{
					this.Done();
				}));

				twn.PlayForward();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ色彩追加.
	/// </summary>
	public class StoryCommand_GraphTweenColorCurveAdd : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenColorCurveAdd(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenColor twn) =>
			{
				var time = param.cmd.GetParam<float>(1, float.TryParse);
				var value = param.cmd.GetParam<float>(2, float.TryParse);
				var inTangent = param.cmd.GetParam<float>(3, float.TryParse);
				var outTangent = param.cmd.GetParam<float>(4, float.TryParse);

				// Edits the colour tween's curve in place.
				SetOrAddTweenCurve(twn, time, value, inTangent, outTangent);

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ色彩初期化.
	/// </summary>
	public class StoryCommand_GraphTweenColorCurveInit : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenColorCurveInit(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenColor twn) =>
			{
				// Restores the linear curve for colour tweens on this object.
				twn.animationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ色彩再生方法.
	/// </summary>
	public class StoryCommand_GraphTweenColorPlayStyle : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenColorPlayStyle(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenColor twn) =>
			{
				// Sets the play style of the object's colour tween.
				twn.style = (UITweener.Style)param.cmd.GetParam<int>(1, int.TryParse);

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ色彩再生メソッド.
	/// </summary>
	public class StoryCommand_GraphTweenColorMethod : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenColorMethod(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenColor twn) =>
			{
				// Sets the easing method of the object's colour tween.
				twn.method = (UITweener.Method)param.cmd.GetParam<int>(1, int.TryParse);

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：カーブ色彩プリセット適用.
	/// </summary>
	public class StoryCommand_GraphTweenColorPreset : StoryCommandGraphTweenTask
	{
		public StoryCommand_GraphTweenColorPreset(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenColor twn) =>
			{
				var presetIndex = param.cmd.GetParam<int>(1, int.TryParse);
				// Applies a common-data preset to the colour tween.
				var preset = param.commonData.GetTweenCurve(presetIndex);
				twn.animationCurve = preset.curves;
				twn.steeperCurves = preset.isSteeper;
				twn.method = preset.method;
				twn.style = preset.style;
				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：クエイクタイル用トゥイーンにも対応したタスク.
	/// </summary>
	public class StoryCommandGraphQuakeTweenTask : StoryCommandTask
	{
		public StoryCommandGraphQuakeTweenTask(CommandTaskParameter param) : base(param)
		{ }

		public override CommandType cmdType
		{
			get { return CommandType.Graph; }
		}

		/// <summary>
		/// トゥイーン初期化.
		/// </summary>
		protected GameObject InitializeTween<TTweenX, TTweenY>(CommandTaskParameter param, string handleName, Action<TTweenX, TTweenY> callback) where TTweenX : UITweener where TTweenY : UITweener
		{
			// Looks up the handle and wraps the object in a stand parent, so the shake moves the
			// wrapper and the object's own position stays free for other commands.
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return null;
			}

			return this.InitializeTween(param, true, go, callback);
		}

		/// <summary>
		/// トゥイーン初期化：ステージ直下.
		/// </summary>
		protected GameObject InitializeTween<TTweenX, TTweenY>(
			CommandTaskParameter param, Action<TTweenX, TTweenY> callback) where TTweenX : UITweener where TTweenY : UITweener
		{
			// Stage variant: tweens go straight on the stage object with no wrapper.
			return this.InitializeTween(param, false, param.stage.gameObject, callback);
		}

		/// <summary>
		/// トゥイーン初期化.
		/// </summary>
		protected GameObject InitializeTween<TTweenX, TTweenY>(
			CommandTaskParameter param, bool stand, GameObject go, Action<TTweenX, TTweenY> callback) where TTweenX : UITweener where TTweenY : UITweener
		{

			// A null target finishes the task without tweens.
			if (null == go)
			{
				this.Done();
				return null;
			}

			// 一個ずらして親子付けする.
			if (stand)
			{
				// If the parent already carries the name STORY_OBJ_NAME_STAND, that parent is
				// reused and no second wrapper is made.
				var standParent = go.transform.parent;
				if (null == standParent || standParent.name != StoryCommandDefines.STORY_OBJ_NAME_STAND)
				{
					// The new wrapper is named ":stand", which is the name Cleanup looks for when
					// deciding to destroy the wrapper with its child.
					var standGo = new GameObject(":stand");
					var standTransform = standGo.transform;
					standTransform.SetParent(standParent);
					standTransform.localPosition = Vector3.zero;
					standTransform.localEulerAngles = Vector3.zero;
					standTransform.localScale = Vector3.one;

					// The wrapper sits at the old parent's origin with identity rotation and
					// scale, so keeping world pose leaves the object's local values unchanged.
					go.transform.SetParent(standTransform, true);
					standParent = standTransform;
				}
				// From here on the tweens go on the wrapper, or on the given object when stand is
				// false.
				go = standParent.gameObject;
			}
			// Two separate tweens shake x and y, each with its own curve and duration.
			var twnX = go.GetOrAddComponent<TTweenX>();
			var twnY = go.GetOrAddComponent<TTweenY>();
			if (null == twnX || null == twnY)
			{
				this.Done();
				return null;
			}
			// Both start disabled, so old quake settings do not keep playing while the callback
			// reconfigures them.
			twnX.enabled = false;
			twnY.enabled = false;
			if (null != callback) { callback(twnX, twnY); }

			// 上から同期.
			if (this.isDone) { return go; }

			// 非同期指定時.
			if ((param.syncState & SyncState.ASyncGraph) != 0 && twnX.enabled)
			{
				// 非同期の場合.
				twnX.onFinished.Add(new EventDelegate(() =>
				{
					// Reached only if the callback did not call Done, which is the ramp fade-in
					// and fade-out case. With ASyncGraph set the ramp runs from the async list and
					// this handler removes it when the X tween finishes; otherwise it stays the
					// current task.
					param.asyncTasks.Remove(this);
				}));
				param.asyncTasks.Add(this);
				this.Done();
			}

			return go;
		}
	}

	/// <summary>
	/// 画像拡張命令：激震タイル用トゥイーンにも対応したタスク.
	/// </summary>
	public class StoryCommand_GraphQuake : StoryCommandGraphQuakeTweenTask
	{
		public StoryCommand_GraphQuake(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (StoryTweenQuakeX twnX, StoryTweenQuakeY twnY) =>
			{
				// Argument 1 picks a quake preset from the common data with separate X and Y
				// curves and durations. Arguments 2 and 3 are the shake amplitude.
				var preset = param.cmd.GetParam<int>(1, int.TryParse);
				var curves = param.commonData.GetQuakeTweenCurve(preset);

				twnX.animationCurve = curves.curvesX;
				twnX.duration = curves.durationX;
				twnY.animationCurve = curves.curvesY;
				twnY.duration = curves.durationY;
				twnX.steeperCurves = twnY.steeperCurves = true;
				twnX.method = twnY.method = curves.method;
				twnX.style = twnY.style = curves.style;

				// The current wrapper position is the centre of the shake. For a new wrapper that
				// is the origin, so the tweens run from 0 to the amplitude.
				var baseFrom = twnX.cachedTransform.localPosition;
				var addX = param.cmd.GetParam<float>(2, float.TryParse);
				var addY = param.cmd.GetParam<float>(3, float.TryParse);

				twnX.ResetToBeginning();
				twnY.ResetToBeginning();
				twnX.from = baseFrom.x;
				twnY.from = baseFrom.y;
				// For example, a base of 0 and an amplitude of 8 shakes x between 0 and 8 as the
				// curve goes.
				twnX.to = baseFrom.x + addX;
				twnY.to = baseFrom.y + addY;
				twnX.steeperCurves = true;
				twnY.steeperCurves = true;

				twnX.onFinished.Clear();
				twnY.onFinished.Clear();
				// Style 0 is the enum's first value, Once, and it is turned into Loop, so a quake
				// keeps shaking until a stop command.
				twnX.style = twnX.style == 0 ? UITweener.Style.Loop : twnX.style;
				twnY.style = twnY.style == 0 ? UITweener.Style.Loop : twnY.style; ;

				twnX.PlayForward();
				twnY.PlayForward();

				// Finishes at once; the shake keeps running on its own with no task behind it.
				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：激震を止める.
	/// </summary>
	public class StoryCommand_GraphQuakeStop : StoryCommandGraphQuakeTweenTask
	{
		public StoryCommand_GraphQuakeStop(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (StoryTweenQuakeX twnX, StoryTweenQuakeY twnY) =>
			{
				// Stop: forces Once so the tweens can end, then samples their end values and
				// disables them.
				twnX.style = UITweener.Style.Once;
				twnY.style = UITweener.Style.Once;
				twnX.tweenFactor = 1.0f;
				twnY.tweenFactor = 1.0f;
				twnX.Sample(1.0f, true);
				twnY.Sample(1.0f, true);
				twnX.enabled = false;
				twnY.enabled = false;
				// Puts the wrapper back at its origin, where it was created, so the shaken object
				// returns to its unshaken spot.
				twnX.cachedTransform.localPosition = Vector3.zero;

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：激震を徐々に起こす.
	/// </summary>
	public class StoryCommand_GraphQuakeFadeIn : StoryCommandGraphQuakeTweenTask
	{
		private FluctuationList<StoryCommandTask> asyncTasks;

		/// <summary>
		/// X軸のタイル格納.
		/// </summary>
		private StoryTweenQuakeX tweenX;

		/// <summary>
		/// Y軸のタイル格納.
		/// </summary>
		private StoryTweenQuakeY tweenY;

		/// <summary>
		/// 更新のたびに進む時間.
		/// </summary>
		private float time;

		/// <summary>
		/// ゴール時間.
		/// </summary>
		private float goalTime;

		/// <summary>
		/// 開始位置格納.
		/// </summary>
		private float goalToX;

		/// <summary>
		/// 開始位置格納.
		/// </summary>
		private float goalToY;
		
		/// <summary>
		/// X軸で時間毎に移動する量.
		/// </summary>
		private float amountToX;

		/// <summary>
		/// Y軸で時間毎に移動する量.
		/// </summary>
		private float amountToY;

		public StoryCommand_GraphQuakeFadeIn(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			// Kept so Close can take this task out of the async list however it ends.
			this.asyncTasks = param.asyncTasks;

			var tween = this.InitializeTween(param, handleName, (StoryTweenQuakeX twnX, StoryTweenQuakeY twnY) =>
			{
				var preset = param.cmd.GetParam<int>(1, int.TryParse);
				var curves = param.commonData.GetQuakeTweenCurve(preset);

				twnX.animationCurve = curves.curvesX;
				twnX.duration = curves.durationX;
				twnY.animationCurve = curves.curvesY;
				twnY.duration = curves.durationY;
				twnX.steeperCurves = twnY.steeperCurves = true;
				twnX.method = twnY.method = curves.method;
				twnX.style = twnY.style = curves.style;

				var baseFrom = twnX.cachedTransform.localPosition;
				var addX = param.cmd.GetParam<float>(2, float.TryParse);
				var addY = param.cmd.GetParam<float>(3, float.TryParse);
				// Arguments 2 and 3 are the final amplitude and argument 4 the ramp time over
				// which the amplitude grows from 0.
				var targetTime = param.cmd.GetParam<float>(4, float.TryParse);

				this.tweenX = twnX;
				this.tweenY = twnY;
				this.goalToX = baseFrom.x + addX;
				this.goalToY = baseFrom.y + addY;
				this.time = 0.0f;
				this.goalTime = targetTime;
				// Growth rate per second: an amplitude of 20 over 2 seconds gives 10 per second. A
				// ramp time of 0 uses a fixed fast rate instead of dividing by zero.
				this.amountToX = 0.0f == targetTime ? 999 : addX / targetTime;
				this.amountToY = 0.0f == targetTime ? 999 : addY / targetTime;

				twnX.ResetToBeginning();
				twnY.ResetToBeginning();
				twnX.from = baseFrom.x;
				twnY.from = baseFrom.y;
				// The tween's to starts equal to from, so the shake begins with no amplitude and
				// Update widens it.
				twnX.to = twnX.from;
				twnY.to = twnY.from;
				twnX.steeperCurves = true;
				twnY.steeperCurves = true;

				twnX.onFinished.Clear();
				twnY.onFinished.Clear();
				twnX.style = twnX.style == 0 ? UITweener.Style.Loop : twnX.style;
				twnY.style = twnY.style == 0 ? UITweener.Style.Loop : twnY.style; ;

				twnX.PlayForward();
				twnY.PlayForward();
			});
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public override void Update ()
		{
			// Uses the same clock as the tween, real time when the tween ignores time scale, so
			// the ramp and the shake stay in step.
			var deltaTime = 
				this.tweenX.ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
			this.time += deltaTime;
			// The amplitude grows by rate times frame time; for example 10 per second over a 0.016
			// s frame adds 0.16.
			this.tweenX.to += this.amountToX * deltaTime;
			this.tweenY.to += this.amountToY * deltaTime;
			// Clamped at the goal so frame-time overshoot cannot exceed the requested amplitude.
			if (this.goalToX < this.tweenX.to)
			{
				this.tweenX.to = this.goalToX;
			}
			if (this.goalToY < this.tweenY.to)
			{
				this.tweenY.to = this.goalToY;
			}

			// After the ramp time the task closes; the shake itself keeps looping at full
			// amplitude.
			if (this.goalTime < this.time)
			{
				// 時間まで進んだので終わる.
				this.Close();
			}
		}

		/// <summary>
		/// 強制的に終わらせる.
		/// </summary>
		public override void Close ()
		{
			// Snaps to the full amplitude, for a forced sync or the end of the ramp, and leaves
			// the async list.
			this.tweenX.to = this.goalToX;
			this.tweenY.to = this.goalToY;
			this.asyncTasks.Remove(this);
			this.Done();
			// The base Close only calls Done again, which changes nothing.
			base.Close();
		}
	}

	/// <summary>
	/// 画像拡張命令：激震を徐々に消す.
	/// </summary>
	public class StoryCommand_GraphQuakeFadeOut : StoryCommandGraphQuakeTweenTask
	{
		/// <summary>
		/// X軸のタイル格納.
		/// </summary>
		private StoryTweenQuakeX tweenX;

		/// <summary>
		/// Y軸のタイル格納.
		/// </summary>
		private StoryTweenQuakeY tweenY;

		/// <summary>
		/// 更新のたびに進む時間.
		/// </summary>
		private float time;

		/// <summary>
		/// ゴール時間.
		/// </summary>
		private float goalTime;
		
		/// <summary>
		/// 開始位置格納.
		/// </summary>
		private float goalToX;

		/// <summary>
		/// 開始位置格納.
		/// </summary>
		private float goalToY;

		/// <summary>
		/// X軸で時間毎に移動する量.
		/// </summary>
		private float amountToX;

		/// <summary>
		/// Y軸で時間毎に移動する量.
		/// </summary>
		private float amountToY;

		public StoryCommand_GraphQuakeFadeOut(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);

			var tween = this.InitializeTween(param, handleName, (StoryTweenQuakeX twnX, StoryTweenQuakeY twnY) =>
			{
				// Argument 1 is the time over which the shake amplitude shrinks to 0.
				var targetTime = param.cmd.GetParam<float>(1, float.TryParse);

				this.tweenX = twnX;
				this.tweenY = twnY;
				this.goalToX = 0.0f;
				this.goalToY = 0.0f;
				this.time = 0.0f;
				this.goalTime = targetTime;
				// Shrink rate from the current amplitude: a to of 20 over 2 seconds gives 10 per
				// second. A time of 0 uses fixed rates so nothing divides by zero.
				this.amountToX = 0.0f == targetTime ? 999 : twnX.to / targetTime;
				this.amountToY = 0.0f == targetTime ? -99 : twnY.to / targetTime;

				twnX.ResetToBeginning();
				twnY.ResetToBeginning();
				// from is reset to 0, so the shake is measured from the wrapper's origin while to
				// shrinks toward it.
				twnX.from = 0.0f;
				twnY.from = 0.0f;
				twnX.steeperCurves = true;
				twnY.steeperCurves = true;

				twnX.onFinished.Clear();
				twnY.onFinished.Clear();
				twnX.style = twnX.style == 0 ? UITweener.Style.Loop : twnX.style;
				twnY.style = twnY.style == 0 ? UITweener.Style.Loop : twnY.style; ;

				twnX.PlayForward();
				twnY.PlayForward();
			});
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public override void Update ()
		{
			var deltaTime =
				this.tweenX.ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
			this.time += deltaTime;
			// Amplitude shrinks each frame by rate times frame time, for example 20, 10 and then 0
			// after 1 and 2 seconds at 10 per second.
			this.tweenX.to -= this.amountToX * deltaTime;
			this.tweenY.to -= this.amountToY * deltaTime;
			// Clamped at 0 so overshoot in the last frame does not flip the shake to the other
			// side.
			if (this.tweenX.to < this.goalToX)
			{
				this.tweenX.to = this.goalToX;
			}
			if (this.tweenY.to < this.goalToY)
			{
				this.tweenY.to = this.goalToY;
			}

			// Once the time has passed, Close stops the shake completely.
			if (this.goalTime < this.time)
			{
				this.Close();
			}
		}

		/// <summary>
		/// 強制的に終わらせる.
		/// </summary>
		public override void Close ()
		{
			// Forces Once and samples the end, so the tweens stop for good instead of looping at
			// zero amplitude.
			this.tweenX.style = UITweener.Style.Once;
			this.tweenY.style = UITweener.Style.Once;
			this.tweenX.tweenFactor = 1.0f;
			this.tweenY.tweenFactor = 1.0f;
			this.tweenX.Sample(1.0f, true);
			this.tweenY.Sample(1.0f, true);
			this.tweenX.enabled = false;
			this.tweenY.enabled = false;
			// Puts the wrapper back at its origin.
			this.tweenX.transform.localPosition = Vector3.zero;
			// Fires the finish handlers by hand, because disabled tweens never fire them. In async
			// mode this runs the removal from the async list that InitializeTween added.
			EventDelegate.Execute (this.tweenX.onFinished);
			EventDelegate.Execute (this.tweenY.onFinished);
			this.Done();
			base.Close();
		}
	}

	/// <summary>
	/// GraphAll：激震タイル用トゥイーンにも対応したタスク.
	/// </summary>
	public class StoryCommand_GraphQuakeAll : StoryCommandGraphQuakeTweenTask
	{
		public StoryCommand_GraphQuakeAll(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// The background texture's anchors are released while the whole stage shakes.
			// StoryCommand_GraphQuakeStopAll and the fade-out's Close aim them at bgContainer
			// again.
			param.bgTexture.leftAnchor.target =
				param.bgTexture.rightAnchor.target =
				param.bgTexture.topAnchor.target =
				param.bgTexture.bottomAnchor.target =
				(Transform)null;

			// stand is false, so the stage object itself carries the tweens. Arguments move down
			// by one: 0 is the preset, 1 and 2 the amplitude.
			var tween = this.InitializeTween(param, false, param.stage.gameObject, (StoryTweenQuakeX twnX, StoryTweenQuakeY twnY) =>
			{
				var preset = param.cmd.GetParam<int>(0, int.TryParse);
				var curves = param.commonData.GetQuakeTweenCurve(preset);

				twnX.animationCurve = curves.curvesX;
				twnX.duration = curves.durationX;
				twnY.animationCurve = curves.curvesY;
				twnY.duration = curves.durationY;
				twnX.steeperCurves = twnY.steeperCurves = true;
				twnX.method = twnY.method = curves.method;
				twnX.style = twnY.style = curves.style;

				var baseFrom = twnX.cachedTransform.localPosition;
				var addX = param.cmd.GetParam<float>(1, float.TryParse);
				var addY = param.cmd.GetParam<float>(2, float.TryParse);

				twnX.ResetToBeginning();
				twnY.ResetToBeginning();
				twnX.from = baseFrom.x;
				twnY.from = baseFrom.y;
				twnX.to = baseFrom.x + addX;
				twnY.to = baseFrom.y + addY;
				twnX.steeperCurves = true;
				twnY.steeperCurves = true;

				twnX.onFinished.Clear();
				twnY.onFinished.Clear();
				twnX.style = twnX.style == 0 ? UITweener.Style.Loop : twnX.style;
				twnY.style = twnY.style == 0 ? UITweener.Style.Loop : twnY.style; ;

				twnX.PlayForward();
				twnY.PlayForward();

				// Finishes at once; the stage keeps shaking until a stop or fade-out command.
				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：激震を止める.
	/// </summary>
	public class StoryCommand_GraphQuakeStopAll : StoryCommandGraphQuakeTweenTask
	{
		public StoryCommand_GraphQuakeStopAll(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// The background anchors are aimed at bgContainer again before the stage is stopped.
			param.bgTexture.leftAnchor.target =
				param.bgTexture.rightAnchor.target =
				param.bgTexture.topAnchor.target =
				param.bgTexture.bottomAnchor.target = param.bgContainer;

			var tween = this.InitializeTween(param, false, param.stage.gameObject, (StoryTweenQuakeX twnX, StoryTweenQuakeY twnY) =>
			{
				twnX.style = UITweener.Style.Once;
				twnY.style = UITweener.Style.Once;
				twnX.tweenFactor = 1.0f;
				twnY.tweenFactor = 1.0f;
				twnX.Sample(1.0f, true);
				twnY.Sample(1.0f, true);
				twnX.enabled = false;
				twnY.enabled = false;
				// Puts the stage back at local zero after sampling the end values.
				twnX.cachedTransform.localPosition = Vector3.zero;

				this.Done();
			});
		}
	}

	/// <summary>
	/// 画像拡張命令：激震を徐々に起こす.
	/// </summary>
	public class StoryCommand_GraphQuakeFadeInAll : StoryCommandGraphQuakeTweenTask
	{
		private FluctuationList<StoryCommandTask> asyncTasks;

		/// <summary>
		/// X軸のタイル格納.
		/// </summary>
		private StoryTweenQuakeX tweenX;

		/// <summary>
		/// Y軸のタイル格納.
		/// </summary>
		private StoryTweenQuakeY tweenY;

		/// <summary>
		/// 更新のたびに進む時間.
		/// </summary>
		private float time;

		/// <summary>
		/// ゴール時間.
		/// </summary>
		private float goalTime;

		/// <summary>
		/// 開始位置格納.
		/// </summary>
		private float goalToX;

		/// <summary>
		/// 開始位置格納.
		/// </summary>
		private float goalToY;

		/// <summary>
		/// X軸で時間毎に移動する量.
		/// </summary>
		private float amountToX;

		/// <summary>
		/// Y軸で時間毎に移動する量.
		/// </summary>
		private float amountToY;

		public StoryCommand_GraphQuakeFadeInAll(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Same ramp as the per-object fade-in, applied to the stage. Arguments are preset 0,
			// amplitude 1 and 2, ramp time 3.
			this.asyncTasks = param.asyncTasks;
			param.bgTexture.leftAnchor.target =
				param.bgTexture.rightAnchor.target =
				param.bgTexture.topAnchor.target =
				param.bgTexture.bottomAnchor.target =
				(Transform)null;

			var tween = this.InitializeTween(param, false, param.stage.gameObject, (StoryTweenQuakeX twnX, StoryTweenQuakeY twnY) =>
			{
				var preset = param.cmd.GetParam<int>(0, int.TryParse);
				var curves = param.commonData.GetQuakeTweenCurve(preset);

				twnX.animationCurve = curves.curvesX;
				twnX.duration = curves.durationX;
				twnY.animationCurve = curves.curvesY;
				twnY.duration = curves.durationY;
				twnX.steeperCurves = twnY.steeperCurves = true;
				twnX.method = twnY.method = curves.method;
				twnX.style = twnY.style = curves.style;

				var baseFrom = twnX.cachedTransform.localPosition;
				var addX = param.cmd.GetParam<float>(1, float.TryParse);
				var addY = param.cmd.GetParam<float>(2, float.TryParse);
				// Ramp time is argument 3 here, one lower than the per-object version, because no
				// handle comes first.
				var targetTime = param.cmd.GetParam<float>(3, float.TryParse);

				this.tweenX = twnX;
				this.tweenY = twnY;
				this.goalToX = baseFrom.x + addX;
				this.goalToY = baseFrom.y + addY;
				this.time = 0.0f;
				this.goalTime = targetTime;
				this.amountToX = 0.0f == targetTime ? 999 : addX / targetTime;
				this.amountToY = 0.0f == targetTime ? 999 : addY / targetTime;

				twnX.ResetToBeginning();
				twnY.ResetToBeginning();
				twnX.from = baseFrom.x;
				twnY.from = baseFrom.y;
				twnX.to = twnX.from;
				twnY.to = twnY.from;
				twnX.steeperCurves = true;
				twnY.steeperCurves = true;

				twnX.onFinished.Clear();
				twnY.onFinished.Clear();
				twnX.style = twnX.style == 0 ? UITweener.Style.Loop : twnX.style;
				twnY.style = twnY.style == 0 ? UITweener.Style.Loop : twnY.style; ;

				twnX.PlayForward();
				twnY.PlayForward();
			});
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public override void Update()
		{
			var deltaTime =
				this.tweenX.ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
			this.time += deltaTime;
			this.tweenX.to += this.amountToX * deltaTime;
			this.tweenY.to += this.amountToY * deltaTime;
			if (this.goalToX < this.tweenX.to)
			{
				this.tweenX.to = this.goalToX;
			}
			if (this.goalToY < this.tweenY.to)
			{
				this.tweenY.to = this.goalToY;
			}

			if (this.goalTime < this.time)
			{
				// 時間まで進んだので終わる.
				this.Close();
			}
		}

		/// <summary>
		/// 強制的に終わらせる.
		/// </summary>
		public override void Close()
		{
			this.tweenX.to = this.goalToX;
			this.tweenY.to = this.goalToY;
			this.asyncTasks.Remove(this);
			this.Done();
			base.Close();
		}
	}

	/// <summary>
	/// 画像拡張命令：激震を徐々に消す.
	/// </summary>
	public class StoryCommand_GraphQuakeFadeOutAll : StoryCommandGraphQuakeTweenTask
	{
		/// <summary>
		/// 背景格納.
		/// </summary>
		private UITexture bgTexture;

		/// <summary>
		/// 背景コンテナ格納.
		/// </summary>
		private Transform bgContainer;

		/// <summary>
		/// X軸のタイル格納.
		/// </summary>
		private StoryTweenQuakeX tweenX;

		/// <summary>
		/// Y軸のタイル格納.
		/// </summary>
		private StoryTweenQuakeY tweenY;

		/// <summary>
		/// 更新のたびに進む時間.
		/// </summary>
		private float time;

		/// <summary>
		/// ゴール時間.
		/// </summary>
		private float goalTime;

		/// <summary>
		/// 開始位置格納.
		/// </summary>
		private float goalToX;

		/// <summary>
		/// 開始位置格納.
		/// </summary>
		private float goalToY;

		/// <summary>
		/// X軸で時間毎に移動する量.
		/// </summary>
		private float amountToX;

		/// <summary>
		/// Y軸で時間毎に移動する量.
		/// </summary>
		private float amountToY;

		public StoryCommand_GraphQuakeFadeOutAll(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Kept because Close may run frames later, from Update or a forced sync, when param's
			// cmd has changed. Close needs these to aim the background anchors at bgContainer
			// again.
			this.bgTexture = param.bgTexture;
			this.bgContainer = param.bgContainer;

			// Argument 0 is the shrink time; everything else matches the per-object fade-out but
			// acts on the stage.
			var tween = this.InitializeTween(param, false, param.stage.gameObject, (StoryTweenQuakeX twnX, StoryTweenQuakeY twnY) =>
			{
				var targetTime = param.cmd.GetParam<float>(0, float.TryParse);

				this.tweenX = twnX;
				this.tweenY = twnY;
				this.goalToX = 0.0f;
				this.goalToY = 0.0f;
				this.time = 0.0f;
				this.goalTime = targetTime;
				this.amountToX = 0.0f == targetTime ? 999 : twnX.to / targetTime;
				this.amountToY = 0.0f == targetTime ? -99 : twnY.to / targetTime;

				twnX.ResetToBeginning();
				twnY.ResetToBeginning();
				twnX.from = 0.0f;
				twnY.from = 0.0f;
				twnX.steeperCurves = true;
				twnY.steeperCurves = true;

				twnX.onFinished.Clear();
				twnY.onFinished.Clear();
				twnX.style = twnX.style == 0 ? UITweener.Style.Loop : twnX.style;
				twnY.style = twnY.style == 0 ? UITweener.Style.Loop : twnY.style; ;

				twnX.PlayForward();
				twnY.PlayForward();
			});
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public override void Update()
		{
			var deltaTime =
				this.tweenX.ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
			this.time += deltaTime;
			this.tweenX.to -= this.amountToX * deltaTime;
			this.tweenY.to -= this.amountToY * deltaTime;
			if (this.tweenX.to < this.goalToX)
			{
				this.tweenX.to = this.goalToX;
			}
			if (this.tweenY.to < this.goalToY)
			{
				this.tweenY.to = this.goalToY;
			}

			if (this.goalTime < this.time)
			{
				this.Close();
			}
		}

		/// <summary>
		/// 強制的に終わらせる.
		/// </summary>
		public override void Close()
		{
			// The background texture's anchors go back to bgContainer first, undoing the release
			// made when the stage quake started.
			this.bgTexture.leftAnchor.target =
				this.bgTexture.rightAnchor.target =
				this.bgTexture.topAnchor.target =
				this.bgTexture.bottomAnchor.target = this.bgContainer;
			this.tweenX.style = UITweener.Style.Once;
			this.tweenY.style = UITweener.Style.Once;
			this.tweenX.tweenFactor = 1.0f;
			this.tweenY.tweenFactor = 1.0f;
			this.tweenX.Sample(1.0f, true);
			this.tweenY.Sample(1.0f, true);
			this.tweenX.enabled = false;
			this.tweenY.enabled = false;
			this.tweenX.transform.localPosition = Vector3.zero;
			EventDelegate.Execute(this.tweenX.onFinished);
			EventDelegate.Execute(this.tweenY.onFinished);
			this.Done();
			base.Close();
		}
	}

	/// <summary>
	/// 背景拡張命令：描画.
	/// </summary>
	public class StoryCommand_GraphBackground : StoryCommandTask
	{
		public override CommandType cmdType { get { return CommandType.Graph; } }

		public StoryCommand_GraphBackground(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Loads a new background image as a coroutine; the script waits until it is assigned.
			param.mono.StartCoroutine(this.LoadTexture(param));
		}

		private IEnumerator LoadTexture(CommandTaskParameter param)
		{
			// Argument 0 is the texture path, and its file name is compared with the current
			// texture's name.
			var filePath = param.cmd.GetParam(0);
			var fileName = Path.GetFileName(filePath);

			// テクスチャ破棄.
			var unloadTexture = param.bgTexture.mainTexture;
			// The old texture is unloaded only when its name differs from the new file name, so
			// setting the same background again keeps it loaded.
			if (null != unloadTexture && unloadTexture.name != fileName)
			{
				AssetsManager.instance.Unload(unloadTexture);
			}

			// アサインして標準アンカーに合わせる.
			yield return param.mono.StartCoroutine(AssetsManager.instance.LoadResourceFromCacheAsync<Texture2D>(filePath, (Texture2D asset) => {
				param.bgTexture.mainTexture = asset;
			}));
			// UV and anchor offsets go back to their defaults for each new background; anchor
			// targets are left as they are.
			param.bgTexture.uvRect = StoryCommandDefines.TEXTURE_BG_UV;
			param.bgTexture.leftAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.left;
			param.bgTexture.rightAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.right;
			param.bgTexture.topAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.top;
			param.bgTexture.bottomAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.bottom;

			this.Done();
		}
	}

	/// <summary>
	/// 背景拡張命令：色彩.
	/// </summary>
	public class StoryCommand_GraphBackgroundColor : StoryCommandTask
	{
		public override CommandType cmdType { get { return CommandType.Graph; } }
		public StoryCommand_GraphBackgroundColor(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// The background's TweenColor is reused, so its style still applies. Arguments 0 to 3
			// are RGBA and argument 4 the duration.
			var twn = param.bgTexture.GetOrAddComponent<TweenColor>();

			var r = param.cmd.GetParam<float>(0, float.TryParse);
			var g = param.cmd.GetParam<float>(1, float.TryParse);
			var b = param.cmd.GetParam<float>(2, float.TryParse);
			var a = param.cmd.GetParam<float>(3, float.TryParse);
			// Starts from the current background colour, so colour changes chain smoothly.
			twn.from = param.bgTexture.color;
			twn.to = new Color(r, g, b, a);
			twn.duration = param.cmd.GetParam<float>(4, float.TryParse);
			twn.onFinished.Clear();
			twn.onFinished.Add(new EventDelegate(() =>
			{
				this.Done();
			}));

			twn.ResetToBeginning();
			twn.PlayForward();
			// A repeating style would never end the tween, so the task finishes at once in that
			// case.
			if (twn.style != UITweener.Style.Once)
			{
				// スタイル変えちゃダメ.
				this.Done();
			}
		}
	}

	/// <summary>
	/// 背景拡張命令：アンカー.
	/// </summary>
	public class StoryCommand_GraphBackgroundAnchor : StoryCommandTask
	{
		public override CommandType cmdType { get { return CommandType.Graph; } }
		public StoryCommand_GraphBackgroundAnchor(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Arguments 0 to 3 are left, right, top and bottom offsets added to the current
			// background anchor offsets.
			var lt = param.cmd.GetParam<int>(0, int.TryParse);
			var br = param.cmd.GetParam<int>(1, int.TryParse);
			var up = param.cmd.GetParam<int>(2, int.TryParse);
			var dn = param.cmd.GetParam<int>(3, int.TryParse);

			// Additive: repeated commands keep pushing the edges, and only the anchor-reset
			// command restores the defaults.
			param.bgTexture.leftAnchor.absolute += lt;
			param.bgTexture.rightAnchor.absolute += br;
			param.bgTexture.topAnchor.absolute += up;
			param.bgTexture.bottomAnchor.absolute += dn;
			this.Done();
		}
	}
	public class StoryCommand_GraphBackgroundAnchorInit : StoryCommandTask
	{
		public override CommandType cmdType { get { return CommandType.Graph; } }
		public StoryCommand_GraphBackgroundAnchorInit(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Aims the background anchors at bgContainer and restores the default offsets, the
			// same state the launcher constructor sets up.
			param.bgTexture.leftAnchor.target = 
				param.bgTexture.rightAnchor.target = 
				param.bgTexture.topAnchor.target = 
				param.bgTexture.bottomAnchor.target = param.bgContainer;
			param.bgTexture.leftAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.left;
			param.bgTexture.rightAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.right;
			param.bgTexture.topAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.top;
			param.bgTexture.bottomAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.bottom;
			this.Done();
		}
	}

	/// <summary>
	/// 背景拡張命令：ＵＶ.
	/// </summary>
	public class StoryCommand_GraphBackgroundUV : StoryCommandTask
	{
		public override CommandType cmdType { get { return CommandType.Graph; } }

		public StoryCommand_GraphBackgroundUV(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			float x = param.cmd.GetParam<float>(0, float.TryParse);
			float y = param.cmd.GetParam<float>(1, float.TryParse);
			float w = param.cmd.GetParam<float>(2, float.TryParse);
			float h = param.cmd.GetParam<float>(3, float.TryParse);

			// Arguments are x, y, width and height in UV units; for example 0.25,0,0.5,1 shows the
			// middle half of the image across its width.
			param.bgTexture.uvRect = new Rect(x, y, w, h);
			this.Done();
		}
	}

	/// <summary>
	/// 背景拡張命令：激震タイル用トゥイーンにも対応したタスク.
	/// </summary>
	public class StoryCommand_GraphBackgroundQuake : StoryCommandGraphQuakeTweenTask
	{
		public StoryCommand_GraphBackgroundQuake(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// The background's anchors are released first, because the shake moves the background
			// texture object itself.
			param.bgTexture.leftAnchor.target =
				param.bgTexture.rightAnchor.target =
				param.bgTexture.topAnchor.target =
				param.bgTexture.bottomAnchor.target =
				(Transform)null;

			// Tweens go straight on the background texture object with no wrapper; arguments are
			// preset 0 and amplitude 1 and 2.
			var tween = this.InitializeTween(param, false, param.bgTexture.cachedGameObject, (StoryTweenQuakeX twnX, StoryTweenQuakeY twnY) =>
			{
				var preset = param.cmd.GetParam<int>(0, int.TryParse);
				var curves = param.commonData.GetQuakeTweenCurve(preset);

				twnX.animationCurve = curves.curvesX;
				twnX.duration = curves.durationX;
				twnY.animationCurve = curves.curvesY;
				twnY.duration = curves.durationY;
				twnX.steeperCurves = twnY.steeperCurves = true;
				twnX.method = twnY.method = curves.method;
				twnX.style = twnY.style = curves.style;

				var baseFrom = twnX.cachedTransform.localPosition;
				var addX = param.cmd.GetParam<float>(1, float.TryParse);
				var addY = param.cmd.GetParam<float>(2, float.TryParse);

				twnX.ResetToBeginning();
				twnY.ResetToBeginning();
				twnX.from = baseFrom.x;
				twnY.from = baseFrom.y;
				twnX.to = baseFrom.x + addX;
				twnY.to = baseFrom.y + addY;
				twnX.steeperCurves = true;
				twnY.steeperCurves = true;

				twnX.onFinished.Clear();
				twnY.onFinished.Clear();
				twnX.style = twnX.style == 0 ? UITweener.Style.Loop : twnX.style;
				twnY.style = twnY.style == 0 ? UITweener.Style.Loop : twnY.style; ;

				twnX.PlayForward();
				twnY.PlayForward();

				this.Done();
			});
		}
	}

	/// <summary>
	/// 背景拡張命令：激震を止める.
	/// </summary>
	public class StoryCommand_GraphBackgroundQuakeStop : StoryCommandGraphQuakeTweenTask
	{
		public StoryCommand_GraphBackgroundQuakeStop(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Anchors go back to bgContainer before the shake is stopped.
			param.bgTexture.leftAnchor.target =
				param.bgTexture.rightAnchor.target =
				param.bgTexture.topAnchor.target =
				param.bgTexture.bottomAnchor.target = param.bgContainer;

			var tween = this.InitializeTween(param, false, param.bgTexture.cachedGameObject, (StoryTweenQuakeX twnX, StoryTweenQuakeY twnY) =>
			{
				twnX.style = UITweener.Style.Once;
				twnY.style = UITweener.Style.Once;
				twnX.tweenFactor = 1.0f;
				twnY.tweenFactor = 1.0f;
				twnX.Sample(1.0f, true);
				twnY.Sample(1.0f, true);
				twnX.enabled = false;
				twnY.enabled = false;
				// The background texture returns to local zero; with its anchors restored, the
				// anchor system then controls its rectangle again.
				twnX.cachedTransform.localPosition = Vector3.zero;

				this.Done();
			});
		}
	}

	/// <summary>
	/// 背景拡張命令：激震を徐々に起こす.
	/// </summary>
	public class StoryCommand_GraphBackgroundQuakeFadeIn : StoryCommandGraphQuakeTweenTask
	{
		private FluctuationList<StoryCommandTask> asyncTasks;

		/// <summary>
		/// X軸のタイル格納.
		/// </summary>
		private StoryTweenQuakeX tweenX;

		/// <summary>
		/// Y軸のタイル格納.
		/// </summary>
		private StoryTweenQuakeY tweenY;

		/// <summary>
		/// 更新のたびに進む時間.
		/// </summary>
		private float time;

		/// <summary>
		/// ゴール時間.
		/// </summary>
		private float goalTime;

		/// <summary>
		/// 開始位置格納.
		/// </summary>
		private float goalToX;

		/// <summary>
		/// 開始位置格納.
		/// </summary>
		private float goalToY;

		/// <summary>
		/// X軸で時間毎に移動する量.
		/// </summary>
		private float amountToX;

		/// <summary>
		/// Y軸で時間毎に移動する量.
		/// </summary>
		private float amountToY;

		public StoryCommand_GraphBackgroundQuakeFadeIn(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			this.asyncTasks = param.asyncTasks;
			param.bgTexture.leftAnchor.target =
				param.bgTexture.rightAnchor.target =
				param.bgTexture.topAnchor.target =
				param.bgTexture.bottomAnchor.target =
				(Transform)null;

			// Ramped fade-in shake on the background texture: preset 0, amplitude 1 and 2, ramp
			// time 3.
			var tween = this.InitializeTween(param, false, param.bgTexture.cachedGameObject, (StoryTweenQuakeX twnX, StoryTweenQuakeY twnY) =>
			{
				var preset = param.cmd.GetParam<int>(0, int.TryParse);
				var curves = param.commonData.GetQuakeTweenCurve(preset);

				twnX.animationCurve = curves.curvesX;
				twnX.duration = curves.durationX;
				twnY.animationCurve = curves.curvesY;
				twnY.duration = curves.durationY;
				twnX.steeperCurves = twnY.steeperCurves = true;
				twnX.method = twnY.method = curves.method;
				twnX.style = twnY.style = curves.style;

				var baseFrom = twnX.cachedTransform.localPosition;
				var addX = param.cmd.GetParam<float>(1, float.TryParse);
				var addY = param.cmd.GetParam<float>(2, float.TryParse);
				var targetTime = param.cmd.GetParam<float>(3, float.TryParse);

				this.tweenX = twnX;
				this.tweenY = twnY;
				this.goalToX = baseFrom.x + addX;
				this.goalToY = baseFrom.y + addY;
				this.time = 0.0f;
				this.goalTime = targetTime;
				this.amountToX = 0.0f == targetTime ? 999 : addX / targetTime;
				this.amountToY = 0.0f == targetTime ? 999 : addY / targetTime;

				twnX.ResetToBeginning();
				twnY.ResetToBeginning();
				twnX.from = baseFrom.x;
				twnY.from = baseFrom.y;
				twnX.to = twnX.from;
				twnY.to = twnY.from;
				twnX.steeperCurves = true;
				twnY.steeperCurves = true;

				twnX.onFinished.Clear();
				twnY.onFinished.Clear();
				twnX.style = twnX.style == 0 ? UITweener.Style.Loop : twnX.style;
				twnY.style = twnY.style == 0 ? UITweener.Style.Loop : twnY.style; ;

				twnX.PlayForward();
				twnY.PlayForward();
			});
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public override void Update()
		{
			var deltaTime =
				this.tweenX.ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
			this.time += deltaTime;
			this.tweenX.to += this.amountToX * deltaTime;
			this.tweenY.to += this.amountToY * deltaTime;
			if (this.goalToX < this.tweenX.to)
			{
				this.tweenX.to = this.goalToX;
			}
			if (this.goalToY < this.tweenY.to)
			{
				this.tweenY.to = this.goalToY;
			}

			if (this.goalTime < this.time)
			{
				// 時間まで進んだので終わる.
				this.Close();
			}
		}

		/// <summary>
		/// 強制的に終わらせる.
		/// </summary>
		public override void Close()
		{
			this.tweenX.to = this.goalToX;
			this.tweenY.to = this.goalToY;
			this.asyncTasks.Remove(this);
			this.Done();
			base.Close();
		}
	}

	/// <summary>
	/// 背景拡張命令：激震を徐々に消す.
	/// </summary>
	public class StoryCommand_GraphBackgroundQuakeFadeOut : StoryCommandGraphQuakeTweenTask
	{
		/// <summary>
		/// 背景格納.
		/// </summary>
		private UITexture bgTexture;

		/// <summary>
		/// 背景コンテナ格納.
		/// </summary>
		private Transform bgContainer;

		/// <summary>
		/// X軸のタイル格納.
		/// </summary>
		private StoryTweenQuakeX tweenX;

		/// <summary>
		/// Y軸のタイル格納.
		/// </summary>
		private StoryTweenQuakeY tweenY;

		/// <summary>
		/// 更新のたびに進む時間.
		/// </summary>
		private float time;

		/// <summary>
		/// ゴール時間.
		/// </summary>
		private float goalTime;

		/// <summary>
		/// 開始位置格納.
		/// </summary>
		private float goalToX;

		/// <summary>
		/// 開始位置格納.
		/// </summary>
		private float goalToY;

		/// <summary>
		/// X軸で時間毎に移動する量.
		/// </summary>
		private float amountToX;

		/// <summary>
		/// Y軸で時間毎に移動する量.
		/// </summary>
		private float amountToY;

		public StoryCommand_GraphBackgroundQuakeFadeOut(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Kept for Close, which aims the background anchors at bgContainer again after the
			// shake ends.
			this.bgTexture = param.bgTexture;
			this.bgContainer = param.bgContainer;

			// Argument 0 is the shrink time for the background shake.
			var tween = this.InitializeTween(param, false, param.bgTexture.cachedGameObject, (StoryTweenQuakeX twnX, StoryTweenQuakeY twnY) =>
			{
				var targetTime = param.cmd.GetParam<float>(0, float.TryParse);

				this.tweenX = twnX;
				this.tweenY = twnY;
				this.goalToX = 0.0f;
				this.goalToY = 0.0f;
				this.time = 0.0f;
				this.goalTime = targetTime;
				this.amountToX = 0.0f == targetTime ? 999 : twnX.to / targetTime;
				this.amountToY = 0.0f == targetTime ? -99 : twnY.to / targetTime;

				twnX.ResetToBeginning();
				twnY.ResetToBeginning();
				twnX.from = 0.0f;
				twnY.from = 0.0f;
				twnX.steeperCurves = true;
				twnY.steeperCurves = true;

				twnX.onFinished.Clear();
				twnY.onFinished.Clear();
				twnX.style = twnX.style == 0 ? UITweener.Style.Loop : twnX.style;
				twnY.style = twnY.style == 0 ? UITweener.Style.Loop : twnY.style; ;

				twnX.PlayForward();
				twnY.PlayForward();
			});
		}

		/// <summary>
		/// 更新.
		/// </summary>
		public override void Update()
		{
			var deltaTime =
				this.tweenX.ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
			this.time += deltaTime;
			this.tweenX.to -= this.amountToX * deltaTime;
			this.tweenY.to -= this.amountToY * deltaTime;
			if (this.tweenX.to < this.goalToX)
			{
				this.tweenX.to = this.goalToX;
			}
			if (this.tweenY.to < this.goalToY)
			{
				this.tweenY.to = this.goalToY;
			}

			if (this.goalTime < this.time)
			{
				this.Close();
			}
		}

		/// <summary>
		/// 強制的に終わらせる.
		/// </summary>
		public override void Close()
		{
			this.bgTexture.leftAnchor.target =
				this.bgTexture.rightAnchor.target =
				this.bgTexture.topAnchor.target =
				this.bgTexture.bottomAnchor.target = this.bgContainer;
			this.tweenX.style = UITweener.Style.Once;
			this.tweenY.style = UITweener.Style.Once;
			this.tweenX.tweenFactor = 1.0f;
			this.tweenY.tweenFactor = 1.0f;
			this.tweenX.Sample(1.0f, true);
			this.tweenY.Sample(1.0f, true);
			this.tweenX.enabled = false;
			this.tweenY.enabled = false;
			this.tweenX.transform.localPosition = Vector3.zero;
			EventDelegate.Execute(this.tweenX.onFinished);
			EventDelegate.Execute(this.tweenY.onFinished);
			this.Done();
			base.Close();
		}
	}

	/// <summary>
	/// パーティクル拡張命令：ロード.
	/// </summary>
	public class StoryCommand_Particle : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Particle; }
		}

		public StoryCommand_Particle(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Loads a particle prefab as a coroutine; the script waits until it is placed.
			param.mono.StartCoroutine(this.LoadParticle(param));
		}

		private IEnumerator LoadParticle(CommandTaskParameter param)
		{
			// Argument 1 is the handle and argument 0 the prefab path, read before the first
			// yield.
			var handleName = param.cmd.GetParam(1);
			// もう存在している場合はスルー.
			if (param.storyObjects.ContainsKey(handleName))
			{
				this.Done();
				yield break;
			}

			var filePath = param.cmd.GetParam(0);
			var fileName = Path.GetFileName(filePath);

			GameObject prefab = null;
			// prefab stays null if the callback never assigns it, and then the command finishes
			// without an object.
			yield return param.mono.StartCoroutine(AssetsManager.instance.LoadResourceFromCacheAsync<GameObject>(filePath, (GameObject asset) => {
				prefab = asset;
			}));
			if (null == prefab)
			{
				// 読めなかったらフェードさせながらやめる.
				this.Done();
				yield break;
			}

			// The prefab is copied, so the loaded asset itself is never placed in the scene.
			var go = UnityEngine.Object.Instantiate(prefab) as GameObject;
			go.transform.SetParent(param.stage.transform);
			go.transform.localPosition = Vector3.zero;
			go.transform.localEulerAngles = Vector3.zero;
			go.transform.localScale = Vector3.one;
			go.name = fileName;

			// Raises renderers below PARTICLE_DEPTH up to it and leaves higher ones alone; one at
			// PARTICLE_DEPTH - 5 becomes PARTICLE_DEPTH, one at PARTICLE_DEPTH + 2 stays.
			foreach (var renderer in go.GetComponentsInChildren<Renderer>())
			{
				if (StoryCommandDefines.PARTICLE_DEPTH <= renderer.sortingOrder)
				{ continue; }
				renderer.sortingOrder = StoryCommandDefines.PARTICLE_DEPTH;
			}
			// Registered under the handle so later particle commands can find it; Cleanup destroys
			// it.
			param.storyObjects.Add(handleName, go);

			this.Done();
		}
	}

	/// <summary>
	/// パーティクル拡張命令：深度変更.
	/// </summary>
	public class StoryCommand_ParticleDepth : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Particle; }
		}

		public StoryCommand_ParticleDepth(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}
			// Argument 1 is the depth offset from PARTICLE_DEPTH.
			var depth = param.cmd.GetParam<int>(1, int.TryParse);
			foreach (var renderer in go.GetComponentsInChildren<Renderer>())
			{
				// Every renderer, children included, gets the same order, so orders set between
				// renderers in the prefab are flattened.
				renderer.sortingOrder= depth + StoryCommandDefines.PARTICLE_DEPTH;
			}
			this.Done();
		}
	}


	/// <summary>
	/// パーティクル拡張命令：位置変更.
	/// </summary>
	public class StoryCommand_ParticlePos : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Particle; }
		}

		public StoryCommand_ParticlePos(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			var xRate = param.cmd.GetParam<float>(1, float.TryParse);
			var yRate = param.cmd.GetParam<float>(2, float.TryParse);

			// Same conversion as the image position command: ratios through CalcScreenPos and a
			// raw z from argument 3.
			var newPos = CalcScreenPos(param.uiRoot, xRate, yRate);
			newPos.z = param.cmd.GetParam<float>(3, float.TryParse);
			go.transform.localPosition = newPos;

			this.Done();
		}
	}

	/// <summary>
	/// パーティクル拡張命令：回転.
	/// </summary>
	public class StoryCommand_ParticleRot : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Particle; }
		}

		public StoryCommand_ParticleRot(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			var xRate = param.cmd.GetParam<float>(1, float.TryParse);
			var yRate = param.cmd.GetParam<float>(2, float.TryParse);
			var zRate = param.cmd.GetParam<float>(3, float.TryParse);

			// Arguments 1 to 3 are absolute local Euler angles.
			go.transform.localEulerAngles = new Vector3(xRate, yRate, zRate);

			this.Done();
		}
	}

	/// <summary>
	/// パーティクル拡張命令：色変更.
	/// </summary>
	public class StoryCommand_ParticleColor : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Particle; }
		}

		public StoryCommand_ParticleColor(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			// The handle may be a path: the first segment is the stored handle and the rest are
			// child names, as in "fx/Sparks/Core".
			var handleNames = handleName.Split('/');
			if (handleNames.Length <= 0)
			{
				this.Done();
				return;
			}
			var parentHandleName = handleNames[0];

			GameObject parentGo = null;
			if (!param.storyObjects.TryGetValue(parentHandleName, out parentGo) || null == parentGo)
			{
				this.Done();
				return;
			}

			var r = param.cmd.GetParam<float>(1, float.TryParse);
			var g = param.cmd.GetParam<float>(2, float.TryParse);
			var b = param.cmd.GetParam<float>(3, float.TryParse);

			Transform parent = parentGo.transform;
			// Walks one level per segment by exact name. A segment with no matching child leaves
			// the current level in place and the next name is searched under it.
			for (var i = 1; i < handleNames.Length; ++i)
			{
				var name = handleNames[i];
				var childCount = parent.childCount;
				for (var j = 0; j < childCount; ++j)
				{
					var child = parent.GetChild(j);
					// Among children with the same name, the first by index wins.
					if (child.name != name)
					{ continue; }
					parent = child;
					break;
				}
			}

			// Only the ParticleSystem on the final transform is changed, not those of its
			// children.
			var particle = parent.GetComponent<ParticleSystem>();
			if (null != particle)
			{
				// Arguments 1 to 3 are the new RGB; the existing start alpha is kept.
				particle.startColor = new Color(r, g, b, particle.startColor.a);
			}
			this.Done();
		}
	}

	/// <summary>
	/// パーティクル拡張命令：色変更.
	/// </summary>
	public class StoryCommand_ParticleColorAll : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Particle; }
		}

		public StoryCommand_ParticleColorAll(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			var r = param.cmd.GetParam<float>(1, float.TryParse);
			var g = param.cmd.GetParam<float>(2, float.TryParse);
			var b = param.cmd.GetParam<float>(3, float.TryParse);

			// Passing true includes inactive children, so systems switched off now also get the
			// colour for when they are enabled.
			var particles = go.GetComponentsInChildren<ParticleSystem>(true);
			foreach (var particle in particles)
			{
				particle.startColor = new Color(r, g, b, particle.startColor.a);
			}
			this.Done();
		}
	}

	/// <summary>
	/// パーティクル拡張命令：削除.
	/// </summary>
	public class StoryCommand_ParticleRemove : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Particle; }
		}

		public StoryCommand_ParticleRemove(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			// The handle is dropped before Destroy; the object disappears at the end of the frame.
			param.storyObjects.Remove(handleName);
			UnityEngine.Object.Destroy(go);

			this.Done();
		}
	}

	/// <summary>
	/// 画像拡張命令：タイル用トゥイーンにも対応したタスク.
	/// </summary>
	public class StoryCommandParticleTweenTask : StoryCommandTask
	{
		public override CommandType cmdType
		{
			get { return CommandType.Particle; }
		}

		/// <summary>
		/// トゥイーン格納.
		/// </summary>
		private UITweener tween;

		public StoryCommandParticleTweenTask(CommandTaskParameter param) : base(param)
		{ }

		/// <summary>
		/// トゥイーン初期化.
		/// </summary>
		protected TTween InitializeTween<TTween> (CommandTaskParameter param, string handleName, Action<TTween> callback) where TTween : UITweener
		{
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return null;
			}

			var twn = go.GetOrAddComponent<TTween>();
			this.tween = twn;
			if (null == twn)
			{
				this.Done();
				return null;
			}
			// Disabled before the callback so a running particle tween stops while it is
			// reconfigured; settings-only callbacks leave it off.
			twn.enabled = false;
			if (null != callback) { callback(twn); }

			// 上から同期.
			if (this.isDone) { return twn; }
			if (twn.style != UITweener.Style.Once)
			{
				// スタイル変えちゃダメ.
				this.Done();
			}
			else if (twn.enabled && (param.syncState & SyncState.ASync) != 0)
			{
				// 非同期の場合.
				twn.onFinished.Add(new EventDelegate(() =>
				{
					param.asyncTasks.Remove(this);
				}));
				param.asyncTasks.Add(this);
				this.Done();
			}
			return twn;
		}

		public override void Close ()
		{
			// Forced sync: jump to the tween's end value, then mark done.
			this.tween.tweenFactor = 1.0f;
			base.Close();
		}
	}

	/// <summary>
	/// パーティクル拡張命令：位置タイル.
	/// </summary>
	public class StoryCommand_ParticleTweenPosition : StoryCommandParticleTweenTask
	{
		public StoryCommand_ParticleTweenPosition(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenPosition twn) =>
			{
				if (twn.enabled)
				{
					EventDelegate.Execute(twn.onFinished);
					twn.enabled = false;
				}

				// Starts from the particle object's current position so moves chain.
				var from = twn.cachedTransform.localPosition;
				twn.ResetToBeginning();
				twn.from = from;

				var xRate = param.cmd.GetParam<float>(1, float.TryParse);
				var yRate = param.cmd.GetParam<float>(2, float.TryParse);
				// Arguments 1 to 3 are ratios and z, argument 4 the duration and argument 5 the
				// steeper flag, as for images.
				var to = CalcScreenPos(param.uiRoot, xRate, yRate);
				to.z = param.cmd.GetParam<float>(3, float.TryParse);

				var duration = param.cmd.GetParam<float>(4, float.TryParse);
				var steeperCurves = param.cmd.GetParam<bool>(5, bool.TryParse);

				twn.duration = duration;
				twn.to = to;
				twn.steeperCurves = steeperCurves;

				twn.onFinished.Clear();
				twn.onFinished.Add(new EventDelegate(() =>
				{
					this.Done();
				}));

				twn.PlayForward();
			});
		}
	}

	/// <summary>
	/// パーティクル拡張命令：カーブ相対位置タイル再生方法.
	/// </summary>
	public class StoryCommand_ParticleTweenPositionPlayStyle : StoryCommandParticleTweenTask
	{
		public StoryCommand_ParticleTweenPositionPlayStyle(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenPosition twn) =>
			{
				// Sets the play style of the particle object's position tween.
				twn.style = (UITweener.Style)param.cmd.GetParam<int>(1, int.TryParse);

				this.Done();
			});
		}
	}

	/// <summary>
	/// パーティクル拡張命令：カーブ相対位置タイル再生メソッド.
	/// </summary>
	public class StoryCommand_ParticleTweenPositionMethod : StoryCommandParticleTweenTask
	{
		public StoryCommand_ParticleTweenPositionMethod(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenPosition twn) =>
			{
				// Sets the easing method of the particle object's position tween.
				twn.method = (UITweener.Method)param.cmd.GetParam<int>(1, int.TryParse);

				this.Done();
			});
		}
	}

	/// <summary>
	/// パーティクル拡張命令：カーブ相対位置タイルプリセット適用.
	/// </summary>
	public class StoryCommand_ParticleTweenPositionPreset : StoryCommandParticleTweenTask
	{
		public StoryCommand_ParticleTweenPositionPreset(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenPosition twn) =>
			{
				var presetIndex = param.cmd.GetParam<int>(1, int.TryParse);
				// Applies a common-data preset to the particle position tween.
				var preset = param.commonData.GetTweenCurve(presetIndex);
				twn.animationCurve = preset.curves;
				twn.steeperCurves = preset.isSteeper;
				twn.method = preset.method;
				twn.style = preset.style;
				this.Done();
			});
		}
	}

	/// <summary>
	/// パーティクル拡張命令：回転.
	/// </summary>
	public class StoryCommand_ParticleTweenRotation : StoryCommandParticleTweenTask
	{
		public StoryCommand_ParticleTweenRotation(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenRotation twn) =>
			{
				if (twn.enabled)
				{
					EventDelegate.Execute(twn.onFinished);
					twn.enabled = false;
				}
				// Starts from the current Euler angles; the tween lerps them like the image
				// rotation.
				var from = twn.cachedTransform.localEulerAngles;
				twn.ResetToBeginning();
				twn.from = from;

				var xRate = param.cmd.GetParam<float>(1, float.TryParse);
				var yRate = param.cmd.GetParam<float>(2, float.TryParse);
				var zRate = param.cmd.GetParam<float>(3, float.TryParse);

				var duration = param.cmd.GetParam<float>(4, float.TryParse);
				var steeperCurves = param.cmd.GetParam<bool>(5, bool.TryParse);
				twn.duration = duration;
				twn.steeperCurves = steeperCurves;
				twn.to = new Vector3(xRate, yRate, zRate);

				twn.onFinished.Clear();
				twn.onFinished.Add(new EventDelegate(() =>
				{
					this.Done();
				}));

				twn.PlayForward();
			});
		}
	}

	/// <summary>
	/// パーティクル拡張命令：カーブ相対回転再生方法.
	/// </summary>
	public class StoryCommand_ParticleTweenRotationPlayStyle : StoryCommandParticleTweenTask
	{
		public StoryCommand_ParticleTweenRotationPlayStyle(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenRotation twn) =>
			{
				// Sets the play style of the particle object's rotation tween.
				twn.style = (UITweener.Style)param.cmd.GetParam<int>(1, int.TryParse);

				this.Done();
			});
		}
	}

	/// <summary>
	/// パーティクル拡張命令：カーブ相対回転再生メソッド.
	/// </summary>
	public class StoryCommand_ParticleTweenRotationMethod : StoryCommandParticleTweenTask
	{
		public StoryCommand_ParticleTweenRotationMethod(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenRotation twn) =>
			{
				// Sets the easing method of the particle object's rotation tween.
				twn.method = (UITweener.Method)param.cmd.GetParam<int>(1, int.TryParse);

				this.Done();
			});
		}
	}

	/// <summary>
	/// パーティクル拡張命令：カーブ相対回転プリセット適用.
	/// </summary>
	public class StoryCommand_ParticleTweenRotationPreset : StoryCommandParticleTweenTask
	{
		public StoryCommand_ParticleTweenRotationPreset(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			var tween = this.InitializeTween(param, handleName, (TweenRotation twn) =>
			{
				var presetIndex = param.cmd.GetParam<int>(1, int.TryParse);
				// Applies a common-data preset to the particle rotation tween.
				var preset = param.commonData.GetTweenCurve(presetIndex);
				twn.animationCurve = preset.curves;
				twn.steeperCurves = preset.isSteeper;
				twn.method = preset.method;
				twn.style = preset.style;
				this.Done();
			});
		}
	}

	/// <summary>
	/// 全体拡張命令：非同期グラフィック.
	/// </summary>
	public class StoryCommand_AsyncGraph : StoryCommandTask
	{
		public StoryCommand_AsyncGraph(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Only changes the flag and finishes; tween commands started after this read it.
			param.syncState |= SyncState.ASyncGraph;
			this.Done();
		}
	}

	/// <summary>
	/// 全体拡張命令：同期グラフィック.
	/// </summary>
	public class StoryCommand_SyncGraph : StoryCommandTask
	{
		private FluctuationList<StoryCommandTask> m_AsyncTasks;
		public StoryCommand_SyncGraph(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Clears the flag so later tweens wait again. The task lists itself so Execute updates
			// it each frame through the async list as well as while current.
			param.syncState &= ~SyncState.ASyncGraph;
			m_AsyncTasks = param.asyncTasks;
			param.asyncTasks.Add(this);
			// Argument 0 selects the mode: 1 forces every async task to finish now, 2 finishes
			// this command at once, any other value waits.
			var handleName = param.cmd.GetParam<int>(0, int.TryParse);

			switch (handleName)
			{
				case 1:
					// 強制終了.
					param.asyncTasks.ForEach((task) =>
					{
						// ForEach first flushes this task's own queued add, so Close also reaches
						// this task and its base Close marks it done; the script moves on next
						// frame.
						task.Close();
					});
					break;
				case 2:
					// 終了.
					this.Done();
					break;
				default:
					break;
			}
		}

		public override void Update()
		{
			if (null == m_AsyncTasks)
			{
				// 同期命令がないのに同期しようとしているならなにもしない.
				this.Done();
				return;
			}

			// Waits while any Graph-type task remains in the async list, including items queued
			// this frame.
			if (m_AsyncTasks.Find(task => (task.cmdType == CommandType.Graph)))
			{ return; }
			// This task reports System, so Find never counts it. The removal is queued until the
			// next ForEach, and Done lets the launcher advance.
			m_AsyncTasks.Remove(this);
			this.Done();
		}
	}

	/// <summary>
	/// 全体拡張命令：非同期フェード.
	/// </summary>
	public class StoryCommand_AsyncFade : StoryCommandTask
	{
		public StoryCommand_AsyncFade(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Sets only the fade bit. The single-tween bases test the whole ASync mask, so graph
			// and particle tweens also become async while it is set.
			param.syncState |= SyncState.ASyncFade;
			this.Done();
		}
	}

	/// <summary>
	/// 全体拡張命令：同期フェード.
	/// </summary>
	public class StoryCommand_SyncFade : StoryCommandTask
	{
		private FluctuationList<StoryCommandTask> m_AsyncTasks;
		public StoryCommand_SyncFade(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Same flow as the graph sync, but for the fade category.
			param.syncState &= ~SyncState.ASyncFade;
			m_AsyncTasks = param.asyncTasks;
			param.asyncTasks.Add(this);
			var handleName = param.cmd.GetParam<int>(0, int.TryParse);

			switch (handleName)
			{
				case 1:
					// 強制終了.
					param.asyncTasks.ForEach((task) =>
					{
						task.Close();
					});
					break;
				case 2:
					// 終了.
					this.Done();
					break;
				default:
					break;
			}
		}

		public override void Update()
		{
			if (null == m_AsyncTasks)
			{
				// 同期命令がないのに同期しようとしているならなにもしない.
				this.Done();
				return;
			}

			// Waits while any Fade-category task, including one queued this frame, is still
			// listed.
			if (m_AsyncTasks.Find(task => (task.cmdType == CommandType.Fade)))
			{ return; }
			m_AsyncTasks.Remove(this);
			this.Done();
		}
	}

	/// <summary>
	/// 全体拡張命令：非同期パーティクル.
	/// </summary>
	public class StoryCommand_AsyncParticle : StoryCommandTask
	{
		public StoryCommand_AsyncParticle(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Sets only the particle bit.
			param.syncState |= SyncState.ASyncParticle;
			this.Done();
		}
	}

	/// <summary>
	/// 全体拡張命令：同期パーティクル.
	/// </summary>
	public class StoryCommand_SyncParticle : StoryCommandTask
	{
		private FluctuationList<StoryCommandTask> m_AsyncTasks;
		public StoryCommand_SyncParticle(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Same flow as the graph sync, but for the particle category.
			param.syncState &= ~SyncState.ASyncParticle;
			m_AsyncTasks = param.asyncTasks;
			param.asyncTasks.Add(this);
			var handleName = param.cmd.GetParam<int>(0, int.TryParse);

			switch (handleName)
			{
				case 1:
					// 強制終了.
					param.asyncTasks.ForEach((task) =>
					{
						task.Close();
					});
					break;
				case 2:
					// 終了.
					this.Done();
					break;
				default:
					break;
			}
		}

		public override void Update()
		{
			if (null == m_AsyncTasks)
			{
				// 同期命令がないのに同期しようとしているならなにもしない.
				this.Done();
				return;
			}

			// Waits while any Particle-category task is still listed.
			if (m_AsyncTasks.Find(task => (task.cmdType == CommandType.Particle)))
			{ return; }
			m_AsyncTasks.Remove(this);
			this.Done();
		}
	}

	/// <summary>
	/// 全体拡張命令：非同期処理.
	/// </summary>
	public class StoryCommand_Async : StoryCommandTask
	{
		public StoryCommand_Async(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}
			// Sets all three category bits at once.
			param.syncState |= SyncState.ASync;
			this.Done();
		}
	}

	/// <summary>
	/// 全体拡張命令：同期処理.
	/// </summary>
	public class StoryCommand_Sync : StoryCommandTask
	{
		private FluctuationList<StoryCommandTask> m_AsyncTasks;
		public StoryCommand_Sync(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Clears all three bits and waits for every async task, whatever its category.
			param.syncState &= ~SyncState.ASync;
			m_AsyncTasks = param.asyncTasks;
			param.asyncTasks.Add(this);
			var handleName = param.cmd.GetParam<int>(0, int.TryParse);
			
			switch (handleName)
			{
				case 1:
					// 強制終了.
					param.asyncTasks.ForEach((task) =>
					{
						task.Close();
					});
					break;
				case 2:
					// 終了.
					this.Done();
					break;
				default:
					break;
			}
		}

		public override void Update()
		{
			if (null == m_AsyncTasks)
			{
				// 同期命令がないのに同期しようとしているならなにもしない.
				this.Done();
				return;
			}

			// 非同期処理が一つ以上あるときは待つ.
			if (1 < m_AsyncTasks.count) { return; }
			// count includes this task, so it waits until it is the only entry: with itself and 2
			// others count is 3, and it goes on at 1.
			m_AsyncTasks.Remove(this);
			this.Done();
		}
	}


	/// <summary>
	/// GraphAll：激活.
	/// </summary>
	public class StoryCommand_Active : StoryCommandTask
	{
		public StoryCommand_Active(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			// Shows the handled object, which may be one of the built-in ':' scene parts.
			go.SetActive(true);
			this.Done();
		}
	}

	/// <summary>
	/// GraphAll：不活性.
	/// </summary>
	public class StoryCommand_Deactive : StoryCommandTask
	{
		public StoryCommand_Deactive(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var handleName = param.cmd.GetParam(0);
			GameObject go = null;
			if (!param.storyObjects.TryGetValue(handleName, out go) || null == go)
			{
				this.Done();
				return;
			}

			// Hides the object; its tweens and components stay in place.
			go.SetActive(false);
			this.Done();
		}
	}

	/// <summary>
	/// 全体拡張命令：スクリーン初期化.
	/// </summary>
	public class StoryCommand_CameraBackgroundOrthoSize : StoryCommandTask
	{
		public StoryCommand_CameraBackgroundOrthoSize(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var size = param.cmd.GetParam<float>(0, float.TryParse);

			// Argument 0 sets the background camera's orthographic size; 0 leaves it unchanged.
			if (0.0f != size)
			{
				param.bgCamera.orthographicSize = size;
			}

			this.Done();
		}
	}

	/// <summary>
	/// 全体拡張命令：スクリーン初期化.
	/// </summary>
	public class StoryCommand_CameraBackgroundOrthoSizeReset : StoryCommandTask
	{
		public StoryCommand_CameraBackgroundOrthoSizeReset(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Size is REFERENCE_ASPECT divided by the screen aspect, for example REFERENCE_ASPECT
			// / 1.78 on 1920x1080. A narrower screen gives a larger size.
			param.bgCamera.orthographicSize = StoryCommandDefines.REFERENCE_ASPECT / ((float)Screen.width / (float)Screen.height);
			this.Done();
		}
	}

	/// <summary>
	/// 全体拡張命令：スクリーン初期化.
	/// </summary>
	public class StoryCommand_CameraForegroundOrthoSize : StoryCommandTask
	{
		public StoryCommand_CameraForegroundOrthoSize(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			var size = param.cmd.GetParam<float>(0, float.TryParse);

			// Argument 0 sets the foreground camera's orthographic size; 0 leaves it unchanged.
			if (0.0f != size)
			{
				param.fgCamera.orthographicSize = size;
			}

			this.Done();
		}
	}

	/// <summary>
	/// 全体拡張命令：スクリーン初期化.
	/// </summary>
	public class StoryCommand_CameraForegroundOrthoSizeReset : StoryCommandTask
	{
		public StoryCommand_CameraForegroundOrthoSizeReset(CommandTaskParameter param) : base(param)
		{
			if (param.IsInvalid())
			{
				this.Done();
				return;
			}

			// Same aspect-based size as the background reset, applied to the foreground camera.
			param.fgCamera.orthographicSize = StoryCommandDefines.REFERENCE_ASPECT / ((float)Screen.width / (float)Screen.height);
			this.Done();
		}
	}

	/// <summary>
	/// コマンドとコマンドを実行するクラスの関連付け.
	/// </summary>
	public StoryCommandLauncher(
		IPageController page,
		MonoBehaviour pageMono,
        GameObject container,
        StoryCommonData data,
        List<StoryCommand> cmds)
    {
        // Both objects exist before the early returns. With a null page or mono, m_Commands stays
        // null, so Execute only updates the empty async list and IsEnd reports true.
        this.m_CommandTaskParameter = new CommandTaskParameter();
		this.m_AsyncCommandTasks = new FluctuationList<StoryCommandTask>();
        if (null == page)
        {
            return;
        }
		if (null == pageMono)
		{
            return;
        }

        // パラメータ引き継ぎ.
        m_CommandTaskParameter.page = page;
		m_CommandTaskParameter.mono = pageMono;

        // 命令リストの定義.
        CMD_ACTION_LIST = new Dictionary<StoryCommandDefines.Cmd, Type>();
		// Builds the id to task type table. Null entries are skipped and the first entry for a
		// duplicate id is kept.
		foreach (var cmdEntry in StoryCommandDefines.CMD_LIST)
        {
			if (null == cmdEntry.Value)
            {
                continue;
            }
			if (CMD_ACTION_LIST.ContainsKey(cmdEntry.Value.cmd))
            {
                continue;
            }
			CMD_ACTION_LIST.Add(cmdEntry.Value.cmd, cmdEntry.Value.task);
        }

        // 初期化.
        this.m_CommandSeek = 0;
        // The caller's list is stored by reference, not copied, so the script reads it live.
        this.m_Commands = cmds;
		this.m_CommandTaskParameter.syncState = default(SyncState);
		// A fresh async list is shared by the launcher and every task through the parameter; it
		// replaces the one made above.
		this.m_CommandTaskParameter.asyncTasks = this.m_AsyncCommandTasks = new FluctuationList<StoryCommandTask>();
		this.m_CommandTaskParameter.atlasObjects = new Dictionary<string, UIAtlas>();

		// コンテナ.
		this.m_CommandTaskParameter.bgContainer = TALDAREN.Utility.FindComponentAll<Transform>(container, "StoryBGCamera");
		this.m_CommandTaskParameter.fgContainer = TALDAREN.Utility.FindComponentAll<Transform>(container, "StoryFGContainer");
		this.m_CommandTaskParameter.skipBtnBgSprite = TALDAREN.Utility.FindComponentAll<UISprite>(container, "StorySkipButtunSprite");
		this.m_CommandTaskParameter.skipScreen = TALDAREN.Utility.FindComponentAll<UIWidget>(container, "StorySkipScreen");
		this.m_CommandTaskParameter.msgBgSprite = TALDAREN.Utility.FindComponentAll<UISprite>(container, "StoryMseeageSprite");
		this.m_CommandTaskParameter.msgLabel = TALDAREN.Utility.FindComponentAll<UILabel>(container, "StoryMessageLabel");
		this.m_CommandTaskParameter.bgTexture = TALDAREN.Utility.FindComponentAll<UITexture>(container, "StoryBGTexture");
		this.m_CommandTaskParameter.fadeSprite = TALDAREN.Utility.FindComponentAll<UISprite>(container, "StoryFadeSprite");
		this.m_CommandTaskParameter.stage = TALDAREN.Utility.FindComponentAll<Transform>(container, "StoryStage");
		this.m_CommandTaskParameter.bgCamera = TALDAREN.Utility.FindComponentAll<Camera>(container, "StoryBGCamera");
		this.m_CommandTaskParameter.fgCamera = TALDAREN.Utility.FindComponentAll<Camera>(container, "StoryFGCamera");
		// The UIRoot comes from the object tagged "UIRoot"; CalcScreenPos uses its manual height.
		this.m_CommandTaskParameter.uiRoot = GameObject.FindGameObjectWithTag("UIRoot").GetComponent<UIRoot>();
		this.m_CommandTaskParameter.commonData = data;
		var gradationTop = TALDAREN.Utility.FindComponentAll<UISprite>(container, "StoryGradation_01TopSprite");
		var overlapTop = TALDAREN.Utility.FindComponentAll<UISprite>(container, "StoryOverlap_01TopSprite");
		var gradationBottom = TALDAREN.Utility.FindComponentAll<UISprite>(container, "StoryGradation_01BottomSprite");
		var overlapBottom = TALDAREN.Utility.FindComponentAll<UISprite>(container, "StoryOverlap_01BottomSprite");

		// The message background starts hidden through its tween, with no callback.
		if (null != this.m_CommandTaskParameter.msgBgSprite)
		{
			StoryCommand_MsgBackgroundHide.Hide(this.m_CommandTaskParameter.msgBgSprite, null);
		}
		if (null != this.m_CommandTaskParameter.msgLabel)
		{
			// The label is played toward its shown state, and its text is cleared just below.
			StoryCommand_MsgShow.Show(this.m_CommandTaskParameter.msgLabel, null);
		}
        // 標準メッセージクリア.
		if (null != this.m_CommandTaskParameter.msgLabel)
		{
			this.m_CommandTaskParameter.msgLabel.text = string.Empty;
		}
		// スキップボタン周りの初期化.
		if (null != this.m_CommandTaskParameter.skipBtnBgSprite)
		{
			// The skip button is shown and the skip screen hidden at the start of each script.
			this.m_CommandTaskParameter.skipBtnBgSprite.cachedGameObject.SetActive(true);
		}
		if (null != this.m_CommandTaskParameter.skipScreen)
		{
			this.m_CommandTaskParameter.skipScreen.cachedGameObject.SetActive(false);
		}
		// フェードの初期化.
		if (null != this.m_CommandTaskParameter.fadeSprite)
		{
			// Old tweens are removed at once, not at the end of the frame, so the
			// GetOrAddComponent calls in later commands create fresh ones. The fade then starts
			// transparent black.
			StoryCommandLauncher.RemoveTween(this.m_CommandTaskParameter.fadeSprite);
			this.m_CommandTaskParameter.fadeSprite.color = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		}

		// 背景周りの初期化.
		if (null != this.m_CommandTaskParameter.bgTexture)
		{
			// The background gets white tint, anchors on bgContainer, default UV and default
			// offsets; StoryCommand_GraphBackgroundAnchorInit restores the same anchor state.
			StoryCommandLauncher.RemoveTween(this.m_CommandTaskParameter.bgTexture);
			this.m_CommandTaskParameter.bgTexture.color = Color.white;
			this.m_CommandTaskParameter.bgTexture.leftAnchor.target =
				this.m_CommandTaskParameter.bgTexture.rightAnchor.target =
				this.m_CommandTaskParameter.bgTexture.topAnchor.target =
				this.m_CommandTaskParameter.bgTexture.bottomAnchor.target = this.m_CommandTaskParameter.bgContainer;
			this.m_CommandTaskParameter.bgTexture.uvRect = StoryCommandDefines.TEXTURE_BG_UV;
			this.m_CommandTaskParameter.bgTexture.leftAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.left;
			this.m_CommandTaskParameter.bgTexture.rightAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.right;
			this.m_CommandTaskParameter.bgTexture.topAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.top;
			this.m_CommandTaskParameter.bgTexture.bottomAnchor.absolute = StoryCommandDefines.TEXTURE_BG_ANCHOR.bottom;
		}
		if (null != this.m_CommandTaskParameter.bgCamera)
		{
			// Orthographic size uses the same aspect rule as the reset commands; both cameras get
			// their story depths, which Cleanup sets back to 0.
			this.m_CommandTaskParameter.bgCamera.orthographicSize = StoryCommandDefines.REFERENCE_ASPECT / ((float)Screen.width / (float)Screen.height);
			this.m_CommandTaskParameter.bgCamera.depth = StoryCommandDefines.BACKGROUND_CAMERA_DEPTH;
			this.m_CommandTaskParameter.bgCamera.gameObject.SetActive(true);
		}
		if (null != this.m_CommandTaskParameter.fgCamera)
		{
			this.m_CommandTaskParameter.fgCamera.depth = StoryCommandDefines.FOREGROUND_CAMERA_DEPTH;
			this.m_CommandTaskParameter.fgCamera.gameObject.SetActive(true);
		}
		if (null != gradationTop)
		{
			// The four overlay sprites are shown at full white tint for every script.
			gradationTop.cachedGameObject.SetActive(true);
			gradationTop.color = Color.white;
		}
		if (null != overlapTop)
		{
			overlapTop.cachedGameObject.SetActive(true);
			overlapTop.color = Color.white;
		}
		if (null != gradationBottom)
		{
			gradationBottom.cachedGameObject.SetActive(true);
			gradationBottom.color = Color.white;
		}
		if (null != overlapBottom)
		{
			overlapBottom.cachedGameObject.SetActive(true);
			overlapBottom.color = Color.white;
		}

		// Auto mode starts off; only StoryCommand_Pause reads it.
		this.m_CommandTaskParameter.isAuto = false;

		// GameObject反映.
		this.m_CommandTaskParameter.storyObjects = new Dictionary<string, GameObject>();
		// Built-in handles start with ':' so commands can show, hide or tween these parts, and
		// Cleanup skips them so they are never destroyed.
		this.m_CommandTaskParameter.storyObjects.Add(":root", container);
		this.m_CommandTaskParameter.storyObjects.Add(
			":fade", this.m_CommandTaskParameter.fadeSprite.cachedGameObject);
		this.m_CommandTaskParameter.storyObjects.Add(
			":bg-tex", this.m_CommandTaskParameter.bgTexture.cachedGameObject);
		this.m_CommandTaskParameter.storyObjects.Add(
			":bg-msg", this.m_CommandTaskParameter.msgBgSprite.cachedGameObject);
		this.m_CommandTaskParameter.storyObjects.Add(
			":bg-skip", this.m_CommandTaskParameter.skipBtnBgSprite.cachedGameObject);
		this.m_CommandTaskParameter.storyObjects.Add(
			":skip-screen", this.m_CommandTaskParameter.skipScreen.cachedGameObject);
		this.m_CommandTaskParameter.storyObjects.Add(
			":stage", this.m_CommandTaskParameter.stage.gameObject);
		this.m_CommandTaskParameter.storyObjects.Add(
			":gradation-top", gradationTop.cachedGameObject);
		this.m_CommandTaskParameter.storyObjects.Add(
			":overlap-top", overlapTop.cachedGameObject);
		this.m_CommandTaskParameter.storyObjects.Add(
			":gradation-bottom", gradationBottom.cachedGameObject);
		this.m_CommandTaskParameter.storyObjects.Add(
			":overlap-bottom", overlapBottom.cachedGameObject);
    }

    /// <summary>
    /// 毎フレーム毎に実行する処理.
	/// 原則始まったらそのまま終わるまで実行する.
    /// </summary>
    public void Execute()
    {
		// 非同期処理実行.
		m_AsyncCommandTasks.ForEach((task) =>
		{
			// Every async task gets Update once per frame before the script advances, so a task
			// that finishes here is already gone from the list, as Sync commands see it, after the
			// next flush.
			task.Update();
		});
		
        // 空の時は何もしない.
        if (null == this.m_Commands)
        { return; }

        // 注目している命令が実行完了していれば次の命令へ.
        if (null != this.m_NowCommandTask && this.m_NowCommandTask.isDone)
        {
            // The finished current task is dropped and the seek moves to the following command.
            ++this.m_CommandSeek;
            this.m_NowCommandTask = null;
        }
		// Past the end nothing is launched, but the async tasks above still got their updates this
		// frame.
		if (this.m_Commands.Count <= this.m_CommandSeek)
        {
			return;
		}

		// 命令クラスがない場合は次の命令へ.
        while (null == this.m_NowCommandTask && this.m_CommandSeek < this.m_Commands.Count)
        {
			// Each pass scans forward to the next non-null command with a registered task type and
			// leaves param.cmd on it. If none is found, the scan ends at Count and commandTask
			// stays null.
			Type commandTask = null;
			for (; this.m_CommandSeek < this.m_Commands.Count; ++this.m_CommandSeek)
			{
				var cmd = this.m_Commands[this.m_CommandSeek];
				if (null == cmd)
				{ continue; }

				this.m_CommandTaskParameter.cmd = cmd;

				if (CMD_ACTION_LIST.TryGetValue(cmd.id, out commandTask))
				{ break; }
			}
			if (null != this.m_CommandTaskParameter.cmd)
			{
				// The SYSTEM_FIN check runs on the command the scan stopped at.
				switch (this.m_CommandTaskParameter.cmd.id)
				{
					case StoryCommandDefines.Cmd.SYSTEM_FIN:
						// Moving the seek to the end finishes the script. continue re-tests the
						// loop, which then exits.
						this.m_CommandSeek = this.m_Commands.Count;
						continue;
					default:
						break;
				}
			}

			// Creating the task runs the command at once, because each task does its work in its
			// constructor.
			this.m_NowCommandTask = this.InstanceTask(commandTask, this.m_CommandTaskParameter);
			// A failed creation, or no type found, skips this command; after a fruitless scan this
			// pushes the seek to Count + 1, which IsEnd still reports as finished.
			if (null == this.m_NowCommandTask)
			{
                // 次の要素へ.
                ++this.m_CommandSeek;
            }


			// 初回しか実行しない場合があるのでその場で終わらせたものはすぐにリセット.
			if (null != this.m_NowCommandTask && this.m_NowCommandTask.isDone)
			{
				// Tasks already done after construction are skipped in the same call. A run such
				// as Msg, SoundSE, WaitTap executes the first two at once, and WaitTap becomes the
				// current task.
				++this.m_CommandSeek;
				this.m_NowCommandTask = null;
			}
        }
		if (null == this.m_NowCommandTask)
		{ return; }

        // コマンドを実行する.
        this.m_NowCommandTask.Update();
    }

    /// <summary>
    /// アンドゥ.
    /// </summary>
    public void Undo()
    {
        if (null == this.m_NowCommandTask)
        { return; }
        // Passes only to the current task; the base Undo does nothing and no task class here
        // overrides it.
        this.m_NowCommandTask.Undo();
    }

	/// <summary>
    /// スキップ.
    /// </summary>
    public void Skip()
    {
        // 空の時は何もしない.
        if (null == this.m_Commands)
        { return; }
        // Skipping past the end of the script does nothing.
        if (this.m_Commands.Count <= this.m_CommandSeek)
        { return; }

		// 冗長化のために注目しているタスクがある場合は実行ちゃう.
		if (null != this.m_NowCommandTask)
		{
			// The current task is marked done and dropped. Async tasks keep running, and tweens
			// the current task started keep playing.
			this.m_NowCommandTask.Done();
			this.m_NowCommandTask = null;
		}

		// スキップ命令を探してインデックスをつめる.
		for (var i = this.m_CommandSeek; i < this.m_Commands.Count; ++i)
		{
			// Moves the seek to the first SYSTEM_SKIP at or after the current index, so the next
			// Execute launches that command. If there is none, the index stays and the next
			// Execute builds a new task for the same command.
			var cmd = this.m_Commands[i];
			if (null == cmd)
			{ continue; }
			if (cmd.id != StoryCommandDefines.Cmd.SYSTEM_SKIP)
			{ continue; }
			this.m_CommandSeek = i;
			break;
		}
    }

	/// <summary>
	/// クリーンアップ.
	/// </summary>
	public void Cleanup()
	{
		// Takes the script's resources down: the common data is unloaded, cameras go back to depth
		// 0, background shake components and texture go, and loaded objects and atlases are
		// destroyed.
		var bgCommonData = this.m_CommandTaskParameter.commonData;

		// bgコマンドデータ解放
		if (null != bgCommonData)
		{
			AssetsManager.instance.Unload (bgCommonData);
		}

		// カメラの深さを最小化
		if (null != this.m_CommandTaskParameter.bgCamera)
		{
			this.m_CommandTaskParameter.bgCamera.depth = 0.0f;
		}
		if (null != this.m_CommandTaskParameter.fgCamera)
		{
			this.m_CommandTaskParameter.fgCamera.depth = 0.0f;
		}
		if (null != this.m_CommandTaskParameter.bgTexture)
		{
			// Removes the shake components a background quake may have added, so a later script
			// starts without them.
			UnityEngine.Object.Destroy(this.m_CommandTaskParameter.bgTexture.GetComponent<StoryTweenQuakeX>());
			UnityEngine.Object.Destroy(this.m_CommandTaskParameter.bgTexture.GetComponent<StoryTweenQuakeY>());

			// The background texture is unloaded, but the UITexture keeps its reference until
			// something assigns a new one.
			var tex = this.m_CommandTaskParameter.bgTexture.mainTexture as Texture;
			if (null != tex)
			{
				AssetsManager.instance.Unload(tex);
			}
		}

		// リソース解放.
		if (null != this.m_CommandTaskParameter.storyObjects)
		{
			foreach (var obj in this.m_CommandTaskParameter.storyObjects)
			{
				// Built-in ':' parts belong to the scene and are kept.
				if (obj.Key.StartsWith(":"))
				{ continue; }

				// Textures from image loads are unloaded; atlas sprites are released further down
				// with their atlas.
				var tex = obj.Value.GetComponent<UITexture>();
				if (null != tex)
				{
					var tex2d = tex.mainTexture as Texture;
					if (null != tex2d)
					{
						AssetsManager.instance.Unload(tex2d);
					}
				}
				// If a quake wrapped the object, the ':stand' wrapper is destroyed and takes the
				// object with it.
				var parent = obj.Value.transform.parent;
				if (null != parent && parent.name == ":stand")
				{
					UnityEngine.Object.Destroy(parent.gameObject);
				}
				else
				{
					UnityEngine.Object.Destroy(obj.Value);
				}
			}
			this.m_CommandTaskParameter.storyObjects.Clear();
		}
		if (null != this.m_CommandTaskParameter.atlasObjects)
		{
			foreach (var obj in this.m_CommandTaskParameter.atlasObjects)
			{
				// The atlas path leaves the asset cache and the instantiated copy is destroyed.
				AssetsManager.instance.RemoveCache(obj.Key);
				UnityEngine.Object.Destroy(obj.Value.gameObject);

				// スプライトの参照を一つ打ち切る
				obj.Value.spriteMaterial = null;
			}
			// Cleared so a second Cleanup finds nothing to release.
			this.m_CommandTaskParameter.atlasObjects.Clear();
		}
		// Lets Unity drop assets nothing refers to any more; this runs as an asynchronous
		// operation.
		Resources.UnloadUnusedAssets();
	}

    /// <summary>
    /// 押されたボタンを渡す.
    /// </summary>
    public void ClickButton(string name)
    {
        if (null == this.m_NowCommandTask)
        {
            return;
        }
        // Clicks reach only the current task; async tasks never receive them.
        this.m_NowCommandTask.Click(name);
    }

	/// <summary>
	/// 終わったかどうか.
	/// </summary>
	public bool IsEnd()
	{
		// もし存在しないなら終わりで良い.
		if (null == this.m_Commands)
		{ return true; }
		// Finished when the seek is at or past the end; a seek of Count + 1 after a failed scan
		// also counts as finished.
		return this.m_Commands.Count <= this.m_CommandSeek;
	}

	/// <summary>
	/// 命令クラスのリフレクション.
	/// </summary>
	private StoryCommandTask InstanceTask(Type type, CommandTaskParameter param)
	{
		// Turns a task type into an instance; a null type means the command has no task.
		if (null == type)
		{ return null; }
		try
		{
			// CreateInstance picks the constructor taking a CommandTaskParameter. An exception
			// thrown inside a task constructor is caught below, so that command is skipped instead
			// of stopping the script, and a type that is not a StoryCommandTask gives null.
			return Activator.CreateInstance(type, param) as StoryCommandTask;
		}
		catch(Exception)
		{ }
		return null;
	}

	private static void SetTweenMessageBg(UIWidget msgBg, out TweenPosition twnPos, out TweenColor twnColor)
	{
		// 背景もあるため親スプライトの移動を使う用意.
		twnPos = msgBg.GetOrAddComponent<TweenPosition>();
		// The default anchor offsets are applied and the widget updated at once, so localPosition
		// already holds the anchored spot when from is captured.
		msgBg.leftAnchor.absolute = StoryCommandDefines.MESSAGE_SPRITE_ANCHOR.left;
		msgBg.rightAnchor.absolute = StoryCommandDefines.MESSAGE_SPRITE_ANCHOR.right;
		msgBg.topAnchor.absolute = StoryCommandDefines.MESSAGE_SPRITE_ANCHOR.top;
		msgBg.bottomAnchor.absolute = StoryCommandDefines.MESSAGE_SPRITE_ANCHOR.bottom;
		msgBg.Update();

		twnPos.from = msgBg.transform.localPosition;
		// Hidden position is the anchored spot plus MESSAGE_SPRITE_TWEEN_ADD; playing forward
		// hides and reverse shows.
		twnPos.to = msgBg.transform.localPosition + StoryCommandDefines.MESSAGE_SPRITE_TWEEN_ADD;
		twnPos.duration = StoryCommandDefines.MESSAGE_SPRITE_TWEEN_DURATION;

		// 背景もあるため親スプライトのフェードを使う用意.
		twnColor = msgBg.GetOrAddComponent<TweenColor>();
		// Colour fades between white and clear over the same duration as the move, so both tweens
		// end together.
		twnColor.from = Color.white;
		twnColor.to = Color.clear;
		twnColor.duration = StoryCommandDefines.MESSAGE_SPRITE_TWEEN_DURATION;
	}
	private static void SetTweenMessage(UIWidget msgBg, out TweenPosition twnPos, out TweenColor twnColor)
	{
		// 背景もあるため親スプライトの移動を使う用意.
		twnPos = msgBg.GetOrAddComponent<TweenPosition>();

		// The label starts from a fixed constant position instead of reading its anchors, unlike
		// the background version.
		twnPos.from = StoryCommandDefines.MESSAGE_LABEL_TWEEN_FROM;
		twnPos.to = StoryCommandDefines.MESSAGE_LABEL_TWEEN_FROM + StoryCommandDefines.MESSAGE_SPRITE_TWEEN_ADD;
		twnPos.duration = StoryCommandDefines.MESSAGE_SPRITE_TWEEN_DURATION;

		// 背景もあるため親スプライトのフェードを使う用意.
		twnColor = msgBg.GetOrAddComponent<TweenColor>();
		twnColor.from = Color.white;
		twnColor.to = Color.clear;
		twnColor.duration = StoryCommandDefines.MESSAGE_SPRITE_TWEEN_DURATION;
	}

	private static void SetOrAddTweenCurve(
		UITweener twn, float time, float value, float inTangent, float outTangent)
	{
		if (null == twn)
		{ return; }
		// A missing curve, or one with fewer than two keys, is replaced by a linear 0 to 1 curve
		// before keys are edited.
		if (null == twn.animationCurve || twn.animationCurve.length < 2)
		{
			twn.animationCurve = AnimationCurve.Linear(0.0f, 0.0f, 1.0f, 1.0f);
		}

		for (var i = 0; i < twn.animationCurve.length; ++i) {
			// A key counts as the same only when its time is exactly equal. With a linear curve,
			// adding (0.5, 1.2) inserts a middle key, and a second call at 0.5 replaces it.
			if (time != twn.animationCurve[i].time)
			{
				continue;
			}
			// The old key is removed and a new one added; the loop returns at once, so only the
			// first match changes.
			twn.animationCurve.RemoveKey(i);
			twn.animationCurve.AddKey(new Keyframe(time, value, inTangent, outTangent));
			return;
		}
		twn.animationCurve.AddKey(new Keyframe(time, value, inTangent, outTangent));
	}

	private static void RemoveTween(UIWidget widget)
	{
		if (null == widget)
		{ return; }
		// DestroyImmediate removes the components right away, so GetOrAddComponent calls later in
		// the same frame create fresh tweens; a widget missing one of them is tolerated.
		UnityEngine.Object.DestroyImmediate(widget.GetComponent<TweenPosition>());
		UnityEngine.Object.DestroyImmediate(widget.GetComponent<TweenRotation>());
		UnityEngine.Object.DestroyImmediate(widget.GetComponent<TweenScale>());
		UnityEngine.Object.DestroyImmediate(widget.GetComponent<TweenColor>());
	}

	private static Vector3 CalcScreenPos(UIRoot uiRoot, float xRatio, float yRatio)
	{
		var pos = Vector3.zero;
		if (null == uiRoot)
		{
			return pos;
		}

		// Ratios are scaled to half the UI size. With manualHeight 720 on 1920x1080, ratio is
		// 0.667, so y = 1 gives 360 and x = 1 gives 640 × REFERENCE_ASPECT / 1.78.
		var aspect = (float)Screen.width / (float)Screen.height;
		var ratio = (float)uiRoot.manualHeight / (float)Screen.height; // ウィンドウ高.
		pos.x = xRatio * ((float)Screen.width * ratio * 0.5f) * 
			(StoryCommandDefines.REFERENCE_ASPECT / aspect);

		// y uses only the UI height, so -1 to 1 spans bottom to top regardless of screen aspect.
		pos.y = yRatio * ((float)Screen.height * ratio * 0.5f);
		return pos;
	}

	/// <summary>
	/// Calls to this empty method are removed by the compiler unless DEBUG is defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	private static void Log(string log)
	{
	}
}
