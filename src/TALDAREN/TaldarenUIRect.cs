/*
 * A UIRect whose overrides do nothing: SetRect and alpha writes are ignored, alpha always reads 1,
 * and anchor and start hooks are empty.
 */
using UnityEngine;

namespace TALDAREN
{
    public class TaldarenUIRect : UIRect
    {
        //---------------- Virtual function --------------------
        public override void SetRect( float x, float y, float width, float height )
        {
        }

        /// <summary>
        /// frameID is ignored, so the final alpha is always fully opaque whatever the parents are.
        /// </summary>
        public override float CalculateFinalAlpha( int frameID )
        {
            return 1.0f;
        }

        protected override void OnAnchor()
        {
        }

        //---------------- property --------------------

        protected override void OnStart()
        {
        }


        public override float alpha
        {
            set
            {
            }
            get
            {
                return 1.0f;
            }
        }

        /// <summary>
        /// Both corner properties return null rather than an array, so code reading them must
        /// handle null.
        /// </summary>
        public override Vector3[] localCorners
        {
            get
            {
                return null;
            }
        }

        public override Vector3[] worldCorners
        {
            get
            {
                return null;
            }
        }
    }
}
