using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Routes a click on its object's Button to "<object name>OnClick" on the object and the
/// controllers above it.
/// </summary>
public class UIButton : MonoBehaviour
{
    void Awake()
    {
        Button button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnButtonClick);
        }
    }

    private void OnButtonClick()
    {
        if (enabled)
        {
            SendMessageUpwards(gameObject.name + "OnClick");
        }
    }

    public void Disable()
    {
        enabled = false;
    }
}
