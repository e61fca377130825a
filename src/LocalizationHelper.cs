/*
 * Language-dependent links: the store page where the player rates the game, opened in the
 * player's language.
 */
public class LocalizationHelper
{
	// Store id of the app; the host may set it.
	public static string _packageName = "game.android";

	public static string getRateGameURL
	{
		get { return "market://details?id=" + _packageName + "&hl=" + LanguageTextManager.CurSystemLang; }
	}
}
