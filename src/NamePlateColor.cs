/*
 * Hides a name plate's background and arrow images on Awake, and shows them with sprites chosen by
 * a 1-based index when ChangeNamePlateColor is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class NamePlateColor : MonoBehaviour
{

    void Awake()
    {
        this.namePlate = base.transform.FindChild("Panel/NameBackground").GetComponent<Image>();
        this.arrowImage = base.transform.FindChild("Panel/Arrow").GetComponent<Image>();

        this.namePlate.enabled = false;
        this.arrowImage.enabled = false;
    }

    public Sprite[] colors;

    public Sprite[] arrows;

    private Image namePlate;

    private Image arrowImage;

    /// <summary>
    /// The index is 1-based: index 1 uses colors[0] and arrows[0]. Values below 1 or above an
    /// array's length throw IndexOutOfRangeException.
    /// </summary>
    public void ChangeNamePlateColor(int index)
    {
        if (this.namePlate != null)
        {
            this.namePlate.enabled = true;
            this.namePlate.sprite = this.colors[index - 1];
        }

        if (this.arrowImage != null)
        {

            this.arrowImage.enabled = true;
            this.arrowImage.sprite = this.arrows[index - 1];
        }
    }

}
