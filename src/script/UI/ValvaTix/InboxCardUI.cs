/*
 * Base for inbox rows, holding the mail shown; NonSerialized keeps that mail out of Unity's
 * serialized data.
 */
using System;
using UnityEngine;

////////////////////////////////////////////////////////////////////////////////

public abstract class InboxCardUI : MonoBehaviour 
{
	[NonSerialized]
	public EFMailData mMailData;
}
