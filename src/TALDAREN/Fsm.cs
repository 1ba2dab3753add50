/*
 * A small state machine keyed by integer ids, driven by calling Update once per frame. Setting
 * nextState only records a request. The next Update switches to it, raises isStateChanged for that
 * single call, and then runs the current state's registered function. State 0 must be registered
 * before the first Update or any read of currentState, because both state numbers start at 0.
 */
using UnityEngine;
using System.Collections.Generic;

namespace TALDAREN
{
    /// <summary>
    /// FSMクラス.
    /// まだまだ、全然汎用化できていないが、勤しむべし.
    /// </summary>
    public class Fsm
    {
        #region Inner class
        public delegate void StateFunction();

        public class StateDesc
        {
            public int id { get; set; }
            public StateFunction function;
        }
        #endregion


        #region Construction & Destruction
        #endregion


        #region Variable
        //ステート配列.
        private Dictionary< string, StateDesc > aState = new Dictionary< string, StateDesc >();
        
        //ステート番号.
        private int currentStateNo = 0;
        /// <summary>
        /// Both numbers start at 0, so the machine begins in state 0 without a switch, and
        /// isStateChanged stays false on the first Update.
        /// </summary>
        private int nextStateNo    = 0;
        #endregion


        #region Accessor
        //ステートの変更のリクエスト要求時.
        public bool	isStateChange	{ get; set; }
        
        //ステートが変わった直後.
        public bool isStateChanged { get; set; }

        //現在のステート.
        public int currentState
        {
            get
            {
                // States are stored under the id's decimal string. Reading an unregistered number
                // throws KeyNotFoundException.
                return this.aState[ this.currentStateNo.ToString() ].id;
            }
        }

        //次のステートへのリクエスト.
        //１フレーム前にリクエストする形となっている。
        //変更するのと、ステート中に遷移させてしまうのは避けたため(はまりやすいように感じたため)
        public int nextState
        {
            set
            {
                this.nextStateNo = value;
                if ( this.nextStateNo != this.currentStateNo )
                {
                    this.isStateChange = true;
                }
            }
            get
            {
                return this.aState[ this.nextStateNo.ToString() ].id;
            }
        }
        #endregion


        #region Member function
        public void RegisterState( int id, StateFunction function )
        {
            StateDesc stateDesc = new StateDesc();
            stateDesc.id        = id;
            stateDesc.function = function;
            
            // Add throws if the same id is registered twice.
            this.aState.Add( id.ToString(), stateDesc );
        }

        //Update関数

        //0フレーム目.
        //ステート変更の「直後」を設定する.
        public void Update()
        {
            //次状態があればその状態に移行.
            if ( this.nextStateNo != this.currentStateNo )
            {
                // Example: in state 1, setting nextState = 2 during a frame leaves state 1
                // running. The next Update switches to 2, sets isStateChanged true and runs state
                // 2's function. The Update after that sets isStateChanged back to false.
                this.currentStateNo   = this.nextStateNo;
                this.isStateChange    = false;

                //1フレームのみステートが変更された直後に「だけ」trueとなる.
                this.isStateChanged = true;
            }
            else
            {
                //1フレームのみステートが変更された直後に「だけ」true.
                this.isStateChanged = false;
            }
            
            //ここから下が状態の処理を記述する場所.
            StateDesc stateDesc = this.aState[ this.currentStateNo.ToString() ];
            // A state registered with a null function is allowed and simply does nothing in
            // Update.
            if ( stateDesc.function != null )
            {
                stateDesc.function();
            }
        }
        #endregion
    }
}
