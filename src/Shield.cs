/*
 * The dragon's magic shield: Show and Hide switch its child objects on and off.
 */
using UnityEngine;

public class Shield : MonoBehaviour
{
    public void Show()
    {
        SetShown(true);
    }

    public void Hide()
    {
        SetShown(false);
    }

    private void SetShown(bool shown)
    {
        foreach (Transform child in transform)
        {
            child.gameObject.active = shown;
        }
    }
}
