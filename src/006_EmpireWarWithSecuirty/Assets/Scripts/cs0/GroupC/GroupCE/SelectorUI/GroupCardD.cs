/*
 * A card that shows only an icon; clicking it pops the error text given to Init in red.
 */
using UnityEngine;

public class GroupCardD : MonoBehaviour
{
    public UISprite m_Icon;
    private string _error;

    public void Init(string name, float iconSize, string err)
    {
        Utility.SetSpriteNameMaxSize(m_Icon, name, iconSize, false);
        _error = err;
    }

    private void OnClick()
    {
        PopupTips.Push(_error, Color.red);
    }
}
