/*
 * Debug text panel that only grows until onClear empties it. addDebugLog appends one line per
 * call. showHeroInfos appends HP, attack, armor and speed for the first HID_Centurion object found
 * with the flag true, labelled Our, and with the flag false, labelled Enemy. Awake publishes the
 * instance through sInstance.
 */
using UnityEngine;

/// <summary>
/// 英雄战斗信息控件。
/// </summary>
public class UIHeroInfoTester : MonoBehaviour {
	
	public UILabel txtDebug = null;

	public static UIHeroInfoTester sInstance = null;
	
	// Use this for initialization
	void Awake () {
        sInstance = this;
	}

    void Update()
    {

    }

    public void addDebugLog(string txt)
    {
        if (EFCamera.instance.activeSceneManager is XCBattleSceneManager)
        {
        }

        // Each call appends the text and a newline.
        txtDebug.text = txtDebug.text + txt + "\n";
    }

    void showHeroInfos()
    {
        if (null == EFCamera.instance)
        {
            return;
        }

        System.Collections.Generic.List<EFObject> lstEFObjs = null;
        Hero goHero = null;

        // Only the first match is shown. An empty list skips the block, and an object that is not
        // a Hero casts to null and is skipped.
        lstEFObjs = EFCamera.instance.activeSceneManager.GetObjectsFromType(EFObjectID.HID_Centurion, true);
        if (lstEFObjs.Count > 0)
        {
            goHero = lstEFObjs[0] as Hero;
            if (null != goHero)
            {
                txtDebug.text += "Our=>HeroInfo:\n";
                txtDebug.text += "HP=>"+ goHero.totalHP + "\n";
                txtDebug.text += "Attack=>"+ goHero.attackComponent.damage + "\n";
                txtDebug.text += "Armor=>"+ goHero.Armor + "\n";
                txtDebug.text += "Speed=>"+ goHero.Speed + "\n";
            }
        }

        lstEFObjs = EFCamera.instance.activeSceneManager.GetObjectsFromType(EFObjectID.HID_Centurion, false);
        if (lstEFObjs.Count > 0)
        {
            goHero = lstEFObjs[0] as Hero;
            if (null != goHero)
            {
                txtDebug.text += "Enemy=>HeroInfo:\n";
                txtDebug.text += "HP=>" + goHero.totalHP + "\n";
                txtDebug.text += "Attack=>"+ goHero.attackComponent.damage + "\n";
                txtDebug.text += "Armor=>"+ goHero.Armor + "\n";
                txtDebug.text += "Speed=>"+ goHero.Speed + "\n";
            }
        }
    }

	private void onClear()
    {
        txtDebug.text = string.Empty;
    }
}
