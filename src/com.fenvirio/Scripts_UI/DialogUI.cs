/*
 * A reusable modal dialog that shows either a message with OK and an optional Cancel button, or a
 * text input box, and reports the user's choice to one callback from the caller. The many Init
 * overloads fill in localized default title, OK and cancel texts and funnel into InitReset or one
 * of the two full InitInput methods. Those methods open the panel, set the labels, show either the
 * input box or the message label, and store one handler while clearing the other two. OnOKClick,
 * OnCancelClick and OnSubmit then call whichever handler is set. Most entry points do nothing
 * while EFGlobal.isInResetMode is set, but the InitReset overloads and the deResultSubmit
 * InitInput skip that check.
 */
using System;
using UnityEngine;

public class DialogUI : CocUIBase 
{ 
	public UILabel m_Title;
	public UILabel m_Message;
	public UILabel m_OK;
	public UILabel m_Cancel;
	public GameObject m_CancelButton;
	public GameObject m_InputBox;

	/// <summary>
	/// Typed as Delegate so it can hold either a deResult or the System.Action passed in by
	/// InitSimpleA; OnOKClick checks the runtime type before calling it.
	/// </summary>
	private Delegate mResultHandler;

	private deSubmit mSubmitHandler;

	private deResultSubmit mResultSubmitHandler;

	public delegate void deResult(bool result);
	public delegate bool deResultSubmit(bool result, string text);
	public delegate bool deSubmit(string text);

	public void InitSimple(string message)
	{
		InitComplex(null, message, COCLocalization.L.DC_TITLE, COCLocalization.L.DC_OK, null);
	}

	public void InitSimple(string message, string title)
	{
		InitComplex(null, message, title, COCLocalization.L.DC_OK, null);
	}

	public void InitSimple(string message, string title, string ok)
	{
		InitComplex(null, message, title, ok, null);
	}

	public void InitSimple(deResult resultHandler, string message)
	{
		InitComplex(resultHandler, message, COCLocalization.L.DC_TITLE, COCLocalization.L.DC_OK, null);
	}

	/// <summary>
	/// Static, so it acts on the shared EFGlobal dialog instance; the Action takes no argument and
	/// is only run by OnOKClick, never on cancel.
	/// </summary>
	public static void InitSimpleA(System.Action resultHandler, string message)
	{
		if (EFGlobal.isInResetMode)
			return;
		EFGlobal.instance.dialogUI.InitReset(resultHandler, message, COCLocalization.L.DC_TITLE, COCLocalization.L.DC_OK, null);
	}

	/// <summary>
	/// Static shortcut on the shared instance that always shows the Cancel button with its
	/// localized label.
	/// </summary>
	public static void InitComplexR(deResult resultHandler, string message)
	{
		EFGlobal.instance.dialogUI.InitComplex(resultHandler, message, COCLocalization.L.DC_TITLE, COCLocalization.L.DC_OK, COCLocalization.L.DC_CANCEL);
	}

	public void InitSimple(deResult resultHandler, string message, string title)
	{
		InitComplex(resultHandler, message, title, COCLocalization.L.DC_OK, null);
	}

	public void InitSimple(deResult resultHandler, string message, string title, string ok)
	{
		InitComplex(resultHandler, message, title, ok, null);
	}

	public void InitComplex(deResult resultHandler, string message)
	{
		InitComplex(resultHandler, message, COCLocalization.L.DC_TITLE, COCLocalization.L.DC_OK, COCLocalization.L.DC_CANCEL);
	}

	public void InitComplex(deResult resultHandler, string message, string title)
	{
		InitComplex(resultHandler, message, title, COCLocalization.L.DC_OK, COCLocalization.L.DC_CANCEL);
	}

	public void InitComplex(deResult resultHandler, string message, string title, string ok)
	{
		InitComplex(resultHandler, message, title, ok, COCLocalization.L.DC_CANCEL);
	}
	
	public void InitComplex(deResult resultHandler, string message, string title, string ok, string cancel)
	{
		if (EFGlobal.isInResetMode)
			return;
		InitReset(resultHandler, message, title, ok, cancel);
	}

	public void InitInput(deSubmit resultHandler)
	{
		InitInput(resultHandler, COCLocalization.L.DC_TITLE, string.Empty, COCLocalization.L.DC_OK);
	}

	public void InitInput(deSubmit resultHandler, string title)
	{
		InitInput(resultHandler, title, string.Empty, COCLocalization.L.DC_OK);
	}

	public void InitInput(deSubmit resultHandler, string title , int maxChar)
	{
		// Passes focus true and a null cancel, so the input is selected and the Cancel button is
		// hidden.
		InitInput(resultHandler, title, string.Empty, COCLocalization.L.DC_OK, null, true, maxChar);
	}

	public void InitInput(deSubmit resultHandler, string title, string defaultText)
	{
		InitInput(resultHandler, title, defaultText,COCLocalization.L.DC_OK);
	}

	public void InitInput(deSubmit resultHandler,string title, string defaultText, string ok)
	{
		InitInput(resultHandler, title, defaultText, ok, null, false);
	}
	
	/// <summary>
	/// The default maxChar of 10 applies to every overload above that does not pass its own limit.
	/// </summary>
	public void InitInput(deSubmit resultHandler, string title, string defaultText, string ok, string cancel, bool focus, int maxChar = 10)
	{
		if (EFGlobal.isInResetMode)
			return;
		Open(true);

		mSubmitHandler = resultHandler;
		mResultHandler = null;
		mResultSubmitHandler = null;

		m_Title.text = title;
		m_OK.text = ok;
		
		m_InputBox.SetActive( true );
		UIInput input = m_InputBox.GetComponent<UIInput>();
		input.maxChars = maxChar;
		input.text = defaultText;
		input.selected = focus;

		m_Message.gameObject.SetActive(false);
		
		// A null cancel hides the button, and any non-null string shows it.
		if(cancel == null)
		{
			m_CancelButton.SetActive(false);
		}
		else
		{
			m_CancelButton.SetActive(true);
		}
	}

	public void InitInput(deResultSubmit resultHandler , string title, string defaultText, string ok, string cancel, bool focus, int maxChars)
	{
		Open(true);        
		
		mResultSubmitHandler = resultHandler;
		mSubmitHandler = null;
		mResultHandler = null;
        
		m_Title.text = title;
        m_OK.text = ok;
        m_Cancel.text = cancel;
        
        m_InputBox.SetActive(true);
        UIInput input = m_InputBox.GetComponent<UIInput>();
        input.text = defaultText;
		input.selected = focus;
        input.maxChars = maxChars;

		m_Message.gameObject.SetActive(false);
        
        if (cancel == null)
            m_CancelButton.SetActive(false);
        else
            m_CancelButton.SetActive(true);
	}
	
	public void InitReset(deResult resultHandler, string message, string title)
	{
		InitReset(resultHandler, message, title, COCLocalization.L.DC_OK, null);
	}

	public void InitReset(deResult resultHandler, string message, string title, string ok)
	{
		InitReset(resultHandler, message, title, ok, null);
	}
	
	/// <summary>
	/// Private and typed as Delegate so both deResult and Action handlers can be stored; it has no
	/// reset-mode check of its own.
	/// </summary>
	void InitReset(Delegate resultHandler, string message, string title, string ok, string cancel)
	{
		Open(true);
		
		if(cancel == null)
		{
			m_CancelButton.SetActive(false);
		}
		else
		{
			m_CancelButton.SetActive(true);
		}
		
		m_Title.text	 = title;
		m_Message.text   = message;
		m_OK.text        = ok;
		m_Cancel.text    = cancel;
		
		mResultHandler   = resultHandler;
		mSubmitHandler = null;
		mResultSubmitHandler = null;

		m_InputBox.SetActive(false);

		m_Message.gameObject.SetActive(true);
	}
	
	void OnOKClick() 
	{
		if (mSubmitHandler != null)
		{
			UIInput input = m_InputBox.GetComponent<UIInput>();
			// A false return leaves the dialog open with the handler still stored, so the user can
			// edit the text and press OK again.
			if(!mSubmitHandler(input.text)) return;
			mSubmitHandler = null;
		}

		// The dialog is closed before any callback runs, so a callback can reopen this same dialog
		// with new content.
		Close();

		if (mResultHandler != null)
		{
			// The handler is copied and the field cleared before the call, so a callback that
			// stores a new handler keeps it.
			Delegate handler = mResultHandler;
			mResultHandler = null;
			
			if(handler is deResult)
				(handler as deResult)(true);
			else if(handler is System.Action)
				(handler as System.Action)();
		}

		if(mResultSubmitHandler != null)
		{
			// Runs after Close, so a false return only leaves the handler stored and does not keep
			// the panel open.
			UIInput input = m_InputBox.GetComponent<UIInput>();
			if(!mResultSubmitHandler(true,input.text)) return;
			mResultSubmitHandler = null;
		}
	}
	
	void OnCancelClick() 
	{
		Close();

		if (mResultHandler != null)
		{
			// An Action handler becomes null here, so it is cleared without being called on
			// cancel.
			deResult handler = mResultHandler as deResult;
			mResultHandler = null;
			
			if(handler != null)
				handler(false);
		}

		if (mResultSubmitHandler != null)
		{
			deResultSubmit handler = mResultSubmitHandler;
			mResultSubmitHandler = null;
			
			// Cancel reports an empty string, not the text the user typed.
			handler(false, string.Empty);
		}
	}

	/// <summary>
	/// Treats a submit the same as an OK click, ignoring the text argument and reading the input
	/// box directly.
	/// </summary>
	void OnSubmit(string text)
	{	
		OnOKClick();
	}
	
	/// <summary>
	/// Only hides the panel: no handler is called or cleared, so any stored handler stays until the
	/// next Init replaces it.
	/// </summary>
	public void CloseDialog()
	{
		Close();
	}
}
