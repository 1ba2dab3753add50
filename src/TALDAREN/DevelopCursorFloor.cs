/*
 * Keeps a floor selection cursor over the floor chosen in DevelopFloorController. When the
 * selection changes, it shows the cursor's renderers, places four arrows at the edges of a fixed
 * 16 by 16 area with cell size 2, and scales the quad to match. Each frame it follows the selected
 * floor's position, shows the grid quad only while a floor is selected, and hides the renderers
 * once after deselection.
 */
using UnityEngine;

namespace TALDAREN
{
    public class DevelopCursorFloor : SingletonMonoBehaviour<DevelopCursorFloor>
    {
        Renderer[] renderers;
        public Transform[] arrows;
        public Transform quad;

        /// <summary>
        /// Floor the cursor currently shows; it is compared with the controller's selection to
        /// detect a change.
        /// </summary>
        private DevelopFloor activeUnit;
        /// <summary>
        /// Instance id of the floor shown last frame, or 0. It lets the renderers be hidden only on
        /// the frame after a deselection.
        /// </summary>
        private int beforeInstanceID;
        public GameObject gridQuad;

        void Start()
        {
            renderers = GetComponentsInChildren<Renderer>();
        }

        [SerializeField]
        private GameObject quadPlane_develop;   // アイテムをハイライトさせるため

        // Update is called once per frame
        void Update()
        {
            if (SingletonMonoBehaviour<DevelopFloorController>.instance.selected != null)
            {
                // The layout is rebuilt only when a different floor is selected. Because the size
                // is fixed, the rebuild mainly turns the renderers and arrows back on.
                if (activeUnit == null || activeUnit != SingletonMonoBehaviour<DevelopFloorController>.instance.selected)
                {
                    activeUnit = SingletonMonoBehaviour<DevelopFloorController>.instance.selected;

                    foreach (Renderer r in renderers)
                    {
                        r.enabled = true;
                    }

                    // The area is fixed at 16 cells of size 2, so the arrows sit 16 × 0.5 × 2 = 16
                    // units from the centre and the quad spans 32 by 32.
                    int sizeX = 16;
                    int sizeY = 16;
                    float GridSize = 2;

                    foreach (Transform t in arrows)
                    {
                        t.gameObject.SetActive(true);
                    }

                    arrows[0].localPosition = new Vector3(sizeX * 0.5f, 0, 0) * GridSize;
                    arrows[0].eulerAngles = new Vector3(0, 0, 0);
                    arrows[1].localPosition = new Vector3(-sizeX * 0.5f, 0, 0) * GridSize;
                    arrows[1].eulerAngles = new Vector3(0, 180.0f, 0);
                    arrows[2].localPosition = new Vector3(0, 0, sizeY * 0.5f) * GridSize;
                    arrows[2].eulerAngles = new Vector3(0, -90, 0);
                    arrows[3].localPosition = new Vector3(0, 0, -sizeY * 0.5f) * GridSize;
                    arrows[3].eulerAngles = new Vector3(0, 90, 0);

                    quad.localScale = new Vector3(sizeX, 1, sizeY) * GridSize;
                }

                // The position follows the selection every frame, even when the selection has not
                // changed.
                transform.position = SingletonMonoBehaviour<DevelopFloorController>.instance.selected.transform.position;
            }
            else if (activeUnit != null)
            {
                activeUnit = null;
            }

            if (activeUnit == null)
            {
                // Renderers are turned off once, on the first frame with no selection after a
                // floor was shown.
                if (beforeInstanceID != 0)
                {
                    foreach (Renderer r in renderers)
                    {
                        r.enabled = false;
                    }
                }
                beforeInstanceID = 0;
            }
            else
            {
                beforeInstanceID = activeUnit.GetInstanceID();
            }

            // The grid quad is visible exactly while a floor is selected.
            if (activeUnit != null)
            {
                gridQuad.SetActive(true);
            }
            else
            {
                gridQuad.SetActive(false);
            }
        }

        // アイテムの色を変更する
        public void ChangeColor(Color color)
        {
            // Sets the material's main colour directly, whereas DevelopCursor tints through
            // _TintColor.
            quadPlane_develop.GetComponent<Renderer>().material.color = color;
        }

        /// <summary>
        /// Forgets the selected floor and hides the grid quad. The next Update that finds a
        /// selection rebuilds the cursor.
        /// </summary>
        public void Clear()
        {
            beforeInstanceID = 0;
            activeUnit = null;

            if (activeUnit == null)
            {
                if (beforeInstanceID != 0)
                {
                    foreach (Renderer r in renderers)
                    {
                        r.enabled = false;
                    }
                }
                beforeInstanceID = 0;

                gridQuad.SetActive(false);
            }
            else
            {
                beforeInstanceID = activeUnit.GetInstanceID();
            }
        }
    }
}
