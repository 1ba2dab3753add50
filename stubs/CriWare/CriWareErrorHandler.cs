// Stand-in for CRIWARE's CriWareErrorHandler component (no CRI library, so no errors to catch).
using UnityEngine;

public class CriWareErrorHandler : MonoBehaviour
{
}
