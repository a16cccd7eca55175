/*
 * Fades an info panel's CanvasGroup in and out with LeanTween. Clicks toggle the panel, and
 * IsLocked blocks clicks while a fade runs. The force variants set the end state at once and clear
 * the lock. Awake must run first, because it caches the panel object and hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class MinigameInfoShower : MonoBehaviour
{
    private const float SHOW_HIDE_SPEED = 0.2f;

    public Text Text;
    public CanvasGroup Group;

    GameObject _object;

    public bool IsLocked = false;

    public void CloseInfoOnClick()
    {
        if (!IsLocked)
        {
            HidePopup();
        }
    }

    public void ButtonInfoOnClick()
    {
        if (!IsLocked)
        {
            // Only a fully shown panel hides on toggle; any lower alpha shows it.
            if (Group.alpha == 1)
            {
                HidePopup();
            }
            else
            {
                ShowPopup();
            }
        }
    }

    public void ShowPopupForce()
    {
        _object.SetActive(true);
        // Cancelling the running tween stops its callbacks from overwriting alpha or the lock
        // afterwards.
        LeanTween.cancel(_object);
        Group.alpha = 1f;

        IsLocked = false;
    }

    public void ShowPopup()
    {
        _object.SetActive(true);

        LeanTween.cancel(_object);
        IsLocked = true;

        // The duration scales with the distance still to go, so from alpha 0.5 it takes 0.2 × 0.5
        // = 0.1 s.
        LeanTween.value(_object, Group.alpha, 1, SHOW_HIDE_SPEED * (1 - Group.alpha)).setOnUpdate((float val) =>
        {
            Group.alpha = val;
        })
        .setOnComplete(() =>
        {
            IsLocked = false;
        });
    }

    public void HidePopupForce()
    {
        IsLocked = false;
        LeanTween.cancel(_object);
        Group.alpha = 0;
        _object.SetActive(false);
    }

    public void HidePopup()
    {
        LeanTween.cancel(_object);
        IsLocked = true;

        LeanTween.value(_object, Group.alpha, 0, SHOW_HIDE_SPEED * Group.alpha).setOnUpdate((float val) =>
        {
            Group.alpha = val;
        }).setOnComplete(() =>
        {
            // The panel is deactivated only after the fade, so it stays visible while fading.
            _object.SetActive(false);
            IsLocked = false;
        });
    }

    // Use this for initialization
    void Awake()
    {
        _object = Group.gameObject;
        _object.SetActive(false);
        Group.alpha = 0;
    }

    public void SetText(string atext)
    {
        Text.text = atext;
    }
}
