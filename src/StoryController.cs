/*
 * SetupCoroutine must finish before Open. It loads and parses the script, creates the page
 * container once, and builds the launcher only on success. While the page is open, Update drives
 * the launcher each frame, and button presses and Undo are passed to it. Finish tears the launcher
 * down and hides the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TALDAREN;

/// <summary>
/// Story page: SetupCoroutine loads a story's script and tween presets and builds the command
/// launcher; Open plays it frame by frame until the script ends, then the page closes and
/// finishEventCallback runs once.
/// </summary>
public class StoryController : PageControllerBase<StoryController>
{
	private const string CONTAINER_PATH = "Prefabs/UI/Story/StoryContainer";
	private const string COMMON_DATA_PATH = "Story/StoryCommonData";
	private const string SCRIPT_PATH = "Story/story_{0}";
	private const string SKIP_BUTTON_NAME = "StorySkipButton";

	public Action finishEventCallback;

	private StoryCommandLauncher launcher;
	private bool isSkippable;

	/// <summary>
	/// Reports false when the script is missing or does not parse; the page is then not ready.
	/// </summary>
	public IEnumerator SetupCoroutine(uint storyID, bool isSkippable, Action<bool> callback)
	{
		this.isSkippable = isSkippable;
		TextAsset script = null;
		yield return StartCoroutine(AssetsManager.instance.LoadResourceFromCacheAsync<TextAsset>(string.Format(SCRIPT_PATH, storyID), (TextAsset asset) => { script = asset; }));
		StoryCommonData commonData = null;
		// The presets are not checked, so a missing StoryCommonData reaches the launcher as null.
		yield return StartCoroutine(AssetsManager.instance.LoadResourceFromCacheAsync<StoryCommonData>(COMMON_DATA_PATH, (StoryCommonData asset) => { commonData = asset; }));

		List<StoryCommand> cmds = null;
		bool isSuccess = script != null && StoryCommandAnalysis.Load(script, out cmds).result == StoryCommandAnalysis.Result.SUCCESS;
		// The container is made once and reused by later setups. It starts hidden, so nothing
		// shows until Open.
		if (isSuccess && pageContainer == null)
		{
			GameObject prefab = AssetsManager.instance.LoadResourceFromCache<GameObject>(CONTAINER_PATH);
			if (prefab != null)
			{
				pageContainer = (GameObject)UnityEngine.Object.Instantiate(prefab);
				NGUIBridge.ChangeParent(NGUIBridge.GetPanel(DepthPanel.Front), pageContainer);
				pageContainer.SetActive(false);
			}
		}
		// Success needs a script that loads and parses and a container. Otherwise no launcher is
		// built and the callback gets false.
		isSuccess = isSuccess && pageContainer != null;
		if (isSuccess)
		{
			launcher = new StoryCommandLauncher(this, this, pageContainer, commonData, cmds);
		}
		if (callback != null)
		{
			callback(isSuccess);
		}
	}

	public override void Open()
	{
		base.Open();
		if (pageContainer != null)
		{
			pageContainer.SetActive(true);
			NGUIBridge.ChangeActive(pageContainer, SKIP_BUTTON_NAME, isSkippable);
		}
	}

	private void Update()
	{
		// Nothing runs before Open, or after Finish, since Finish sets launcher to null.
		if (!isOpen || launcher == null)
		{
			return;
		}
		launcher.Execute();
		if (launcher.IsEnd())
		{
			Finish();
		}
	}

	public override void ClickButton(UIButton uiButton)
	{
		if (launcher == null)
		{
			return;
		}
		// Skip is matched by the button object's name, and every other name goes to the launcher.
		if (uiButton.name == SKIP_BUTTON_NAME)
		{
			launcher.Skip();
			return;
		}
		launcher.ClickButton(uiButton.name);
	}

	public override void Undo()
	{
		if (launcher != null)
		{
			launcher.Undo();
		}
	}

	private void Finish()
	{
		// Cleanup runs before the page closes, and nulling launcher stops Update from driving it
		// at once.
		launcher.Cleanup();
		launcher = null;
		Close();
		if (pageContainer != null)
		{
			pageContainer.SetActive(false);
		}
		// The field is cleared before the call, so the callback runs once and may set a new one
		// for a following story without losing it.
		Action callback = finishEventCallback;
		finishEventCallback = null;
		if (callback != null)
		{
			callback();
		}
	}
}
