/// <summary>
/// Holds the clip name for the tab sound.
/// </summary>
public class DefaultSoundFileName
{
	public const string TAB = "tab_change";
}
