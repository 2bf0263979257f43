/// <summary>
/// Interval choices for local notifications, with None as the only value.
/// </summary>
public enum LocalNotificationInterval
{
    None
}
