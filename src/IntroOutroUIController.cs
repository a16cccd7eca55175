/*
 * Hosts the intro/outro cinematic as a UI form. OpenForm hides the main menu, activates the castle
 * and starts the keeper's Play with the event's "parameter". When the keeper reports completion,
 * the player's intro/outro state advances. Hide then restores the menu and board, raises
 * OnIntroOutroShowedEvent with the same parameter and fades the form out over 1 s before
 * deactivating it.
 */
using UnityEngine;

public class IntroOutroUIController : BaseUIController
{
	private IntroOutroKeeper _keeper;
	private CanvasGroup _group;

	private GameObject _clicksCatcherObject;
	private GameObject _mainMenuObject;
    private GameObject _board;
    private string _parameter = string.Empty;

	public override bool OpenForm (EventData e)
	{
        GameObject uiCanvas = GameObject.Find("UICanvas");
		_clicksCatcherObject = uiCanvas.transform.Find("ClicksCatcher").gameObject;
		_mainMenuObject = uiCanvas.transform.Find("match_3_main_menu").gameObject;

		_mainMenuObject.SetActive(false);
		
		// Must run before Play, because it looks up _keeper.
		ReInit();
		TryRescale();
        _parameter = (string)e.Data["parameter"];

        _board = GameObject.FindGameObjectWithTag("Board");
        _board.GetComponent<IntroAnimationKeeper>().DayCastle.transform.parent.gameObject.SetActive(true);
		StartCoroutine(_keeper.Play(_parameter));
		
		return true;
	}

	public override void ReInit ()
	{
		base.ReInit ();
        GameObject panel = transform.Find("IntroOutroScreen").gameObject;
		_keeper = panel.GetComponent<IntroOutroKeeper>();
        if (_group == null) _group = gameObject.AddComponent<CanvasGroup>();
        // Hide faded the group out, so a second open shows it again.
        _group.alpha = 1f;
	}

	public override void Show ()
	{
        gameObject.SetActive(true);
        _isHiding = true;		
        // Placed directly at the stop position, with no slide tween.
        myRect.anchoredPosition3D = UIConsts.STOP_POSITION;
        _isHiding = false;
        OnShowed();
	}

    public override void Hide()
    {
    	_isHiding = true;
		_mainMenuObject.SetActive(true);

        _board.SetActive(true);
        _board.GetComponent<IntroAnimationKeeper>().DayCastle.transform.parent.gameObject.SetActive(false);

        EventData e = new EventData("OnIntroOutroShowedEvent");
        e.Data["parameter"] = _parameter;
        Singleton<GameManager>.Instance.EventManager.CallOnIntroOutroShowedEvent(e);

        Singleton<GameManager>.Instance.EventManager.CallOnHideWindowEvent(null);
		// Voice fades over the standard show tween time while the form's alpha goes from 1 to 0
		// over 1 s.
		_keeper.FadeOutSound(UIConsts.SHOW_TWEEN_TIME);
        LeanTween.value(_group.gameObject, 1f, 0f, 1).setOnUpdate((float val) => {
			_group.alpha = val;
		}).setOnComplete(()=> {
			_keeper.Pause();
            gameObject.SetActive(false);
            _isHiding = false;
        	OnHided();
		});
    }

	public void OnIntroOutroCompleted()
	{
		ChangeIntroOutroState();
		Hide();

		Singleton<GameManager>.Instance.GameFlow.RestoreSoundVolume();
	}

	/// <summary>
	/// Only None→IntroShowed and OutroNeeded→OutroShowed change; other states are kept.
	/// </summary>
	private void ChangeIntroOutroState()
	{
		EIntroOutroState state = Singleton<GameManager>.Instance.Player.IntroOutroState;
		if (state == EIntroOutroState.None)
		{
			Singleton<GameManager>.Instance.Player.IntroOutroState = EIntroOutroState.IntroShowed;
		} 
		else if (state == EIntroOutroState.OutroNeeded)
		{
			Singleton<GameManager>.Instance.Player.IntroOutroState = EIntroOutroState.OutroShowed;
		} 
	}
}
