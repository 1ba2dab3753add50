using UnityEngine;

/// <summary>
/// バトル UI の経験値ゲージ
/// </summary>
public class BattleExpGage : MonoBehaviour
{
}
