/*
 * Abstract base holding the header box and main text label of message detail panels.
 */
using UnityEngine;

public abstract class BrisanixMessageContainerSectionLeaderDetail : MonoBehaviour
{
    public BrisanixMessageContainerHeaderInDetail headerBox;
    public UILabel mainTextLabel;

    protected BrisanixMessageContainerSectionLeaderDetail()
    {
    }
}
