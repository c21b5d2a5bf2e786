/// <summary>
/// Holds the clip names used on the title and intro screens.
/// </summary>
public class IntroSoundFileName
{
	public const string TITLE = "voice_title";
	public const string LOGIN = "line_button";
	public const string CUT_SCENE_BGM = "cutscene_intro";
}
