/*
 * Plays sound effects and voices. When a battle is running it uses position-based playback through
 * BattleSEPlayer, and otherwise it uses the global sound manager. Clips set in the inspector map a
 * name to a sound number and channel, and names not found are passed on to SEEventGlobalReciver.
 */
using UnityEngine;
using System.Collections.Generic;

public class SEEventReciver : MonoBehaviour
{
    public Clip[] clips;
    public string suffix;

    public enum Channel
    {
        SE = 0,
        Voice = 1,
    }

    [System.Serializable]
    public class Clip
    {
        public int se;
        public Channel channel;
        public string name;
    }


    /// <summary>
    /// Built in Start; when several clips share a name, the first one wins.
    /// </summary>
    private Dictionary<string, Clip> seNameDict;
    // Use this for initialization
    void Start()
    {
        seNameDict = new Dictionary<string, Clip>();
        foreach (var clip in clips)
        {
            if (seNameDict.ContainsKey(clip.name) == false)
            {
                seNameDict.Add(clip.name, clip);
            }
        }
    }

    void SEPlay(int seNo)
    {
        // Inside a battle, the sound plays only after the battle scene has started, and nothing
        // plays before that. Outside a battle, it plays at once through the sound manager.
        if (null != BattleSceneCtrl.instance)
        {
            // バトルシーンが開始しないとSEが再生されない
            if (BattleSceneCtrl.instance.battleSceneStart == true)
            {
                BattleSEPlayer.instance.SETryPlay(seNo, this.transform.position);
            }
        }
        else
        {
            BrisanixSoundManager.se.Play((Brisanix.SE)seNo);
        }
    }

    protected virtual void VoicePlay(int no)
    {
        if (null != BattleSceneCtrl.instance)
        {
            BattleSEPlayer.instance.VoiceTryPlay(no, this.transform.position);
        }
        else
        {
            BrisanixSoundManager.voice.Play((Brisanix.VOICE)no);
        }
    }

    public void SEPlayStr(string seName)
    {
        // The suffix is added before lookup, so with suffix "_f" a request for "hit" looks up
        // "hit_f". The global receiver also gets the suffixed name.
        seName += this.suffix;
        if (this.seNameDict.ContainsKey(seName))
        {
            Clip clip = this.seNameDict[seName];
            if (clip.channel == Channel.SE)
            {
                if (null != BattleSEPlayer.instance)
                {
                    BattleSEPlayer.instance.SEPlay(clip.se, this.transform.position);
                }
                else
                {
                    BrisanixSoundManager.se.Play((Brisanix.SE)clip.se);
                }
            }
            if (clip.channel == Channel.Voice)
            {
                if (null != BattleSEPlayer.instance)
                {
                    BattleSEPlayer.instance.VoicePlay(clip.se, this.transform.position);
                }
                else
                {
                    BrisanixSoundManager.voice.Play((Brisanix.VOICE)clip.se);
                }
            }
        }
        else {
            SEEventGlobalReciver.instance.SETryPlay(seName, this.transform.position);
        }
    }

}
