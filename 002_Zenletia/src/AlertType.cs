/// <summary>
/// Alarm ids of local notifications.
/// </summary>
public enum AlertType
{
	LocalPush
}
