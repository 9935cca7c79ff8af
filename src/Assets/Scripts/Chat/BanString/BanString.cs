/*
 * Holds a list of banned strings as a ScriptableObject asset; Instance loads it by NAME through
 * GameDataLoader on first access and keeps it in a static field.
 */
using UnityEngine;

public class BanString : ScriptableObject
{
    public const string NAME = "BanString";
	private const string PATH = "Assets/Resources/BanString.asset";    
	public string[] banString;

    public static BanString s_CachedInstance;
    public static BanString Instance
    {
        get
        {
            if (s_CachedInstance == null)
            {
				s_CachedInstance = GameDataLoader.Load<BanString>(NAME);
            }
            return s_CachedInstance;
        }
    }

	public static void Save () {
	}
	
	public void saveBanString(string[] badString) {
		banString = new string[badString.Length];
		for (int i = 0; i < badString.Length; ++i) {
			// Only trailing '\r' characters are removed, so "word\r" becomes "word" while spaces
			// stay; a null entry would throw here.
			banString[i] = badString[i].TrimEnd(new char[]{'\r'});
		}
	}
}
