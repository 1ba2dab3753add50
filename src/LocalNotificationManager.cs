/*
 * Schedules, cancels and clears local notifications through one persistent instance that forwards
 * each call to the Android implementation. Awake keeps only the first instance. Start initializes
 * the implementation and clears notifications, and clearing runs again whenever the app resumes.
 * Scheduling is skipped while notificateEnabled is false.
 */
using UnityEngine;

public class LocalNotificationManager : MonoBehaviour
{
    public static LocalNotificationManager instance = null;
    public bool notificateEnabled
    {
        get;
        set;
    }

    Implement impl;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            notificateEnabled = true;
            impl = new AndroidLocalNotificationImpl();
            DontDestroyOnLoad(this);
        }
        else
        {
            // Only the duplicate component is removed, not its GameObject.
            Destroy(this);
        }
    }

    void Start()
    {
        Init();
        ClearAllLocalNotifications();
    }
    void OnApplicationPause(bool paused)
    {
        if (!paused)
        {
            ClearAllLocalNotifications();
        }
    }

    void Update()
    {
        // The Android implementation returns false, so this clearing step does not run each frame.
        if (impl.IsNotificationExist())
        {
            impl.ClearRecievedLocalNotifications();
        }
    }

    public void Init()
    {
        impl.Init();
    }

    public void ClearAllLocalNotifications()
    {
        impl.ClearAllLocalNotifications();
    }
    /// <summary>
    /// 通知を予約する
    /// </summary>
    /// <param name="id">通知に割り当てるID</param>
    /// <param name="message">メッセージ</param>
    /// <param name="at">通知日時</param>
    public void Notificate(int id, string message, System.DateTime at)
    {
        if (notificateEnabled)
        {
            impl.Notificate(id, message, at);
        }
    }

    /// <summary>
    /// 一定時間後に通知を予約する
    /// </summary>
    /// <param name="id">通知に割り当てるID</param>
    /// <param name="message">メッセージ</param>
    /// <param name="secAfter">指定した時刻（秒）後に設定</param>
    public void Notificate(int id, string message, double secAfter)
    {
        if (notificateEnabled)
        {
            // Converts the delay to a local time, e.g. 3600 seconds at 10:00 gives 11:00.
            System.DateTime at = System.DateTime.Now.AddSeconds(secAfter);
            impl.Notificate(id, message, at);
        }
    }


    /// <summary>
    /// Not gated by notificateEnabled, so cancelling works even while scheduling is off.
    /// </summary>
    public void Cancel(int id)
    {
        impl.CancelLocalNotification(id);
    }



    /// <summary>
    /// Base with no-op defaults, so a platform implementation overrides only the calls it supports.
    /// </summary>
    class Implement
    {
        public virtual void Init() { }
        public virtual void ClearAllLocalNotifications() { }
        public virtual void ClearRecievedLocalNotifications() { }
        public virtual void CancelLocalNotification(int id) { }
        public virtual void Notificate(int id, string message, System.DateTime at) { }
        public virtual bool IsNotificationExist() { return false; }
        public virtual void DebugOutput() { }
    }

    class AndroidLocalNotificationImpl : Implement
    {
        /// <summary>
        /// Created only in Init, so Cancel and Notificate need Init to have run first.
        /// </summary>
        AndroidLocalPush androidLocalPush;

        public override void Init()
        {
            androidLocalPush = new AndroidLocalPush();
        }
        public override void ClearAllLocalNotifications()
        {
           // Both clearing methods call GcmRegister.CancelNotification, so they clear the same
           // way.
           GcmRegister.CancelNotification();
        }
        public override void ClearRecievedLocalNotifications()
        {
			GcmRegister.CancelNotification();
        }
        public override void CancelLocalNotification(int id)
        {
            androidLocalPush.Cancel(id);
        }
        public override void Notificate(int id, string message, System.DateTime at)
        {
            androidLocalPush.Send(id, message, at);
        }

        public override bool IsNotificationExist()
        {
			return false;
        }

        public override void DebugOutput()
        {
        }
    }
}
