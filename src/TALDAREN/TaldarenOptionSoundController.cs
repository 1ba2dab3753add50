/*
 * Keeps two option checkboxes in step with the sound mute flags. Start sets each checkbox from the
 * current mute state, and the toggle methods write the checkbox state back as mute.
 */
using UnityEngine;

namespace TALDAREN
{
    /// <summary>
    /// サウンドオプション
    /// </summary>
    public class TaldarenOptionSoundController : MonoBehaviour
    {
        private UIToggle bgmToggle;
        private UIToggle voiceSEToggle;

        private void Start()
        {
            bgmToggle = Utility.GetComponentDeep<UIToggle>(gameObject, "BGM_Checkbox");
            if (bgmToggle != null)
            {
                bgmToggle.value = (SoundManager.bgm.mute == false);
            }

            voiceSEToggle = Utility.GetComponentDeep<UIToggle>(gameObject, "VoiceSE_Checkbox");
            if (voiceSEToggle != null)
            {
                // The combined checkbox shows as on only when both SE and voice are unmuted.
                voiceSEToggle.value = (SoundManager.se.mute == false && SoundManager.voice.mute == false);
            }
        }

        void Update()
        {

        }

        /// <summary>
        /// BGM有効、無効を切り替える
        /// </summary>
        public void ToggleBgm()
        {
            if (bgmToggle != null)
            {
                SoundManager.bgm.mute = !bgmToggle.value;
            }
        }

        /// <summary>
        /// 声、SE有効、無効を切り替える
        /// </summary>
        public void ToggleVoiceSE()
        {
            if (voiceSEToggle != null)
            {
                // One checkbox drives both SE and voice, so here they are set to the same mute
                // value.
                SoundManager.se.mute = SoundManager.voice.mute = !voiceSEToggle.value;
            }
        }
    }
}
