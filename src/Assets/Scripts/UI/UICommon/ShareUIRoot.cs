/*
 * Runs a share dialog. Init opens it, takes a screenshot chosen by situation and fades the
 * background to white. OnTweenColorFinished then shows the screenshot and generated text and
 * starts the position and scale tweens. RandomText builds the text from random localized templates
 * and keeps the parts in fields, so OnIncNameClick can rebuild it without drawing again.
 * OnShareClick can save the screenshot as a PNG before calling Utility.Share.
 */
using UnityEngine;
using System.IO;

public class ShareUIRoot : CocUIBase
{
	public enum Situation
	{
		Undefined = 0,
		Layout,				//分享布局
		BattleWin,			//分享胜利
		BattleFailed,		//分享失败
        CityWar,            //分享帝国战
	}
	
	/// <summary>
	/// Localization keys, not display text; one is drawn at random and passed through
	/// COCLocalization.L.GetString. The empire, battle and name keys are then used as string.Format
	/// templates.
	/// </summary>
	public static readonly string[]	kNormalText =
	{
		"SHARE_TEXT1",
		"SHARE_TEXT2",
	};
	public static readonly string[] kLayoutText =
	{
		"SHARE_TEXTC1",
		"SHARE_TEXTC2",
	};
	public static readonly string[] kBattleWinText =
	{
		"SHARE_TEXTBW1",
		"SHARE_TEXTBW2",
		"SHARE_TEXTBW3",
	};
	public static readonly string[] kBattleFailedText =
	{
		"SHARE_TEXTBF1",
		"SHARE_TEXTBF2",
	};
    public static readonly string[] kEmpireText =
    {
        "SHARE_TEXTE1",
        "SHARE_TEXTE2",
    };
	public static readonly string[] kMyNameText =
	{
		"SHARE_MYNAME1",
		"SHARE_MYNAME2",
	};
	
	public UIInput m_ShareText = null;
	public UICheckbox m_CBIncScreenshot = null;
	public UICheckbox m_CBIncName = null;
	public GameObject m_OtherRoot = null;
	public GameObject m_ScreenshotRoot = null;
	public GameObject m_ScreenshotBackground = null;
	public UITexture m_ScreenshotTexture = null;
	
	private Situation mCurrentSituation = Situation.Undefined;
	
	/// <summary>
	/// Parts of the current share text, kept so the name checkbox can rebuild it; mTextDownload is
	/// set in Init and ends every text.
	/// </summary>
	private string	mTextIntro;
	private string	mTextName;
	private string 	mTextDownload;
	
	private GameObject 	mScreenshotTextureRoot = null;
	private TweenColor 	mTwColScreenshotBackground = null;
	private TweenPosition mTwPosScreenshotRoot = null;
	private TweenScale mTwScaScreenshotRoot = null;
	
	/// <summary>
	/// Created in Init and destroyed in OnCloseComplete or OnDestroy; setting it to null after
	/// Destroy stops a second Destroy on the same texture.
	/// </summary>
	private Texture2D 	mTexScreenshot = null;
	public const int kScreenshotHeight = 320;
	
	protected override void Awake()
	{
		base.Awake();

		mCurrentSituation = Situation.Undefined;

		mScreenshotTextureRoot = m_ScreenshotTexture.gameObject;

		mTwColScreenshotBackground = m_ScreenshotBackground.GetComponent<TweenColor>();
		mTwPosScreenshotRoot = m_ScreenshotRoot.GetComponent<TweenPosition>();
		mTwScaScreenshotRoot = m_ScreenshotRoot.GetComponent<TweenScale>();

		Transform trsBackground = m_ScreenshotBackground.transform;
		Transform trsScreenshot = m_ScreenshotTexture.transform;

		// Reshapes the quad to the screen aspect while keeping its area: x = sqrt(area × aspect),
		// y = area / x. A 400 × 400 scale on 1920 × 1080 gives x ≈ 533.3 and y = 300.
		Vector3 vecScreenshotScale = trsScreenshot.localScale;
		float fArea = vecScreenshotScale.x * vecScreenshotScale.y;
		float fImageAspect = (float)Screen.width / (float)Screen.height;

		vecScreenshotScale.x = Mathf.Sqrt(fArea * fImageAspect);
		vecScreenshotScale.y = fArea / vecScreenshotScale.x;

		trsScreenshot.localScale = vecScreenshotScale;

		// The scale tween starts where the quad is 640 units high, so y = 300 gives a start scale
		// of 640 / 300 ≈ 2.13.
		float fBeginScale = 640.0f / vecScreenshotScale.y;
		mTwScaScreenshotRoot.from = new Vector3(fBeginScale, fBeginScale, 1.0f);

		// The background is the reshaped quad plus 10 units on each axis.
		vecScreenshotScale.x += 10.0f;
		vecScreenshotScale.y += 10.0f;
		trsBackground.localScale = vecScreenshotScale;
	}

	private	void OnDestroy()
	{
		if (mTexScreenshot != null)
		{
			Object.Destroy(mTexScreenshot);
			mTexScreenshot = null;
		}
	}

	protected override void OnCloseComplete()
	{
		base.OnCloseComplete();

		if (mTexScreenshot != null)
		{
			Object.Destroy(mTexScreenshot);
			mTexScreenshot = null;
		}
	}

	public	void Init(Situation situation)
	{
		if (situation == Situation.Layout)
		{
			Open(false);
		}
		else
		{
			Open();
		}

		mTextDownload = string.Format(COCLocalization.L.SHARE_DOWNLOADLINK, "www.share-game.example");

		mCurrentSituation = situation;

		// Each case passes its own bit mask to ScreenshotUtility.Take. Undefined and Layout use
		// bits 8 and 9, the battle results use bits 8, 9 and 12, and CityWar uses bit 12 alone.
		switch (mCurrentSituation)
		{
		case Situation.Undefined:
		case Situation.Layout:
			mTexScreenshot = ScreenshotUtility.Take(1 << 8 | 1 << 9, kScreenshotHeight);
			break;
		case Situation.BattleWin:
		case Situation.BattleFailed:
			mTexScreenshot = ScreenshotUtility.Take(1 << 8 | 1 << 9 | 1 << 12, kScreenshotHeight);
			break;
		case Situation.CityWar:
			mTexScreenshot = ScreenshotUtility.Take(1 << 12, kScreenshotHeight);
			break;
		}

		// Without a screenshot the dialog stays open with the situation set, but the tween set-up
		// below is skipped.
		if (mTexScreenshot == null)
		{
			return;
		}

		m_OtherRoot.SetActive(false);
		mScreenshotTextureRoot.SetActive(false);
		m_ScreenshotRoot.SetActive(true);

		mTwPosScreenshotRoot.Reset();
		mTwScaScreenshotRoot.Reset();

		// The first fade runs from transparent black to white in 0.2 s, then calls
		// OnTweenColorFinished by name.
		mTwColScreenshotBackground.from = new Color(0.0f, 0.0f, 0.0f, 0.0f);
		mTwColScreenshotBackground.to = Color.white;
		mTwColScreenshotBackground.duration = 0.2f;
		mTwColScreenshotBackground.callWhenFinished = "OnTweenColorFinished";
		mTwColScreenshotBackground.Reset();
		mTwColScreenshotBackground.enabled = true;
	}
	
	private	string	RandomText
	{
		get
		{
			// Each read draws fresh text and overwrites mTextIntro, and also mTextName when the
			// name box is checked.
			mTextIntro = string.Empty;

			XCPlayerManager manager = XCPlayerManager.instance;

			switch (mCurrentSituation)
			{
			case Situation.Undefined:
				break;
			case Situation.Layout:
				// Random.Range with int bounds excludes max. Without a guild the roll is 0 to 3,
				// giving normal text for 0 and 1 and layout text otherwise. With a guild the roll
				// is 0 to 5, and 4 or 5 gives empire text with the guild name.
				int max = (manager.Player.GuildInfo.HasGuild) ? 6 : 4;
				switch (Random.Range(0, max))
				{
				case 0:
				case 1:
					mTextIntro = kNormalText[Random.Range(0, kNormalText.Length)];
					mTextIntro = COCLocalization.L.GetString(mTextIntro);
					break;
				case 4:
				case 5:
					mTextIntro = kEmpireText[Random.Range(0, kEmpireText.Length)];
					mTextIntro = COCLocalization.L.GetString(mTextIntro);
					mTextIntro = string.Format(mTextIntro, manager.Player.GuildInfo.GuildName);
					break;
				default:
					mTextIntro = kLayoutText[Random.Range(0, kLayoutText.Length)];
					mTextIntro = COCLocalization.L.GetString(mTextIntro);
					break;
				}
				break;
			case Situation.BattleWin:
				// The roll is 0 to 4. A 0 or 1 (2 in 5) gives normal text, and the rest give a win
				// template with the opponent's nickname.
				switch (Random.Range(0, 5))
				{
				case 0:
				case 1:
					mTextIntro = kNormalText[Random.Range(0, kNormalText.Length)];
					mTextIntro = COCLocalization.L.GetString(mTextIntro);
					break;
				default:
					mTextIntro = kBattleWinText[Random.Range(0, kBattleWinText.Length)];
					mTextIntro = COCLocalization.L.GetString(mTextIntro);
					mTextIntro = string.Format(mTextIntro, manager.Opponent.GetNickName());
					break;
				}
				break;
			case Situation.BattleFailed:
				mTextIntro = kBattleFailedText[Random.Range(0, kBattleFailedText.Length)];
				mTextIntro = COCLocalization.L.GetString(mTextIntro);
				mTextIntro = string.Format(mTextIntro, manager.Opponent.GetNickName());
				break;
            case Situation.CityWar:
                // max is scoped to the whole switch, so the Layout declaration is reused here.
                // Without a guild this always gives normal text; with one, 2 or 3 gives empire
                // text.
                max = (manager.Player.GuildInfo.HasGuild) ? 4 : 2;
                switch (Random.Range(0, max))
                {
                case 0:
                case 1:
                    mTextIntro = kNormalText[Random.Range(0, kNormalText.Length)];
                    mTextIntro = COCLocalization.L.GetString(mTextIntro);
                    break;
                default:
                    mTextIntro = kEmpireText[Random.Range(0, kEmpireText.Length)];
                    mTextIntro = COCLocalization.L.GetString(mTextIntro);
                    mTextIntro = string.Format(mTextIntro, manager.Player.GuildInfo.GuildName);
                    break;
                }
			    break;
			}
			
			// A checked box draws a new name line; an unchecked one leaves the old mTextName for
			// OnIncNameClick.
			if (m_CBIncName.isChecked)
			{
				string nameTemplate = kMyNameText[Random.Range(0, kMyNameText.Length)];
				nameTemplate = COCLocalization.L.GetString(nameTemplate);
				mTextName = string.Format(nameTemplate, manager.Player.GetNickName());
				return mTextIntro + mTextName + mTextDownload;
			}
			else
			{
				return mTextIntro + mTextDownload;
			}
		}
	}
	
	private void OnScreenshotClick(GameObject sender)
	{
	}
	
	public void OnCloseClick(GameObject sender)
	{
		Close();
	}
	
	private void OnRefreshClick(GameObject sender)
	{
		m_ShareText.text = RandomText;
	}
	
	private void OnIncScreenshotClick(bool isCheck)
	{
	}
	
	private void OnIncNameClick(bool isCheck)
	{
		if (isCheck)
		{
			// Draws a name line only if none exists yet; the intro is kept rather than redrawn.
			if (mTextName == null)
			{
				string nameTemplate = kMyNameText[Random.Range(0, kMyNameText.Length)];
				nameTemplate = COCLocalization.L.GetString(nameTemplate);
				mTextName = string.Format(nameTemplate, XCPlayerManager.instance.Player.GetNickName());
			}
			m_ShareText.text = mTextIntro + mTextName + mTextDownload;
		}
		else
		{
			m_ShareText.text = mTextIntro + mTextDownload;
		}
	}
	
	private void OnShareClick(GameObject sender)
	{
		if (m_CBIncScreenshot.isChecked)
		{
			// The file name is fixed, so each share overwrites the previous PNG in the temporary
			// cache.
			byte[] bytes = mTexScreenshot.EncodeToPNG();
			string filename = Path.Combine(Application.temporaryCachePath, "share-screenshot.png");
			File.WriteAllBytes(filename, bytes);
			Utility.Share(m_ShareText.text, filename);
		}
		else
		{
			Utility.Share(m_ShareText.text, string.Empty);
		}
		OnCloseClick(sender);
	}

	private void OnTweenColorFinished(TweenColor tween)
	{
		// The screenshot and text are filled in only after the fade to white ends.
		m_ScreenshotTexture.mainTexture = mTexScreenshot;
		m_ShareText.text = RandomText;

		m_OtherRoot.SetActive(true);
		mScreenshotTextureRoot.SetActive(true);

		// The second fade goes from white to the fixed colour over 1 s. Clearing callWhenFinished
		// keeps it from calling this method again.
		mTwColScreenshotBackground.from = mTwColScreenshotBackground.to;
		mTwColScreenshotBackground.to = new Color(0.67f, 0.43f, 0.0f, 1.0f);
		mTwColScreenshotBackground.duration = 1.0f;
		mTwColScreenshotBackground.callWhenFinished = null;
		mTwColScreenshotBackground.Reset();

		mTwPosScreenshotRoot.enabled = true;
		mTwScaScreenshotRoot.enabled = true;
	}
}
