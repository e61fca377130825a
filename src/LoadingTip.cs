/*
 * Shows a loading-screen tip by writing a title and a body text into two SpriteText fields.
 */
using UnityEngine;

public class LoadingTip : MonoBehaviour
{
    public SpriteText	_tipTitle;
    public SpriteText	_tipText;
    
    public void SetTip(string title, string text)
    {
        _tipTitle.Text = title;
        _tipText.Text = text;
    }
}
