/*
 * Asset holding three byte arrays that WorseAgent.Init joins when loading code.
 */
using UnityEngine;

public class WorseContainingBox : ScriptableObject {
	[HideInInspector]
	public byte[] m_Header;
	[HideInInspector]
	public byte[] m_Body;
	[HideInInspector]
	public byte[] m_Footer;
}
