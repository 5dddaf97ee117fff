/// <summary>
/// Closes whichever dialog stays active longer than NotificationTime seconds, then calls Refresh;
/// the timer restarts whenever the active dialog changes.
/// </summary>
public class NotificationManager : DialogManagerBase {
	
	public static NotificationManager instance {
		get {
			return Singleton<NotificationManager>.instance;
		}
	}
	
	protected DialogData currentNotification;
	private float currentNotificationTime;
	public float NotificationTime = 2.0f;
	
	void Update() {
		if(activeDialog != null) {
			if(currentNotification == activeDialog) {
				currentNotificationTime += UnityEngine.Time.deltaTime;

				if(currentNotificationTime > NotificationTime) {
					CloseDialog(true);
					Refresh();
				}
			} else {
				// A newly seen dialog starts its own count at zero.
				currentNotification = activeDialog;
				currentNotificationTime = 0.0f;
			}
		}
	}
}
