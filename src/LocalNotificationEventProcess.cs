/*
 * Books and cancels local notifications through LocalNotificationManager, with one id number per
 * kind and subject. Each booking method works out how many seconds from now the event falls, using
 * the clock, unit timers or player data. The shared helper drops the booking when that delay is
 * not positive, when the manager is missing, or when the player's setting for the kind is off.
 * Cancel methods rebuild the same id number from kind and subject and pass it to the manager.
 */
using TALDAREN;
using TALDAREN.Logic;
using Worker;

/// <summary>
/// Turns game events into local notifications: it books a notification for the moment an event
/// will happen (a building finished, the shield gone...) and cancels it when the event is called
/// off. Each kind is booked only while the player's setting for it is on.
/// </summary>
public class LocalNotificationEventProcess
{
	// Setting numbers of BrisanixLogicPlayerData.LocalNotificationSettings; they also make the
	// notification ids (kind * IdRange + unit or research id).
	private const int KindBuildAndUpgrade = 2;
	private const int KindForging = 3;
	private const int KindEnhancersResearch = 4;
	private const int KindSpellCreated = 5;
	private const int KindLongTimeLeaving = 7;
	private const int KindShieldExpire = 8;
	private const int KindOrbRestore = 9;
	/// <summary>
	/// Example: kind 2 for unit 345 gives id 20000345. Ids stay distinct while unit and research
	/// ids stay below ten million.
	/// </summary>
	private const int IdRange = 10000000;

	/// <summary>起動しない日数がこれを超えたら通知する</summary>
	private const double LongTimeLeavingSec = 3 * 24 * 60 * 60;

	private static LocalNotificationEventProcess m_instance;
	public static LocalNotificationEventProcess instance
	{
		get
		{
			// Created lazily on first access and kept from then on.
			if (m_instance == null)
			{
				m_instance = new LocalNotificationEventProcess();
			}
			return m_instance;
		}
	}

	public void NotificateBuildCompleted(LogicUnit unit)
	{
		// The delay is the unit's remaining timer at the current clock time.
		NotificateBuildCompleted(unit, (double)unit.GetRemainTime(Clock.instance.GetTime()));
	}

	public void NotificateBuildCompleted(LogicUnit unit, double secAfter)
	{
		Notificate(KindBuildAndUpgrade, unit.unitID, "LocalNotification_BuildCompleted", secAfter);
	}

	public void NotificateUpgradeCompleted(LogicUnit unit)
	{
		NotificateUpgradeCompleted(unit, (double)unit.GetRemainTime(Clock.instance.GetTime()));
	}

	public void NotificateUpgradeCompleted(LogicUnit unit, double secAfter)
	{
		Notificate(KindBuildAndUpgrade, unit.unitID, "LocalNotification_UpgradeCompleted", secAfter);
	}

	public void NotificateBuildOrUpgradeCompletedCancel(LogicUnit unit)
	{
		Cancel(KindBuildAndUpgrade, unit.unitID);
	}

	public void NotificateAlchemyCompleted(LogicUnit unit)
	{
		BrisanixLogicUForge forge = unit as BrisanixLogicUForge;
		// Nothing is booked for a unit that is not a forge, or for a forge with nothing forging.
		if (forge == null || forge.currentForgingItem == null)
			return;
		Notificate(KindForging, unit.unitID, "LocalNotification_ForgingCompleted", (double)(forge.currentForgingItem.endTime - Clock.instance.GetTime()));
	}

	public void NotificateAlchemyCompletedCancel(LogicUnit unit)
	{
		Cancel(KindForging, unit.unitID);
	}

	public void NotificateEnhancersResearch(LogicUnit unit, int researchId)
	{
		// The delay comes from the unit's research time left, but the id part is researchId rather
		// than the unit id.
		NotificateEnhancersResearch(unit, researchId, (double)unit.GetResearchLeftTime());
	}

	public void NotificateEnhancersResearch(LogicUnit unit, int researchId, double secAfter)
	{
		Notificate(KindEnhancersResearch, researchId, "LocalNotification_EnhancersResearch", secAfter);
	}

	public void NotificateEnhancersResearchCancel(int researchId)
	{
		Cancel(KindEnhancersResearch, researchId);
	}

	public void NotificateSpellCreatedCancel(int spellId)
	{
		Cancel(KindSpellCreated, spellId);
	}

	public void NotificateLongTimeLeaving()
	{
		// Always booked 259200 seconds, three days, ahead.
		Notificate(KindLongTimeLeaving, 0, "LocalNotification_LongTimeLeaving", LongTimeLeavingSec);
	}

	public void NotificateLongTimeLeavingCancel()
	{
		Cancel(KindLongTimeLeaving, 0);
	}

	public void NotificateShiledExpire()
	{
		LogicPlayerData user = LogicDataBase.instance.GetPlayerData();
		// A zero shield expire time books nothing.
		if (user == null || user.shield_expire_time == 0)
			return;
		Notificate(KindShieldExpire, 0, "LocalNotification_ShieldExpire", (double)(user.shield_expire_time - Clock.instance.GetTime()));
	}

	public void NotificateShiledExpireCancel()
	{
		Cancel(KindShieldExpire, 0);
	}

	/// <summary>
	/// Books the moment the orbs reach their maximum: the next orb's remaining time plus one
	/// interval for each further orb.
	/// </summary>
	public void NotificateMaxOrbStored()
	{
		BrisanixLogicPlayerData user = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
		if (user == null)
			return;
		long missing = (long)WorkerMasterData.instance.constants.orb_max_count - user.orb_num;
		if (missing <= 0)
			return;
		// Example: max 5, 2 orbs held, next orb in 100 s and an interval of 600 s give missing 3
		// and a booking 100 + 2 × 600 = 1300 seconds ahead.
		double secAfter = user.orbRepairRemainingTimeSecond + (missing - 1) * (double)WorkerMasterData.instance.constants.orb_interval_sec;
		Notificate(KindOrbRestore, 0, "LocalNotification_MaxOrbStored", secAfter);
	}

	public void NotificateMaxOrbStoredCancel()
	{
		Cancel(KindOrbRestore, 0);
	}

	private bool IsEnabled(int kind)
	{
		if (LocalNotificationManager.instance == null)
			return false;
		BrisanixLogicPlayerData user = LogicDataBase.instance.GetPlayerData() as BrisanixLogicPlayerData;
		// Without player data every kind counts as enabled.
		return user == null || user.localNotificationSettings.Get(kind);
	}

	private void Notificate(int kind, int id, string messageKey, double secAfter)
	{
		// Events already due or past are not booked.
		if (secAfter <= 0 || !IsEnabled(kind))
			return;
		LocalNotificationManager.instance.Notificate(kind * IdRange + id, LocalizeManager.Get(messageKey), secAfter);
	}

	private void Cancel(int kind, int id)
	{
		if (LocalNotificationManager.instance == null)
			return;
		LocalNotificationManager.instance.Cancel(kind * IdRange + id);
	}
}
