/*
 * Keeps one global instance that maps sound names to configured clips and hands playback to
 * BattleSEPlayer, as a sound effect or a voice depending on the clip's channel. The lookup table
 * is built in Start from clips. SETryPlay takes the listener position from BattleSceneCtrl and
 * does nothing when the scene controller or listener is missing.
 */
using UnityEngine;
using System.Collections.Generic;

public class SEEventGlobalReciver : MonoBehaviour
{
    public static SEEventGlobalReciver instance = null;

    private Dictionary<string, SEEventReciver.Clip> seNameDict;
    public SEEventReciver.Clip[] clips;

    private void Awake ()
	{
		if (instance == null) {
			instance = this;
		} else {
			// Destroy(this) removes only this component, leaving its GameObject in place.
			Destroy (this);
		}
	}

    void Start()
    {
        //seName-seDataDictionaryの作成
        seNameDict = new Dictionary<string, SEEventReciver.Clip>();
        foreach (SEEventReciver.Clip clip in clips)
        {
            // Dictionary.Add throws on a repeated name, so every clip name must be unique.
            seNameDict.Add(clip.name, clip);
        }
    }

    //SE再生メソッド
    public void SEPlay(string seName, Vector3 sourcePos, Vector3 listnerPos)
    {
        // Unknown names are ignored, and so are clips on channels other than SE and Voice.
        if (seNameDict.ContainsKey(seName))
        {
            SEEventReciver.Clip clip = seNameDict[seName];
            if (clip.channel == SEEventReciver.Channel.SE)
            {
                BattleSEPlayer.instance.SEPlay(clip.se, sourcePos, listnerPos);
            }
            if (clip.channel == SEEventReciver.Channel.Voice)
            {
                BattleSEPlayer.instance.VoicePlay(clip.se, sourcePos, listnerPos);
            }
        }
        else
        {
        }
    }

    public void SETryPlay(string seName, Vector3 sourcePos)
    {
        if(null == BattleSceneCtrl.instance)
        {
            return;
        }
        if(null == BattleSceneCtrl.instance.soundListenerTransform)
        {
            return;
        }

        // The listener is whatever transform ChangeCamView last assigned, so sounds are placed
        // relative to the followed player.
        SEPlay(seName, sourcePos, BattleSceneCtrl.instance.soundListenerTransform.position);
    }
}
