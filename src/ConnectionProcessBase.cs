/*
 * Base for Unity singleton components that run one tracked request at a time. openSendPacket
 * stores a closure that resends the request and then sends it once, and later opens return without
 * sending until closeSendPacket clears the slot. It also offers coroutine-delayed actions, plus a
 * delay counted from the time recordCurrentTime saved.
 */
using System;
using System.Collections;
using UnityEngine;

public class ConnectionProcessBase<T> : TALDAREN.SingletonMonoBehaviour<T> where T: MonoBehaviour
{
	System.Action  _retrySendPacket;
	protected System.Action retrySendPacket
	{
		get { return _retrySendPacket; }
		private set { _retrySendPacket = value; }
	}
	long ticksRecord;

	public void GameStoreHandleRequestError(AsyncRequestError err, System.Action closeCallback = null)
	{
		if(closeCallback!=null)
		{
			closeCallback();
		}
	}

	public void openSendPacket<RequestType>(RequestType request, Action<RequestType> sendFunc) where RequestType : class
	{
		if (retrySendPacket != null)
		{
			return;
		}
		retrySendPacket = () =>
		{
			sendFunc(request);
		};
		sendFunc(request);
	}
	public void closeSendPacket()
	{
		retrySendPacket = null;
	}
	public bool isOpenSendPacket()
	{
		return (retrySendPacket != null);
	}
	protected void startDelayExec(float sec,System.Action action)
  {
  StartCoroutine(waitSeconds(sec,action));
  }
  IEnumerator waitSeconds(float sec, Action action)
  {
  yield return new WaitForSeconds(sec);
  action();
  }
  protected void recordCurrentTime()
  {
  ticksRecord = System.DateTime.Now.Ticks;
  }
  protected void startRecordDelayExec(float sec,System.Action action)
  {
  System.TimeSpan current = new System.TimeSpan(System.DateTime.Now.Ticks-ticksRecord);
  // Elapsed time is subtracted from the delay: if 0.3 s passed since recordCurrentTime, a 1 s
  // request waits 0.7 s, and if 1.2 s passed, the action runs at once.
  float wait = sec- (float)current.TotalSeconds;
  if(wait <=0)
  {
  action();
  }
  else
  {
  startDelayExec(wait, action);
  }
  }
}
