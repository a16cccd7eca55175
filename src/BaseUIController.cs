using UnityEngine;

/// <summary>
/// A window: Show slides it in to STOP_POSITION, Hide slides it out and switches it off. Windows
/// whose own Awake hides this one still work: the rect is looked up when first used.
/// </summary>
public class BaseUIController : MonoBehaviour
{
    // A dynamic window is created when needed and starts shown; the others start hidden.
    public bool Dynamic;
    public bool ClickOutside = true;
    protected bool _isHiding;
    private RectTransform _rect;

    protected RectTransform myRect
    {
        get
        {
            if (_rect == null)
            {
                _rect = GetComponent<RectTransform>();
            }
            return _rect;
        }
    }

    protected virtual void Awake()
    {
        if (!Dynamic)
        {
            gameObject.SetActive(false);
        }
    }

    public virtual bool OpenForm(EventData e)
    {
        return true;
    }

    public virtual void ReInit()
    {
        _isHiding = false;
    }

    public virtual void Show()
    {
        gameObject.SetActive(true);
        LeanTween.cancel(gameObject);
        _isHiding = false;
        myRect.anchoredPosition3D = UIConsts.START_POSITION;
        LeanTween.value(gameObject, UIConsts.START_POSITION, UIConsts.STOP_POSITION, UIConsts.SHOW_TWEEN_TIME).setEase(UIConsts.SHOW_EASE).setOnUpdate((Vector3 val) =>
        {
            myRect.anchoredPosition3D = val;
        }).setOnComplete(OnShowed);
    }

    public virtual void Hide()
    {
        LeanTween.cancel(gameObject);
        _isHiding = true;
        LeanTween.value(gameObject, myRect.anchoredPosition3D, UIConsts.START_POSITION, UIConsts.SHOW_TWEEN_TIME).setOnUpdate((Vector3 val) =>
        {
            myRect.anchoredPosition3D = val;
        }).setOnComplete(() =>
        {
            gameObject.SetActive(false);
            _isHiding = false;
            OnHided();
        });
    }

    protected virtual void OnShowed()
    {
    }

    protected virtual void OnHided()
    {
    }

    /// <summary>
    /// Scales the window down to fit the screen's height.
    /// </summary>
    public void TryRescale()
    {
        float scale = Mathf.Min(1f, Screen.height / myRect.rect.height);
        transform.localScale = new Vector3(scale, scale, 1f);
    }

    /// <summary>
    /// With ClickOutside, a click outside the window's rect hides it.
    /// </summary>
    protected void UpdateInput()
    {
        if (!ClickOutside || _isHiding || !Input.GetMouseButtonDown(0))
        {
            return;
        }
        Rect rect = myRect.rect;
        Vector3 point = Input.mousePosition - new Vector3(Screen.width / 2f, Screen.height / 2f, 0f) - myRect.position;
        if (point.x < rect.x || point.x > rect.x + rect.width || point.y < rect.y || point.y > rect.y + rect.height)
        {
            Hide();
        }
    }
}
