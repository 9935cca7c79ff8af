/*
 * Plays a hero cut-in during battle: the camera zooms onto a position, one side's hero, skill,
 * banner and effect sprites appear, and then the camera returns. Either Init method records the
 * camera state, hides all sprites and enables the tweens of the chosen side, left for friendly
 * heroes and right otherwise. It then freezes the game with Time.timeScale 0 and starts the step
 * machine that Update advances once per frame. Update holds in CutIn until CutInFinish restores
 * the time scale and switches to Waiting. inCutInEffect blocks a second cut-in until Finish
 * deactivates the object.
 */
using UnityEngine;

public class CutScreenUI : MonoBehaviour
{
	/// <summary>
	/// Steps run in declared order, except that Waiting jumps straight to Finish when the camera no
	/// longer sits at the target.
	/// </summary>
	private enum CutStep
	{
		None,
		Init,
		MoveCamera,
		CutIn,
		Waiting,
		MoveOutCamera,
		Finish
	}

	public UISprite heroL;

	public UISprite heroR;

	public UISprite skillL;

	public UISprite skillR;

	public UISprite effectL;

	public UISprite effectR;

	public UISprite bannerL;

	public UISprite bannerR;

	public UISprite CutScreenBG;

	public UITweener[] tweensL;

	public UITweener[] tweensR;

	private CutScreenUI.CutStep currentSteps;

	private Vector3 mTargetPosition;

	private Vector3 mOrgPosition;

	/// <summary>
	/// Camera size zoomed to during the cut-in; Waiting compares the camera against it.
	/// </summary>
	private float mTargetSize = 5f;

	private float mOrgSize;

	private bool mIsFriend;

	public bool inCutInEffect;

	/// <summary>
	/// The Lerp fraction while the camera moves, then the seconds elapsed in Waiting.
	/// </summary>
	private float MoveTime;

	private void Awake()
	{
		this.currentSteps = CutScreenUI.CutStep.None;
	}

	/// <summary>
	/// Hides every sprite and returns all tweens of both sides to their start.
	/// </summary>
	private void Reset()
	{
		this.heroL.gameObject.SetActive(false);
		this.heroR.gameObject.SetActive(false);
		this.skillL.gameObject.SetActive(false);
		this.skillR.gameObject.SetActive(false);
		this.bannerL.gameObject.SetActive(false);
		this.bannerR.gameObject.SetActive(false);
		this.effectL.gameObject.SetActive(false);
		this.effectR.gameObject.SetActive(false);
		this.CutScreenBG.gameObject.SetActive(false);
		for (int i = 0; i < this.tweensL.Length; i++)
		{
			this.tweensL[i].Reset();
		}
		for (int j = 0; j < this.tweensR.Length; j++)
		{
			this.tweensR[j].Reset();
		}
	}

	public void InitDeadCutIn(EFObjectID heroID, bool isFriend, Vector3 position)
	{
		// A request that arrives during a running cut-in is dropped, not queued.
		if (this.inCutInEffect)
		{
			return;
		}
		this.inCutInEffect = true;
		this.mTargetPosition = position;
		this.mOrgPosition = BrareVioManager.GetCameraPosition();
		this.mOrgSize = BrareVioManager.GetCameraSize();
		this.mIsFriend = isFriend;
		if (this.mIsFriend)
		{
			for (int i = 0; i < this.tweensL.Length; i++)
			{
				this.tweensL[i].enabled = true;
			}
		}
		else
		{
			for (int j = 0; j < this.tweensR.Length; j++)
			{
				this.tweensR[j].enabled = true;
			}
		}
		if (this.mIsFriend)
		{
			this.heroL.spriteName = EFUtility.GetHeroIconName(heroID, true);
			// Death cut-ins use a fixed skill sprite; InitSkillCutIn builds it from the skill id
			// instead.
			this.skillL.spriteName = "CS_Defeat";
			this.heroL.gameObject.SetActive(false);
			this.skillL.gameObject.SetActive(false);
			this.bannerL.gameObject.SetActive(false);
			this.effectL.gameObject.SetActive(false);
			this.heroR.gameObject.SetActive(false);
			this.skillR.gameObject.SetActive(false);
			this.bannerR.gameObject.SetActive(false);
			this.effectR.gameObject.SetActive(false);
		}
		else
		{
			this.heroR.spriteName = EFUtility.GetHeroIconName(heroID, true);
			this.skillR.spriteName = "CS_Defeat";
			this.bannerR.gameObject.SetActive(false);
			this.effectR.gameObject.SetActive(false);
			this.heroR.gameObject.SetActive(false);
			this.skillR.gameObject.SetActive(false);
			this.heroL.gameObject.SetActive(false);
			this.skillL.gameObject.SetActive(false);
			this.bannerL.gameObject.SetActive(false);
			this.effectL.gameObject.SetActive(false);
		}
		// With the time scale at 0 the battle pauses; the camera steps in Update use fixed
		// increments because Time.deltaTime is 0 while paused.
		Time.timeScale = 0f;
		this.CutScreenBG.gameObject.SetActive(true);
		this.currentSteps = CutScreenUI.CutStep.Init;
	}

	/// <summary>
	/// Same sequence as InitDeadCutIn; only the skill sprite differs, being "CS_" followed by the
	/// skill id's name.
	/// </summary>
	public void InitSkillCutIn(EFObjectID heroID, bool isFriend, EFSkillID skillID, Vector3 position)
	{
		if (this.inCutInEffect)
		{
			return;
		}
		this.inCutInEffect = true;
		this.mTargetPosition = position;
		this.mOrgPosition = BrareVioManager.GetCameraPosition();
		this.mOrgSize = BrareVioManager.GetCameraSize();
		this.mIsFriend = isFriend;
		if (this.mIsFriend)
		{
			for (int i = 0; i < this.tweensL.Length; i++)
			{
				this.tweensL[i].enabled = true;
			}
		}
		else
		{
			for (int j = 0; j < this.tweensR.Length; j++)
			{
				this.tweensR[j].enabled = true;
			}
		}
		if (this.mIsFriend)
		{
			this.heroL.spriteName = EFUtility.GetHeroIconName(heroID, true);
			this.skillL.spriteName = "CS_" + skillID.ToString();
			this.heroL.gameObject.SetActive(false);
			this.skillL.gameObject.SetActive(false);
			this.bannerL.gameObject.SetActive(false);
			this.effectL.gameObject.SetActive(false);
			this.heroR.gameObject.SetActive(false);
			this.skillR.gameObject.SetActive(false);
			this.bannerR.gameObject.SetActive(false);
			this.effectR.gameObject.SetActive(false);
		}
		else
		{
			this.heroR.spriteName = EFUtility.GetHeroIconName(heroID, true);
			this.skillR.spriteName = "CS_" + skillID.ToString();
			this.bannerR.gameObject.SetActive(false);
			this.effectR.gameObject.SetActive(false);
			this.heroR.gameObject.SetActive(false);
			this.skillR.gameObject.SetActive(false);
			this.heroL.gameObject.SetActive(false);
			this.skillL.gameObject.SetActive(false);
			this.bannerL.gameObject.SetActive(false);
			this.effectL.gameObject.SetActive(false);
		}
		Time.timeScale = 0f;
		this.CutScreenBG.gameObject.SetActive(true);
		this.currentSteps = CutScreenUI.CutStep.Init;
	}

	private void Update()
	{
		switch (this.currentSteps)
		{
		case CutScreenUI.CutStep.Init:
			this.currentSteps = CutScreenUI.CutStep.MoveCamera;
			this.MoveTime = 0f;
			break;
		case CutScreenUI.CutStep.MoveCamera:
			// Each frame adds 0.2 regardless of elapsed time; Lerp clamps fractions above 1, so
			// after about six frames the camera sits exactly on the target and the step advances.
			this.MoveTime += 0.2f;
			BrareVioManager.SetCameraPosition(new Vector3(Mathf.Lerp(this.mOrgPosition.x, this.mTargetPosition.x, this.MoveTime), Mathf.Lerp(this.mOrgPosition.y, this.mTargetPosition.y, this.MoveTime), Mathf.Lerp(this.mOrgPosition.z, this.mTargetPosition.z, this.MoveTime)));
			BrareVioManager.SetCameraSize(Mathf.Lerp(this.mOrgSize, this.mTargetSize, this.MoveTime));
			if (this.MoveTime > 1f)
			{
				this.MoveTime = 0f;
				this.currentSteps = CutScreenUI.CutStep.CutIn;
			}
			break;
		case CutScreenUI.CutStep.CutIn:
			// This runs every frame while in CutIn; the step changes only when CutInFinish sets
			// Waiting.
			if (this.mIsFriend)
			{
				this.heroL.gameObject.SetActive(true);
				this.skillL.gameObject.SetActive(true);
				this.bannerL.gameObject.SetActive(true);
				this.effectL.gameObject.SetActive(true);
			}
			else
			{
				this.bannerR.gameObject.SetActive(true);
				this.effectR.gameObject.SetActive(true);
				this.heroR.gameObject.SetActive(true);
				this.skillR.gameObject.SetActive(true);
			}
			break;
		case CutScreenUI.CutStep.Waiting:
			this.MoveTime += Time.deltaTime;
			// Time.deltaTime counts again here, since CutInFinish restored the time scale to 1.
			if (this.MoveTime > PvPPredefinedData.Instance.CutWaitingTime)
			{
				this.MoveTime = 0f;
				// The camera goes back only if nothing moved it in the meantime; otherwise it is
				// left where it is.
				if (BrareVioManager.IsCameraPosition(this.mTargetPosition) && BrareVioManager.GetCameraSize() == this.mTargetSize)
				{
					this.currentSteps = CutScreenUI.CutStep.MoveOutCamera;
				}
				else
				{
					this.currentSteps = CutScreenUI.CutStep.Finish;
				}
			}
			break;
		case CutScreenUI.CutStep.MoveOutCamera:
			this.MoveTime += 0.2f;
			BrareVioManager.SetCameraPosition(new Vector3(Mathf.Lerp(this.mTargetPosition.x, this.mOrgPosition.x, this.MoveTime), Mathf.Lerp(this.mTargetPosition.y, this.mOrgPosition.y, this.MoveTime), Mathf.Lerp(this.mTargetPosition.z, this.mOrgPosition.z, this.MoveTime)));
			BrareVioManager.SetCameraSize(Mathf.Lerp(this.mTargetSize, this.mOrgSize, this.MoveTime));
			if (this.MoveTime > 1f)
			{
				this.MoveTime = 0f;
				this.currentSteps = CutScreenUI.CutStep.Finish;
			}
			break;
		case CutScreenUI.CutStep.Finish:
			// Once inactive, the object gets no more Update calls; inCutInEffect is cleared so the
			// next Init call is accepted.
			base.gameObject.SetActive(false);
			this.inCutInEffect = false;
			break;
		}
	}

	/// <summary>
	/// Hides the sprites, resumes the game clock and starts Waiting with MoveTime already 0 from
	/// MoveCamera.
	/// </summary>
	private void CutInFinish()
	{
		this.Reset();
		this.currentSteps = CutScreenUI.CutStep.Waiting;
		Time.timeScale = 1f;
	}
}
