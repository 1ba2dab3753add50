/*
 * Turns NGUI ExUIButton presses into click and long-press events for a MonoBehaviour subclass.
 * Each added button gets a ButtonDesc that hooks its onClick and, from the manager's per-frame
 * Update, times how long it is held. At longPressThresholdTime the descriptor fires a start event
 * once, then a long-press event every frame until release, then an end event. Every event passes
 * through an Inner method that drops it while isButtonEnable is false, then reaches the virtual
 * handler a subclass overrides.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TALDAREN
{
    /// <summary>
    /// ボタン管理.
    /// ボタンのステートを管理する.
    /// ボタンのイベントを管理する.
    /// </summary>
    public class TaldarenButtonManager : MonoBehaviour
    {
        #region Inner Calss
        protected class ButtonDesc
        {
            private TaldarenButtonManager parent;
            private float pressTimer = 0.0f;
            private bool isLongPress = false;
            private bool isEndLongPress = false;

            public float longPressThresholdTime = 0.5f;

            private ButtonDesc()
            {
            }

            public ButtonDesc( TaldarenButtonManager parent, ExUIButton exButton )
            {
                // With a null argument the descriptor is left unbound: no parent, no button and no
                // click handler.
                if ( parent == null || exButton == null )
                {
                    return;
                }

                this.parent = parent;
                this.exButton = exButton;
                
                this.pressTimer = 0.0f;
                this.isLongPress = false;
                this.isEndLongPress = false;
                
                SetEvent();
            }

            public ExUIButton exButton { get; private set; }

            public void SetEvent()
            {
                EventDelegate.Set( exButton.onClick, OnClick );
            }

            public void RemoveEvent()
            {
                EventDelegate.Remove( exButton.onClick, OnClick );
            }

            //ExUIButtonクリックイベント
            public void OnClick()
            {
                //カードソートWindowのサブウィンドウボタンの対応用に、クリック中なら有効としておく.
                if ( isLongPress == false && isEndLongPress == false )
                {
                    parent.OnClickInner( exButton );
                }
            }
            
            public void Update()
            {
                // Cleared first, so isEndLongPress is true only from the release frame's Update
                // until the next one.
                isEndLongPress = false;

                if ( exButton.isButtonPressed == true )
                {
                    pressTimer += Time.deltaTime;
                    // Example: with the 0.5 s threshold at 60 fps, about 30 held frames reach it.
                    // That frame fires OnStartLongPressInner and then OnLongPressInner; later held
                    // frames fire only OnLongPressInner.
                    if ( pressTimer >= longPressThresholdTime )
                    {
                        if ( isLongPress == false )
                        {
                            parent.OnStartLongPressInner( exButton );
                            isLongPress = true;
                        }

                        parent.OnLongPressInner( exButton );
                    }
                }
                else
                {
                    // Releasing resets the timer, so each new press is timed from zero.
                    pressTimer = 0.0f;
                    if ( isLongPress == true )
                    {
                        parent.OnEndLongPressInner( exButton );
                        isEndLongPress = true;
                        isLongPress = false;
                    }
                }
            }
        }
        #endregion


        #region Variable
        //汎用.ボタンアクティブ
        public bool isButtonEnable = true;
        
        //ボタンパラメータ配列.
        protected List< ButtonDesc > aButtonDesc = new List<ButtonDesc>();
        #endregion


        #region Member function
        public void AddButton( ExUIButton btn )
        {
            var buttonDesc = new ButtonDesc( this, btn );
            aButtonDesc.Add( buttonDesc );
        }

        public void ClearButton()
        {
            // Only the list is cleared; Update stops polling these buttons.
            aButtonDesc.Clear();
        }

        /// <summary>
        /// Unity calls this once per frame, and it is the only thing advancing each descriptor's
        /// press timer.
        /// </summary>
        void Update()
        {
            foreach ( var buttonDesc in aButtonDesc )
            {
                buttonDesc.Update();
            }
        }

        public void OnClickInner( UIButton uiButton )
        {
            // While disabled, events are dropped but press timing continues. A long press that
            // started while disabled still sets isLongPress and suppresses clicks.
            if ( isButtonEnable == true )
            {
                OnClick( uiButton );
            }
        }

        public void OnStartLongPressInner( UIButton uiButton )
        {
            if ( isButtonEnable == true )
            {
                OnStartLongPress( uiButton );
            }
        }

        public void OnLongPressInner( UIButton uiButton )
        {
            if ( isButtonEnable == true )
            {
                OnLongPress( uiButton );
            }
        }

        public void OnEndLongPressInner( UIButton uiButton )
        {
            if ( isButtonEnable == true )
            {
                OnEndLongPress( uiButton );
            }
        }
        #endregion


        #region Virtual function
        //---------------- Virtual function --------------------
        public virtual void OnClick( UIButton uiButton )
        {
        }

        /// <summary>
        /// The base handlers are empty, so a subclass overrides only the events it needs.
        /// </summary>
        public virtual void OnStartLongPress( UIButton uiButton )
        {
        }

        public virtual void OnLongPress( UIButton uiButton )
        {
        }

        public virtual void OnEndLongPress( UIButton uiButton )
        {
        }
        #endregion
    }
}
