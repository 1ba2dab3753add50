/*
 * Wraps a badge sprite child found under a parent and the label child under that sprite, so
 * callers can show or hide the sprite and set the label text.
 */
using UnityEngine;

namespace TALDAREN
{
    public class BadgeContainer
    {
        private GameObject sprite;
        private GameObject label;

        private string currentText;

        public BadgeContainer(GameObject parent)
        {
            sprite = Utility.FindChild(parent, "BadgeSprite");
            label = Utility.FindChild(sprite, "BadgeLabel");
        }

        public void SetActive(bool isActive)
        {
            if(sprite != null)
            {
                sprite.SetActive(isActive);
            }
        }

        public void ChangeLabel(string txt)
        {
            // Remembering the last text skips the NGUIBridge call when the same string is set
            // again; a missing label makes every call do nothing.
            if(label != null && currentText != txt)
            {
                NGUIBridge.ChangeLabel(label, txt);
                currentText = txt;
            }
        }
    }
}
