/*
 * Serializable bundle of animation clips for one motion set. Arm.SetMotionSet hands most of them
 * to ClipChanger. It does not read warp, turn or move.
 */
using UnityEngine;

[System.Serializable]
public class MotionSet {
    public AnimationClip stay = null;
    public AnimationClip run = null;
    public AnimationClip down = null;
    public AnimationClip wakeup = null;
    public AnimationClip damageS = null;
    public AnimationClip damageL = null;
    public AnimationClip damageLL = null;
    public AnimationClip comboA1 = null;
    public AnimationClip comboB1 = null;
    public AnimationClip comboC1 = null;
    public AnimationClip[] stun = null;
    public AnimationClip[] skills = null;
    public AnimationClip[] provocations = null;
    public AnimationClip warp = null;
	public AnimationClip[] turn = null;
	public AnimationClip[] move = null;
}
