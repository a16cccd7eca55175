/*
 * Plays a scripted dialog with Finley in a speech bubble, one speech at a time, with voice audio,
 * then hands control back to the rest of the UI. OpenForm shows the window and, half a second
 * later, starts the "outro" dialog if the player is fully upgraded, otherwise the "Finley" dialog.
 * ShowNextSpeech, PlayVoiceCoroutine and CompleteSpeech form a loop that advances on a mouse click
 * or after the clip or a text-length delay. They share _currentSpeech, _canClick, _isDialog and
 * _dialogName, which keep a stale coroutine from advancing a speech twice. When the speeches run
 * out, OnEndDialog hides the window and may raise a follow-up event.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class FinleyWindowUIController : BaseUIController
{
	protected DialogBubble m_Bubble;
	private List<Speech> _speeches;
	/// <summary>
	/// Index into _speeches of the speech on screen; -1 before the first, so the first increment
	/// lands on 0.
	/// </summary>
	private int _currentSpeech;
	private bool _isDialog;
	/// <summary>
	/// True only while the shown speech may be advanced; cleared as soon as it is completed, so one
	/// speech cannot complete twice.
	/// </summary>
	private bool _canClick;
	private string _dialogName;
    /// <summary>
    /// From the event's "param" entry; "replay" suppresses the end-of-dialog events and forces the
    /// upgrades UI set on hide.
    /// </summary>
    private string _param = string.Empty;
    private AudioSource _aSource;

	private void Awake() {
		Transform panel = transform.Find("FinleyWindow_Fon");

		m_Bubble = panel.Find("FinleyBigBubble").GetComponent<DialogBubble>();

		_isDialog = false;
		// Unless Dynamic, the window starts inactive and OpenForm activates it.
		if (!Dynamic) {
			gameObject.SetActive(false);
		}

        _aSource = gameObject.AddComponent<AudioSource>();
        // The volume is read again in OpenForm, so a change to the user setting after Awake still
        // applies.
        _aSource.volume = Singleton<GameManager>.Instance.Settings.User.VoiceVolume;
	}


	public override bool OpenForm(EventData e)
	{
		TryRescale();

        // Expects a string under "param".
        _param = (string)e.Data["param"];
        _isDialog = true;

        gameObject.SetActive(true);
		
        Invoke("StartDialogs", 0.5f);

        _aSource.volume = Singleton<GameManager>.Instance.Settings.User.VoiceVolume;

		return true;	
	}

	private void StartDialogs() {
        if (Singleton<GameManager>.Instance.Player.IsAllUpgraded())
		{
			ShowDialog("outro");
		} else
		{
			ShowDialog("Finley");
		}
	}

	void Update () 
	{	
		// Clicks count only once the voice delay has set _canClick; earlier clicks are dropped,
		// not queued.
		if (_isDialog && _canClick && Input.GetMouseButtonDown(0))
		{	
			CompleteSpeech();
		}	
	}

	private void ButtonSkipOnClick()
	{
		if (_isDialog && _canClick && Input.GetMouseButtonDown(0))
		{	
			CompleteSpeech();
		}	
	}

    public override void ReInit()
    {
        base.ReInit();
    }

    #region Dialogs
    private void ShowDialog(string dialogName)
	{
		_isDialog = true;

		_currentSpeech = -1;
		_canClick = false;

		_dialogName = dialogName;
		DialogsData dialogs = Singleton<GameManager>.Instance.GameData.XMLdialogsData[_dialogName];
		_speeches = dialogs.Speeches;

		ShowNextSpeech();
	}

	protected void ShowNextSpeech()
	{		
		_currentSpeech++;
		_canClick = false;

		// Past the last speech the dialog ends; an empty list ends at once.
		if (_currentSpeech >= _speeches.Count)
		{
			OnEndDialog();
			return;
		}

		Speech speech = _speeches[_currentSpeech];

		if (speech.speaker != null && speech.text != null)
		{
			// Text and voice clip share the key dialogName_text, e.g. dialog "Finley" with text
			// "greet" gives "Finley_greet".
			string text = Localer.GetText(_dialogName + "_" + speech.text);
			text = text.Replace("[User]", Singleton<GameManager>.Instance.Player.Name);

			// Wait before the voice starts and clicks are allowed: 0.3 s, or 0.6 s when the bubble
			// still reports showing.
			float lengthDelay = 0.3f;
			
			if (IsBubbleShowing())
			{
				lengthDelay *= 2f;
			}

			ShowText(text, speech.bubbleSize);
			// Fallback length when no clip exists: 0.08 s per character, so a 50-character line
			// auto-advances after 4 s.
			StartCoroutine(PlayVoiceCoroutine(lengthDelay, _dialogName, _currentSpeech, text.Length * 0.08f));
		}
		else
		{            
			Debug.LogError("Something wrong with dialogs");
		}
	}
	

	protected System.Collections.IEnumerator PlayVoiceCoroutine(float adelay, string dialogName, int currentSpeech, float lengthDelay)
	{
		yield return new WaitForSeconds(adelay);


		string file = dialogName + "_" + _speeches[_currentSpeech].text;
        AudioClip clip = MusicManager.getSoundClip(file);

        // Clicks are enabled before playback, so a click can cut the voice short; CompleteSpeech
        // stops the source.
        _canClick = true;
        if (clip != null)
        {
            _aSource.clip = clip;
            _aSource.Play();

		    yield return new WaitForSeconds(clip.length);
        } else {
            yield return new WaitForSeconds(lengthDelay);
        }

		// If a click already advanced the speech, or another dialog started, during the wait, this
		// coroutine does nothing.
		if (_canClick && _dialogName == dialogName && _currentSpeech == currentSpeech && _isDialog)
		{
			CompleteSpeech();
		}
	}
	

	protected void CompleteSpeech()
	{
		_canClick = false;
        _aSource.Stop();
		
		// The next speech follows after 0.1 s, or 0.3 s when a bubble had to be hidden first.
		float delay = 0.1f;

		if (HideBubble())
		{
			delay = 0.3f;
		}

		// On the last speech, clearing _isDialog blocks clicks and auto-advance before
		// ShowNextSpeech calls OnEndDialog.
		if (_currentSpeech + 1 >= _speeches.Count)
		{
			_isDialog = false;
		}

		Invoke("ShowNextSpeech", delay);
	}

	#endregion

	#region Bubbles
	/// <summary>
	/// Returns whether a hide was started; CompleteSpeech uses this to pick its delay.
	/// </summary>
	public bool HideBubble()
	{
		if (m_Bubble != null && m_Bubble.IsShowing())
		{
			m_Bubble.HideBubble();
			return true;
		}

		return false;
	}

	protected void CreateBubble(string bubbleSize)
	{
		if (m_Bubble == null)
		{
			return;
		}

		// With the bubble's buttons off, clicks are handled by Update instead.
		m_Bubble.GetComponent<UIButton>().enabled = false;
        m_Bubble.GetComponent<Button>().enabled = false;
		m_Bubble.InitBubble();
	}
			
		
	public bool IsBubbleShowing()
	{
		if (m_Bubble == null)
		{
			return false;
		}

		return m_Bubble.IsShowing();
	}
	#endregion

	public void ShowText(string realText, string bubbleSize)
	{        
        CreateBubble(bubbleSize);
        StartCoroutine(m_Bubble.ShowText(realText));
	}

	#region
	private void OnEndDialog()
	{
		_isDialog = false;
		Hide();

        // In replay mode nothing further is raised.
        if (_param == "replay")
        {

        } else {
    		// Fully upgraded: open the confirm window as "final_message"; otherwise signal the
    		// tutorial to show the restore arrow.
    		if (Singleton<GameManager>.Instance.Player.IsAllUpgraded())
    		{	
				var e = new EventData("OnOpenFormNeededEvent");
				e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
	            e.Data["type"] = "final_message";
	            e.Data["parameter"] = string.Empty;
	            Singleton<GameManager>.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    		} 
    		else
    		{
                var e = new EventData("OnTutorSignalEvent");
                e.Data["id"] = -1;
                e.Data["message"] = "show_restore_arrow";
                Singleton<GameManager>.Instance.EventManager.CallOnTutorSignalEvent(e);
    		}
        }
	}

	#endregion

    public override void Hide()
    {
        _aSource.Stop();
        _aSource.clip = null;
        base.Hide();

        // Needs a BlurOptimized on Camera.main; blur ramps from 0 to 1 over 1 s, then is disabled.
        UnityStandardAssets.ImageEffects.BlurOptimized blur = Camera.main.transform.GetComponent<UnityStandardAssets.ImageEffects.BlurOptimized>();
        blur.enabled = true;
        blur.blurSize = 0f;
        LeanTween.value(Camera.main.gameObject, blur.blurSize, 1f, 1f).setOnUpdate((float val) => {
            blur.blurSize = val;
        }).setOnComplete(() => {blur.enabled = false;}); 

        // The upgrades set comes back after the Finley dialog or any replay, but not after a
        // first-time outro.
        if (_dialogName != "outro" || _param == "replay")
        {
            ShowUISet("upgrades", true);
        }
    }

	private void ShowUISet(string setid, bool force)
    {
        EventData e = new EventData("OnUISwitchNeededEvent");
        e.Data["setid"] = setid;
        e.Data["force"] = force;
        Singleton<GameManager>.Instance.EventManager.CallOnUISwitchNeededEvent(e);
    }
}
