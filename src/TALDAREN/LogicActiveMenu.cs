/*
 * Holds a replaceable Fsm in a singleton so callers can register a state machine, request its next
 * state and advance it each update.
 */
using UnityEngine;

namespace TALDAREN
{
    public class LogicActiveMenu : Singleton<LogicActiveMenu>
    {
	    protected Fsm fsm = new Fsm();
	    public void RegisterState(Fsm fsm)
	    {
		    this.fsm = fsm;
	    }
	    public void MoveState( int nextState )
	    {
		    fsm.nextState = nextState;
	    }
	    public void UpdateFsm()
	    {
		    fsm.Update();
	    }
    }
}
