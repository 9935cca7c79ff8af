/*
 * A form-edit window that is created on first use. Display opens it and requests the current map
 * number. The callback then shows the main part, initializes each selection card and selects the
 * first tab. Switching tabs hides every tab sprite and edit part, then shows the chosen pair.
 * Choosing a map closes the form and passes the map index to the game manager.
 */
using ValvaTix;
using UnityEngine;

public class UIFormEditMode :CocUIBase
{
	private static UIFormEditMode _instance = null;
    public static UIFormEditMode instance
    {
        get
        {
            if (null == _instance)
            {
				// Until TutWidgetReference.sInstance exists, the property returns null and creates
				// nothing.
				if (TutWidgetReference.sInstance == null)
				{
					return null;
				}

                if (_instance == null)
                {
                    _instance = CocUIUtility.CreateUI<UIFormEditMode>();
                }
            }
            return _instance;
        }
    }

	public GameObject[] tabSelectSpr;
	public GameObject[] tabEditPart;
	public GameObject MainPart;
	public FormSelectCard[] selectCard;

    protected override void Awake()
    {
        base.Awake();
		MainPart.SetActive(false);
    }

    private void OnDestroy()
    {
        // Clearing the cached instance makes the next access to instance create a new form.
        _instance = null;
    }

    public void Display()
    {
        Open();

		new EvtGetCurMapNo(GetCurMapNoCallBack);
    }

	private void GetCurMapNoCallBack()
	{
		MainPart.SetActive(true);

		for(int i = 0; i<selectCard.Length;i++)
		{
			selectCard[i].Init();
		}

		OnClickTab00();
	}

	void OnClickTab00()
	{
		for(int i= 0; i<tabSelectSpr.Length;i++)
		{
			tabSelectSpr[i].SetActive(false);
			// tabEditPart must be at least as long as tabSelectSpr, because both arrays are
			// indexed together.
			tabEditPart[i].SetActive(false);
		}

		tabSelectSpr[0].SetActive(true);
		tabEditPart[0].SetActive(true);
	}

	void OnClickTab01()
	{
		for(int i= 0; i<tabSelectSpr.Length;i++)
		{
			tabSelectSpr[i].SetActive(false);
			tabEditPart[i].SetActive(false);
		}

		tabSelectSpr[1].SetActive(true);
		tabEditPart[1].SetActive(true);
	}

    public void OnCloseClick()
    {
        gameObject.SetActive(false);
    }

	public void OnClickMatchMap(int mapIndex)
	{
		Close();
		EFGameManager.instance.OnFormEditClick(mapIndex);
	}
}
