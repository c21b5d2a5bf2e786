/// <summary>
/// Holds the event in-game background music clip name.
/// </summary>
public class EventIngameSoundFileName
{
	public const string BGM = "bgm_ingame_event";
}
