/*
 * Drives one voice-message bubble in chat, showing the clip length, a play or stop icon, a waiting
 * marker and a fill bar for playback progress. SetMessageData loads the length and message id. A
 * click either asks XCChatManager to fetch the voice data or, once Data is set, hands the bubble
 * to it for playback. The manager reports back through OnPlay and OnStop.
 */
using UnityEngine;
using System;

public class UIAudioPlayer : MonoBehaviour 
{
	public UILabel m_Time;
    public UISprite m_Prog;
	public UISprite m_Control;
	public GameObject m_Wait;
	byte[] _data;
	int _length;
	string _mid;

    AudioSource _source;

    void Update()
    {
        if (_source != null)
        {
            if (_source.isPlaying)
            {
                SetTimeAndProgress((int)_source.time, _source.time / _source.clip.length);
            }
            else
            {
                // When the clip has ended, the manager is told to stop this player and the source
                // reference is dropped, which ends progress updates.
                OnDisable();
            }
        }
    }

    void OnDisable()
    {
        XCChatManager.instance.StopAudio(this);
        _source = null;
    }

	public void OnClick()
	{
		if ( this.HasData )
		{
			XCChatManager.instance.OnClickAudioPlayer(this);
		}
		else if ( _mid != null && XCChatManager.instance.FetchVoiceData(this) )
		{
			this.UpdateGUI(XCChatManager.RecType.Stoping);
		}
	}

	public void UpdateGUI(XCChatManager.RecType rec)
	{
		if ( this.HasData )
		{
			UpdateGUI();
		}
		else
		{
            m_Control.enabled = false;
			switch (rec)
			{
			case XCChatManager.RecType.Stoping:
				m_Wait.SetActive(true);
				break;
			default:
				if( _mid != null )
				{	// 如果有 MessageId 显示控制按钮
                    m_Control.enabled = true;
					m_Control.spriteName = "V2-ChatPlay";
				}
				m_Wait.SetActive(false);
                SetTimeAndProgress(0, 0f);
				break;
			}
		}
	}

	void UpdateGUI()
	{
        m_Wait.SetActive(false);

        m_Control.enabled = true;
        if (_source != null)
        {
            m_Control.spriteName = "V2-ChatStop";
        }
        else
        {
            m_Control.spriteName = "V2-ChatPlay";
            SetTimeAndProgress(_length, 0f);
        }
	}

    public void OnStop()
    {
        _source = null;
        UpdateGUI();
    }

    public void OnPlay(AudioSource source)
    {
        _source = source;
        UpdateGUI();
    }

	public void SetTime(int time)
	{
		if (time >= 60)
		{
			// Splits seconds into minutes and seconds, e.g. 75 gives 1'15" and 45 gives 45".
			int fen = time / 60;
			time -= fen * 60;
			m_Time.text = fen + "'"+ time + "\"";
		}
		else
		{
			m_Time.text = time + "\"";
		}
    }

    public void SetTimeAndProgress(int time, float progress)
    {
        SetTime(time);

        m_Prog.fillAmount = progress;
    }

	public void SetMessageData(EZProtocol.GlobalChatMessage msg)
	{
		this.ClearData();
        // The length arrives as text in chatMessage, and any trailing double quotes are trimmed
        // before it is parsed.
        _length = System.Convert.ToInt32(msg.chatMessage.TrimEnd('"'));
		_mid = msg.d_message_id;
		this.UpdateGUI(XCChatManager.RecType.Idle);
		this.SetTime(_length);
	}

	public void ClearData()
	{
		_data = null;
        OnDisable();
    }

	public bool HasData
	{
		get { return _data != null; }
	}

	public byte[] Data{
		get{ return _data;}
		// A null value is stored as an empty array, so HasData becomes true after any assignment.
		set{ _data = ( value == null ) ? new byte[0] : value; this.UpdateGUI(); }
	}

	public int Length
	{
		get{return _length;}
		set{ _length = value;}
	}

	public string MessageId
	{
		get{ return _mid;}
	}
}
