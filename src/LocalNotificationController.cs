/*
 * Schedules Android local notifications through GHPlugin, gated by the player's notification
 * option. The retention message is filled with the localized background name of the current stage,
 * and the enum value is passed as the notification's integer ID.
 */
using UnityEngine;

public class LocalNotificationController : Singleton<LocalNotificationController>
{
	public enum LocalNotificationType
	{
		/// <summary>
		/// None is negative, so SetLocalNotification rejects it.
		/// </summary>
		None = -1,

		// 3 Types
		Retention1 = 0,
		Retention2,
		Retention3,

		General1,
		General2,
		General3,
		General4,
		General5,
	}

	void Start () 
	{
		
	}

	public void SetRetentionNotification(int days, LocalNotificationController.LocalNotificationType type)
    {
        if (!Singleton<OptionsController>.instance.optionNotification)
            return;

		int waitTime = GetSecondsOfDays(days);
		string title = (GameModel.deviceType == DeviceType.iOS) ? LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_TITLE_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_TITLE_ANDROID");
		string text = (GameModel.deviceType == DeviceType.iOS) ? LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_NO_HELPER_BODY_IOS") : LocalizationModel.GetLocalizedString("NOTIFICATION_RETENTION_NO_HELPER_BODY_ANDROID");

		// The key comes from the current stage's background theme for CharacterType.SwordMaster;
		// it is localized and trimmed, then fills the placeholder in the body text.
		string background = "BACKGROUND_NAME_" + Singleton<BackgroundModel>.instance.GetBackgroundThemeByLevel(Singleton<StageLogicController>.instance.currentStage, CharacterType.SwordMaster);
		string bgLocalized = LocalizationModel.GetLocalizedString(background).Trim();
		SetLocalNotification(waitTime, title, GHTool.Format(text, bgLocalized), type);
    }

    public int GetSecondsOfDays(int days)
    {
		// For example, 3 days gives 3 × 86400 = 259200 seconds.
		return days * 24 * 60 * 60;
    }

	public void SetLocalNotification(int waitTime, string title, string body, LocalNotificationType type)
	{
		// The option is checked again here so that direct callers are also blocked when
		// notifications are off.
		if (type < 0 || !Singleton<OptionsController>.instance.optionNotification)
			return;

		if (GameModel.isTestMode)
		{
			Debug.Log("[" + type.ToString() + "] -> title: " + title + ", message: " + body + " -> in " + waitTime + " seconds");
		}
		GHPlugin.ScheduleLocalAndroidNotification(waitTime, title, body, (int)type);
	}

	public void ClearAllLocalNotifications()
	{
		GHPlugin.CancelAllLocalAndroidNotification();
	}

	public void RegisterLocalNotification() 
	{
	}
}
