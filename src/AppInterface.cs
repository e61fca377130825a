/*
 * Native-side images for the multiplayer cards: a Game Center player's avatar and a text drawn
 * into a texture (names in scripts the game font lacks). No platform draws them here, so both
 * are blank placeholder textures: a square avatar, and a text strip sized to the text.
 */
using UnityEngine;

public class AppInterface
{
	public const int AVATAR_SIZE = 64;
	public const int TEXT_HEIGHT = 32;
	public const int TEXT_CHAR_WIDTH = 16;

	public static Texture2D GetAvatarTextrueWithName(string playerId)
	{
		return new Texture2D(AVATAR_SIZE, AVATAR_SIZE);
	}

	public static Texture2D GetTextTexture(string text)
	{
		int length = string.IsNullOrEmpty(text) ? 1 : text.Length;
		return new Texture2D(length * TEXT_CHAR_WIDTH, TEXT_HEIGHT);
	}
}
