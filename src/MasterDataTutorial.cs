/// <summary>
/// Tutorial ids (Param_m_tutorial.id) named for the screens that start them; passed to
/// CheckTutorialPlayed, getTutorialData and UpdateTutorialPlayed, which take an int.
/// </summary>
public class MasterDataTutorial
{
	public static class ANY_TUTORIAL_ID
	{
		public const int TUTORIAL_20 = 20;		// チーム編成
	}
}
