/*
 * One button of the inventory filter panel: shows the filter's name, given as a string id.
 */
using UnityEngine;

public class FilterItemController : MonoBehaviour
{
	public SpriteText _text;

	public void SetText(string stringId)
	{
		string text = LanguageTextManager.GetString(stringId);
		if (_text != null)
		{
			_text.Text = text;
		}
		else
		{
			UIButton button = GetComponent<UIButton>();
			if (button != null)
			{
				button.Text = text;
			}
		}
	}
}
