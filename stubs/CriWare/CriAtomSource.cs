// Stand-in for CRI ADX2's CriAtomSource component: plays no sound, keeps its settings and records the cues it plays.
using System.Collections.Generic;
using UnityEngine;

public class CriAtomSource : MonoBehaviour
{
	public enum Status
	{
		Stop,
		Prep,
		Playing,
		PlayEnd,
		Error,
	}

	/// <summary>Every cue id played by any source, in order.</summary>
	public static readonly List<int> playedCues = new List<int>();

	private static uint nextPlaybackId = 1;

	public string cueSheet;
	public float volume = 1f;
	public bool loop;
	public bool use3dPositioning = true;
	public float pan3dAngle;
	public float pan3dDistance;

	private bool paused;

	public Status status { get; private set; }

	public CriAtomExPlayback Play(int cueId)
	{
		playedCues.Add(cueId);
		paused = false;
		status = Status.Playing;
		return new CriAtomExPlayback(nextPlaybackId++);
	}

	public void Stop()
	{
		paused = false;
		status = Status.Stop;
	}

	public void Pause(bool sw)
	{
		paused = sw;
	}

	public bool IsPaused()
	{
		return paused;
	}

	private void Update()
	{
		// With no sound data a one-shot cue has no length: it ends on the frame after it started.
		if (status == Status.Playing && !loop && !paused) {
			status = Status.PlayEnd;
		}
	}
}
