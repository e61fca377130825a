// Stand-in for the Google Play Games plugin's namespace: the game only imports it; no Play Games
// service is here and nobody is signed in.
namespace GooglePlayGames
{
	/// <summary>The Play Games platform; the game calls nothing on it.</summary>
	public class PlayGamesPlatform
	{
	}
}
