/*
 * ScriptableObject holding name prefixes and male and female suffixes, loaded once from Resources
 * and cached statically; GetRndName joins a random prefix with a random suffix for the chosen
 * gender.
 */
using System;
using UnityEngine;

public class RndNickname : ScriptableObject
{

	public const string RES_NAME = "RndNickname";
	
	public string[] preName;

	public string[] afterNameMale;

	public string[] afterNameFemale;
	
	public static RndNickname s_CachedInstance;
	public static RndNickname Instance
	{
		get
		{
			if (s_CachedInstance == null)
				s_CachedInstance = Resources.Load(RES_NAME) as RndNickname;
			return s_CachedInstance;
		}
	}
	
	/// <summary>
	/// Only clears the static cache; the next Instance access loads the asset again.
	/// </summary>
	public void UnLoad()
	{
		s_CachedInstance = null;
	}
	
	public static void Save()
	{
	}

	
	public void savePreName(string[] badString)
	{
		preName = new string[badString.Length];
		for(int i = 0 ; i < badString.Length; i++)
		{
			// Trailing carriage returns are cut, so lines split on '\n' from CRLF text do not keep
			// a '\r'.
			preName[i] = badString[i].TrimEnd('\r');
		}
	}

	public void saveAfterNameMale(string[] badString)        
	{
		afterNameMale = new string[badString.Length];
		for(int i = 0 ; i < badString.Length; i++)
		{
			afterNameMale[i] = badString[i].TrimEnd('\r');
		}
	}

	public void saveAfterNamFemale(string[] badString)        
	{
		afterNameFemale = new string[badString.Length];
		for(int i = 0 ; i < badString.Length; i++)
		{
			afterNameFemale[i] = badString[i].TrimEnd('\r');
		}
	}
	
	public string GetRndName(bool isMale)
	{
		string str;
		if(isMale)
		{
			str = preName[UnityEngine.Random.Range(0, preName.Length - 1)]+afterNameMale[UnityEngine.Random.Range(0, afterNameMale.Length - 1)];
		}
		else
		{
			str = preName[UnityEngine.Random.Range(0, preName.Length - 1)]+afterNameFemale[UnityEngine.Random.Range(0, afterNameFemale.Length - 1)];
		}
		return str;
	}

}
