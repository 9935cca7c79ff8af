/*
 * Fills one reward row: the row number, one label per slot read from awards starting at start,
 * award10p at index - 1, and shading by index parity.
 */
using UnityEngine;
using EZProtocol;

public class EmpireAwardDetailCardUI : EmpireDetailCardUI
{
	public UILabel	m_Index;
	public UILabel[]	m_Awards;
	public UILabel	m_Award10p;

	public void Init( int[] awards,int[] award10p,int start,int index )
	{
		m_Index.text = index.ToString ();
		
		for(int i=0; i!=m_Awards.Length; ++i){
			m_Awards[i].text = awards[start + i].ToString();
		}
		
		m_Award10p.text = award10p[index - 1].ToString ();
		
		int idx = index % 2;
		
		SetStyle (idx);
	}
}
