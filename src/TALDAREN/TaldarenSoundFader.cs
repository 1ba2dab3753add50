using UnityEngine;

namespace TALDAREN
{
	/// <summary>
	/// Fades one playing sound of a sound controller over fadeTime seconds: a fade in raises it
	/// from silence to the volume it had, a fade out lowers it to silence and stops it. The fader
	/// object goes when it is done, or when the sound has stopped.
	/// </summary>
	public class TaldarenSoundFader : MonoBehaviour
	{
		public float fadeTime = 1f;

		private ITaldarenSoundController controller;
		private int handle;
		private bool isFadeout;
		private float fromVolume;
		private float toVolume;
		private float timer;

		public void SetupFadeout(ITaldarenSoundController controller, int handle)
		{
			Setup(controller, handle, true);
		}

		public void SetupFadein(ITaldarenSoundController controller, int handle)
		{
			Setup(controller, handle, false);
		}

		private void Setup(ITaldarenSoundController controller, int handle, bool isFadeout)
		{
			this.controller = controller;
			this.handle = handle;
			this.isFadeout = isFadeout;
			timer = 0f;
			float? volume = controller.Volume(handle);
			float current = volume.HasValue ? volume.Value : 1f;
			fromVolume = isFadeout ? current : 0f;
			toVolume = isFadeout ? 0f : current;
			controller.Volume(handle, fromVolume);
		}

		private void Update()
		{
			if (controller == null || !controller.IsPlaying(handle))
			{
				Destroy(gameObject);
				return;
			}

			timer += Time.unscaledDeltaTime;
			float rate = fadeTime > 0f ? Mathf.Clamp01(timer / fadeTime) : 1f;
			controller.Volume(handle, Mathf.Lerp(fromVolume, toVolume, rate));

			if (rate >= 1f)
			{
				if (isFadeout)
				{
					controller.Stop(handle);
				}
				Destroy(gameObject);
			}
		}
	}
}
