/*
 * Holds Inspector-assigned references to tutorial-relevant widgets, grids and UI cameras, and
 * exposes the component through a static field so other code can reach them without searching the
 * scene.
 */
using UnityEngine;

public class TutWidgetReference : MonoBehaviour
{
    #region SetOwnerReference members
    public UIWidget m_SOR_BuildButtonSprite;
    public UIWidget m_SOR_DefenseButtonSprite;
    public Transform m_SOR_2ndMenuGrid;
    public UIWidget m_SOR_BuildYesButtonSprite;
    public UIWidget m_SOR_BuildDiamondButtonSprite;
    public UIWidget m_SOR_TrainButtonSprite;
    public Transform m_SOR_TrainTroopCardsGrid;
    public UIWidget m_SOR_TrainDiamondButtonSprite;
    public UIWidget m_SOR_BattleButtonSprite;
    public UIWidget m_SOR_BattleMatchButtonSprite;
    public Transform m_SOR_BattleTroopCardsGrid;
    public UIWidget m_SOR_ResourceButtonSprite;
    public UIWidget m_SOR_EmpireButtonSprite;
    public UICamera[] m_SOR_UICamera;
    public UICamera m_SOR_ObjectUICamera;
    public Transform m_RootPop;
    #endregion

    /// <summary>
    /// Set in Awake, so it is null until this component's object has awoken, and the most recently
    /// awoken instance overwrites any earlier one.
    /// </summary>
    public static TutWidgetReference sInstance;
    private void Awake()
    {
        sInstance = this;
    }
}
