/*
 * Tabbed army window reached through a lazily created singleton. Display opens it and selects a
 * tab by index into btnBaseSwitch. Tab selection matches the clicked object's name against the
 * base buttons, and shows the cover sprite and content part at the same index. ShowUnitInfo lets
 * any child widget open the shared info panel on its enclosing window.
 */
using UnityEngine;

public class ArmyUI : CocUIBase
{
    // Display的页签：总览(含英雄)、训练士兵、训练魔法
    public static class Page
    {
        /// <summary>
        /// Values are indexes into btnBaseSwitch for Display.
        /// </summary>
        public const int Heroes = 0;
        public const int Army = 1;
        public const int Artillery = 2;
    }

    private static ArmyUI _instance = null;

    public static ArmyUI instance
    {
        get
        {
            if (null == _instance)
            {
                // Returns null without creating the window until TutWidgetReference.sInstance
                // exists.
                if (TutWidgetReference.sInstance == null) return null;

                if (_instance == null)
                {
                    _instance = CocUIUtility.CreateUI<ArmyUI>("ArmyUIRoot", null);
                }
            }
            return _instance;
        }
    }

    public UISprite[] btnCoverSwitch;

    public UISprite[] btnBaseSwitch;

    public GameObject[] partSwitch;

    public TrainingInfoUI infoUI;

    public UpdateResource updateResource;

    /// <summary>
    /// Hides the info panel on each open so it starts closed.
    /// </summary>
    private void Open()
    {
        Open(true);
        infoUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// btnCoverSwitch and partSwitch must hold at least btnBaseSwitch.Length entries, with matching
    /// indexes. If no name matches, every tab is left hidden and curName is unchanged.
    /// </summary>
    private void OnTabClick(GameObject tab)
    {
        for (int i = 0; i < btnBaseSwitch.Length; i++)
        {
            btnCoverSwitch[i].gameObject.SetActive(false);
            partSwitch[i].SetActive(false);
        }

        for (int i = 0; i < btnBaseSwitch.Length; i++)
        {
            if (tab.name == btnBaseSwitch[i].name)
            {
                btnCoverSwitch[i].gameObject.SetActive(true);
                partSwitch[i].SetActive(true);
                updateResource.curName = tab.name;

                break;
            }
        }
    }

    public void Display(int index = 0)
    {
        Open();
        OnTabClick(btnBaseSwitch[index].gameObject);
    }

    public void OnCloseClick()
    {
        Close();
    }

    public static void ShowUnitInfo(MonoBehaviour sender, EFObjectID id)
    {
        // Finds the window by walking up from the sender, so callers outside an ArmyUI hierarchy
        // do nothing.
        ArmyUI armyUI = NGUITools.FindInParents<ArmyUI>(sender.gameObject);
        if (armyUI == null) return;

        TrainingInfoUI sceneManager = armyUI.infoUI;
        sceneManager.Init(id);
        sceneManager.gameObject.SetActive(true);
    }
}
