/*
 * Supplies shared task state: Start clears isDone, Update does nothing, and nextProcess holds
 * whatever the subclass assigns.
 */
using UnityEngine;

public class EditFloorTaskBase : IEditFloorTask
{
	protected bool _isDone;
	protected EditFloorMode _nextProcess;
	
	public bool isDone
	{
		get { return _isDone;        }
		set { _isDone = value;        }
	} 

	public EditFloorMode nextProcess
	{
		get { return _nextProcess;        }
		set { _nextProcess = value;        }
	} 

	virtual public void Start()
	{
		isDone = false;
	}
	 
	virtual public void Update()
	{
	}
}
