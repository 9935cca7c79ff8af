/*
 * Makes a label flash in rotating colours. Every flashTime seconds it rewrites the label, putting
 * an NGUI colour tag from GameSettingAssets' colorMessage list in front of each visible character
 * in turn. It then rotates that list, so each character's colour shifts one step per tick.
 * StartColor fills the timer, so the first rewrite happens on the next frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIColorfulEffect : MonoBehaviour {
	public UILabel mLabel;
	public float flashTime = 1.0f;
	
	string mPreText;
	float mUsedTime;
	List<string> mCurColors;
	bool isOpen = false;
	
	void Start () {
		initColors();
		mPreText = mLabel.text;
		mUsedTime = 0;
		
		isOpen = false;
	}
	
	public void StartColor() {
		isOpen = true;
		mUsedTime = flashTime;
	}
	
	public void CloseColor() {
		isOpen = false;
	}
	
	void Update () {
		if (isOpen) {
			updateColorful();
		}
	}
	
	void OnDisable() {
		isOpen = false;
	}
	
	void updateColorful() {
		int i = 0;
		int j = 0;
		int index = 0;
		
		string text = null;
		string newText = null;
		
		mUsedTime += Time.deltaTime;
		if (mUsedTime < flashTime) {
			return;
		}
		mUsedTime = 0;
		
		newText = string.Empty;
		char c = ' ';
		int offset = 0;
		
		text = mPreText;
		text = mLabel.text;
		for(i = 0; i < text.Length; ++i) {
			c = text[i];
			// These characters are copied without a tag and don't advance the colour index.
			if (c == ' ' || c == ' ') {
				newText += c;
				continue;
			}
			// Existing tags are skipped rather than copied, so [-] and [RRGGBB] from the previous
			// tick are dropped; for example, "[FF0000]a" becomes the first colour tag followed by
			// "a".
			offset = nextChar(text,i);
			
			if (offset > 0) {
				i += offset;
				continue;
			}
			
			// An empty colorMessage list makes this modulo throw.
			j = index % mCurColors.Count;
			newText += mCurColors[j] + c;
			index++;
		}
		rearrangeColors();
		mLabel.text = newText;
	}
	
	/// <summary>
	/// Returns how many extra characters to skip: 2 for [-], 7 for a six-digit hex tag whose parsed
	/// colour encodes back to the same uppercase digits, and 0 otherwise.
	/// </summary>
	int nextChar(string text, int offset) {
		char c = text[offset];
		int max = text.Length;
		
		if (c == '[' && (offset + 2) < max) {
			if (text[offset+1] == '-' && text[offset+2] == ']') {
				return 2;
			}
			if ((offset + 7) < max && text[offset+7] == ']' && 
				NGUITools.EncodeColor(NGUITools.ParseColor(text,offset + 1)) == text.Substring(offset + 1, 6).ToUpper()) {
				return 7;
			}
		}
		
		return 0;
	}
	
	void initColors() {
		Color[] colors = null;
		string str = null;
		
		colors = GameSettingAssets.Instance.colorMessage;
		mCurColors = new List<string>();
		foreach(Color c in colors) {
			str = NGUITools.EncodeColor(c);
			str = "[" + str + "]";
			mCurColors.Add(str);
		}
	}
	
	/// <summary>
	/// Moves the last colour to the front, so a character coloured by entry k on this tick gets
	/// entry k-1 on the next tick.
	/// </summary>
	void rearrangeColors() {
		string tmp = mCurColors[mCurColors.Count - 1];
		mCurColors.RemoveAt(mCurColors.Count - 1);
		mCurColors.Insert(0,tmp);
	}
}
