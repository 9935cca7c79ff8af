/*
 * Shows one troop card in battle with a count, level stars and an icon. UpdateCount grays the card
 * and hides the count once the count drops to zero, telling the owning BattleUI the card is empty.
 * The owner-less Init overload makes a display-only card: clicks and empty notices are skipped
 * while _owner is null. SetLayer moves the card and everything under it to another render layer.
 */
using UnityEngine;

public class SoldierCard_Camp : MonoBehaviour
{
    public UILabel m_Count;
    public GameObject[] m_LevelStars;
    public UISprite m_Icon;
    public UISprite m_Background;

    BattleUI _owner;
    int _index;

    public void Init(int count, int level, string icon)
    {
        UpdateData(count, level, icon);
    }

    /// <summary>
    /// _owner and _index are set before UpdateData, so a starting count of zero already reports the
    /// card as empty to the owner.
    /// </summary>
    public void Init(BattleUI root, int a_idx, int count, int level, string icon)
    {
        _owner = root;
        _index = a_idx;

        UpdateData(count, level, icon);
    }

    void OnClick()
    {
        if (_owner != null)
        {
            _owner.OnSoldierCardSelected(this);
        }
    }

    public void UpdateCount(int count)
    {
        // Zero and negative counts both count as empty; any positive count restores full color and
        // shows the count with an X prefix.
        if (count <= 0)
        {
            m_Count.gameObject.SetActive(false);

            m_Icon.grayScale = 1.0f;
            m_Background.grayScale = 1.0f;
            if (_owner != null)
            {
                _owner.OnSoldierCardEmpty(this);
            }
        }
        else
        {
            m_Count.gameObject.SetActive(true);

            m_Count.text = "X" + count.ToString();

            m_Icon.grayScale = 0.0f;
            m_Background.grayScale = 0.0f;
        }
    }

    public void UpdateData(int count, int level, string name)
    {
        UpdateCount(count);

        m_Icon.spriteName = name;
        m_Icon.MakePixelPerfect();

        // Lit stars are capped at the number of star objects: level 5 with 3 stars lights all
        // three, and level 0 lights none while the rest are switched off.
        int starCount = Mathf.Min(level, m_LevelStars.Length);
        for (int i = 0; i < starCount; ++i)
        {
            m_LevelStars[i].SetActive(true);
        }
        for (int i = starCount; i < m_LevelStars.Length; ++i)
        {
            m_LevelStars[i].SetActive(false);
        }
    }

    public int Index
    {
        get
        {
            return _index;
        }
    }

    public void SetLayer(string layerName)
    {
        SetLayer(LayerMask.NameToLayer(layerName));
    }

    /// <summary>
    /// Before changing the layer, clears the panel reference of any UIWidget on the card.
    /// GetComponentsInChildren also returns the root's own Transform, so the loop handles the root
    /// again along with every descendant, inactive ones excluded.
    /// </summary>
    public void SetLayer(int layer)
    {
        GameObject obj = this.gameObject;

        UIWidget w = obj.GetComponent<UIWidget>();
        if (w != null)
        {
            w.panel = null;
        }

        obj.layer = layer;


        Transform[] children = obj.GetComponentsInChildren<Transform>();
        for (int i = 0; i != children.Length; ++i)
        {
            obj = children[i].gameObject;

            w = obj.GetComponent<UIWidget>();
            if (w != null)
            {
                w.panel = null;
            }

            obj.layer = layer;
        }
    }
}
