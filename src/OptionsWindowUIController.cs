/*
 * Runs the options window. Awake finds the child controls by name and wires the volume sliders and
 * checkboxes to handlers that write straight into the game settings or player data. Refill copies
 * the stored values back into those controls each time the form opens, and shows the buttons that
 * fit the calling scene. Button handlers close the window first, then either change scene or raise
 * an open-form event for help or a confirmation dialog. Four info popups share one index,
 * _currentPopupId, with their click catchers: showing one hides the previous one, and any new
 * touch hides the open one.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OptionsWindowUIController : BaseUIController {
    private string _currentScene;
    /// <summary>
    /// Snapshot of Player.RelaxedMode taken in Refill, compared on close to tell whether the mode
    /// was changed while the window was open.
    /// </summary>
    private bool _relaxOnStart;
    private float _refreshTimer;

    public GameObject ButtonQuit { get; set; }

    public GameObject ButtonCredits { get; set; }

    public GameObject ButtonHelp { get; set; }

    public GameObject ButtonRestart { get; set; }

    public OptionsScrollbar ScrollbarMusic { get; set; }

    public OptionsScrollbar ScrollbarSound { get; set; }

    public OptionsScrollbar ScrollbarVoice { get; set; }

    public Toggle CheckboxTutorials { get; set; }

    public Toggle CheckboxRelaxedMode { get; set; }

    public Toggle CheckboxAnimations { get; set; }

    public Toggle CheckboxSkipMinigames { get; set; }

    public GameObject ModeButton { get; set; }

    void Awake() {
        ClickOutside = false;

        GameObject options_window = HelperFunctions.GetChildGameObject(gameObject, "OptionsWindow");

        _currentPopupId = -1;
        AutosizedPopup popup = null;
        GameObject popup_catcher = null;
        // The window must contain Popup_0 to Popup_3 and PopupCatcher_0 to PopupCatcher_3. Both
        // lists are filled in the same order, so one index picks a popup and its catcher together.
        for(int i = 0; i < 4; i++) {
            popup = HelperFunctions.GetChildGameObject(options_window, "Popup_"+i).GetComponent<AutosizedPopup>();
            popup.HidePopupForce();
            _popups.Add(popup);
            popup_catcher = HelperFunctions.GetChildGameObject(options_window, "PopupCatcher_"+i);
            _catchers.Add(popup_catcher);
        }

        ButtonQuit = HelperFunctions.GetChildGameObject(options_window, "ButtonQuit");
        ButtonCredits = HelperFunctions.GetChildGameObject(options_window, "ButtonCredits");
        ButtonHelp = HelperFunctions.GetChildGameObject(options_window, "ButtonHelp");
        ButtonRestart = HelperFunctions.GetChildGameObject(options_window, "ButtonRestart");

        ScrollbarMusic = HelperFunctions.GetChildGameObject(options_window, "Scrollbar_Music").GetComponent<OptionsScrollbar>();
        // Listeners are registered before the Refill call at the end of Awake, so that call
        // already routes the stored values through these handlers.
        ScrollbarMusic.AScrollbar.onValueChanged.AddListener(OnMusicValueChanged);

        ScrollbarSound = HelperFunctions.GetChildGameObject(options_window, "Scrollbar_Sound").GetComponent<OptionsScrollbar>();
        ScrollbarSound.AScrollbar.onValueChanged.AddListener(OnSoundValueChanged);

        ScrollbarVoice = HelperFunctions.GetChildGameObject(options_window, "Scrollbar_Voice").GetComponent<OptionsScrollbar>();
        ScrollbarVoice.AScrollbar.onValueChanged.AddListener(OnVoiceValueChanged);

        CheckboxTutorials = HelperFunctions.GetChildGameObject(options_window, "Checkbox_Tutorials").GetComponent<Toggle>();
        CheckboxTutorials.onValueChanged.AddListener(OnTutorialsValueChanged);

        CheckboxRelaxedMode = HelperFunctions.GetChildGameObject(options_window, "Checkbox_RelaxedMode").GetComponent<Toggle>();

        CheckboxAnimations = HelperFunctions.GetChildGameObject(options_window, "Checkbox_Animations").GetComponent<Toggle>();
        CheckboxAnimations.onValueChanged.AddListener(OnAnimationsValueChanged);

        CheckboxSkipMinigames = HelperFunctions.GetChildGameObject(options_window, "Checkbox_SkipMinigames").GetComponent<Toggle>();
        CheckboxSkipMinigames.onValueChanged.AddListener(OnSkipMinigamesValueChanged);

        ModeButton = HelperFunctions.GetChildGameObject(options_window, "ModeButton");

        // ReInit runs while the object is still active; a non-Dynamic window is then hidden until
        // OpenForm is called.
        ReInit();
        if(!Dynamic) gameObject.SetActive(false);

        Refill();
    }

    void Update() {
        // While a popup is open, a touch starting anywhere on screen closes it, regardless of what
        // was touched.
        if (_currentPopupId >= 0) {
            foreach (Touch touch in Input.touches) {
                if (touch.phase == TouchPhase.Began){
                    HidePopup();
                }
            }
        }

        UpdateInput();
    }

    public override bool OpenForm(EventData e) {
        // The caller must put the scene name under "scene" as a string, because Refill and the
        // close and animation handlers branch on it.
        _currentScene = (string)e.Data["scene"];
        TryRescale();

        Refill();

        return true;
    }

    /// <summary>
    /// Resets every control to the stored settings and closes all popups. Assigning isOn or a
    /// scrollbar value in Unity UI fires onValueChanged when the value differs, so these lines also
    /// re-save the same values through the handlers.
    /// </summary>
    private void Refill() {
        // Only the value "match3" counts as the puzzle scene; anything else, including null before
        // the first OpenForm, takes the else branch.
        if(_currentScene == "match3") {
            ButtonQuit.SetActive(true);
            ButtonRestart.SetActive(true);
            ButtonCredits.SetActive(false);
        } else {
            ButtonCredits.SetActive(true);
            ButtonQuit.SetActive(false);
            ButtonRestart.SetActive(false);
        }
        // Settings and player values must be readable here, because Awake calls Refill before any
        // OpenForm.
        CheckboxTutorials.isOn = GameManager.Instance.Settings.User.Tutorials;
        CheckboxAnimations.isOn = GameManager.Instance.Settings.User.ShowAnimations;
        CheckboxSkipMinigames.isOn = GameManager.Instance.Settings.User.SkipMinigames;
        // The snapshot is taken before the checkbox is set, so ButtonCloseOnClick compares against
        // the value present when the form opened.
        _relaxOnStart = GameManager.Instance.Player.RelaxedMode;
        CheckboxRelaxedMode.isOn = _relaxOnStart;
        ScrollbarMusic.AScrollbar.value = GameManager.Instance.Settings.User.MusicVolume;
        ScrollbarSound.AScrollbar.value = GameManager.Instance.Settings.User.SoundVolume;
        ScrollbarVoice.AScrollbar.value = GameManager.Instance.Settings.User.VoiceVolume;

        // Force-hide skips any animation; every catcher is re-enabled so each popup can be opened
        // again.
        _currentPopupId = -1;
        for(int i = 0; i < _popups.Count; i++) {
            _popups[i].HidePopupForce();
            _catchers[i].SetActive(true);
        }
    }

    public void ButtonCloseOnClick() {
        Hide();
        // In match3 nothing more happens on close. Elsewhere, if relaxed mode now differs from the
        // snapshot, for example false at open and true now, the saved level is cleared.
        if(_currentScene == "match3") {
        } else if(_relaxOnStart != GameManager.Instance.Player.RelaxedMode) {
            GameManager.Instance.Player.ClearSavedLevel();
        }
    }

    public void ButtonCreditsOnClick() {
        Hide();
        GameManager.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.CREDITS_SCENE);
    }

    public void ButtonHelpOnClick() {
        Hide();

        // The help form is asked to open at page 0, with "options" as the caller.
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.HELP;
        e.Data["caller"] = "options";
        e.Data["page"] = 0;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    public void ButtonRestartOnClick() {
        Hide();

        // Restart and quit both open the same confirmation window; only "type" differs, and the
        // parameter is an empty string.
        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        e.Data["type"] = "confirm_restart";
        e.Data["parameter"] = string.Empty;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    public void ButtonQuitOnClick() {
        Hide();

        EventData e = new EventData("OnOpenFormNeededEvent");
        e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
        e.Data["type"] = "confirm_quit";
        e.Data["parameter"] = string.Empty;
        GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
    }

    private void OnMusicValueChanged(float value) {
        GameManager.Instance.Settings.SetMusicVolume(value);
    }

    private void OnSoundValueChanged(float value) {
        GameManager.Instance.Settings.SetSoundVolume(value);
    }

    private void OnVoiceValueChanged(float value) {
        GameManager.Instance.Settings.SetVoiceVolume(value);
    }

    private void OnAmbientValueChanged(float value) {
        GameManager.Instance.Settings.SetAmbientVolume(value);
    }

    private void OnTutorialsValueChanged(bool value) {
        GameManager.Instance.Settings.SetTutorials(value);
    }

    private void ModeButtonOnClick() {
        // In either puzzle scene, changing the mode goes through a confirmation window of type
        // "relaxed_mode" instead of being applied at once.
        if(GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3_CHALLANGE ||
            GameManager.Instance.GameFlow.GetCurrentScene() == UIConsts.SCENE_ID.MATCH3)
        {
            Hide();
            EventData e = new EventData("OnOpenFormNeededEvent");
            e.Data["form"] = UIConsts.FORM_ID.CONFIRM_WINDOW;
            e.Data["type"] = "relaxed_mode";
            e.Data["parameter"] = string.Empty;
            GameManager.Instance.EventManager.CallOnOpenFormNeededEvent(e);
        } else {
            // Outside the puzzle scenes the flag is flipped at once and the checkbox is updated to
            // match.
            bool relaxed = !GameManager.Instance.Player.RelaxedMode;

            GameManager.Instance.Player.RelaxedMode = relaxed;
            CheckboxRelaxedMode.isOn = relaxed;
        }
    }

    private void OnRelaxedModeValueChanged(bool value) {
        GameManager.Instance.Player.RelaxedMode = value;
    }

    private void OnAnimationsValueChanged(bool value) {
        GameManager.Instance.Settings.User.ShowAnimations = value;

        // Only the puzzle scene is told about the change, through the event key "s"; elsewhere the
        // stored setting alone is updated.
        if(_currentScene == "match3") {
            EventData e = new EventData("OnUpdateAnimationsShowing");
            e.Data["s"] = value;
            GameManager.Instance.EventManager.CallOnUpdateAnimationsShowing(e);
        }
    }

    private void OnSkipMinigamesValueChanged(bool value) {
        GameManager.Instance.Settings.User.SkipMinigames = value;
    }

    private void AddPopupsTriggers() {
        // One loaded prefab is shared by four PopupTrigger components: the mode button and the
        // Label child of three checkboxes. Each trigger gets its own text id and uses this window
        // as the parent for the popup.
        Object resource_popup = Resources.Load("Prefabs/UI/options_window/AutosizedPopup");
        Transform parent = transform;

        PopupTrigger pt1 = ModeButton.AddComponent<PopupTrigger>();
        pt1.SetPopupPrefab(resource_popup);
        pt1.SetParentForPopup(parent);
        pt1.SetTextId("RelaxedModePopup");

        GameObject CheckboxAnimations_go = CheckboxAnimations.transform.Find("Label").gameObject;
        PopupTrigger pt2 = CheckboxAnimations_go.AddComponent<PopupTrigger>();
        pt2.SetPopupPrefab(resource_popup);
        pt2.SetParentForPopup(parent);
        pt2.SetTextId("AnimationsPopup");

        GameObject CheckboxTutorials_go = CheckboxTutorials.transform.Find("Label").gameObject;
        PopupTrigger pt3 = CheckboxTutorials_go.AddComponent<PopupTrigger>();
        pt3.SetPopupPrefab(resource_popup);
        pt3.SetParentForPopup(parent);
        pt3.SetTextId("TutorialsPopup");

        GameObject CheckboxSkipMinigames_go = CheckboxSkipMinigames.transform.Find("Label").gameObject;
        PopupTrigger pt4 = CheckboxSkipMinigames_go.AddComponent<PopupTrigger>();
        pt4.SetPopupPrefab(resource_popup);
        pt4.SetParentForPopup(parent);
        pt4.SetTextId("SkipMinigamesPopup");
    }

    public override void ReInit() {
        base.ReInit();

        // The tutorials label text is set again from Localer on each ReInit, and the restart
        // button is reset to clickable and fully opaque.
        CheckboxTutorials.transform.Find("Label").GetComponent<Text>().text = Localer.GetText("Tutorials");
        ButtonRestart.GetComponent<Button>().interactable = true;
        ButtonRestart.GetComponent<CanvasGroup>().alpha = 1.0f;
    }

    private List<AutosizedPopup> _popups = new List<AutosizedPopup>();
    private List<GameObject> _catchers = new List<GameObject>();
    /// <summary>
    /// -1 means no popup is open; otherwise it indexes both _popups and _catchers.
    /// </summary>
    private int _currentPopupId = -1;

    public void PopupCatcher_0OnClick() {
        ShowPopupClicked(0, 0f, 0f);
    }

    public void PopupCatcher_1OnClick() {
        ShowPopupClicked(1, 0f, 0f);
    }

    public void PopupCatcher_2OnClick() {
        ShowPopupClicked(2, 0f, 0f);
    }

    public void PopupCatcher_3OnClick() {
        ShowPopupClicked(3, 0f, 0f);
    }

    private void HidePopup() {
        if(_currentPopupId < 0) return;
        // The open popup's catcher was turned off while it was shown, and is turned back on here.
        _popups[_currentPopupId].HidePopup();
        _catchers[_currentPopupId].SetActive(true);
        _currentPopupId = -1;
    }

    private void ShowPopup(int id) {
        // Any other open popup is closed first, so at most one is visible at a time.
        HidePopup();

        _currentPopupId = id;
        _popups[_currentPopupId].ShowPopup();
        _catchers[_currentPopupId].SetActive(false);
    }

    private void ShowPopupClicked(int id, float xx, float yy) {
        // Clicking the catcher for the popup that is already open closes it; any other id opens
        // that popup instead.
        if(id == _currentPopupId) {
            HidePopup();
        } else {
            ShowPopup(id);
        }
    }
}
