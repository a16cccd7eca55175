using UnityEngine;

/// <summary>
/// Marks an object whose tap opens an info popup: keeps the popup prefab, the parent to put it
/// under and the key of its text.
/// </summary>
public class PopupTrigger : MonoBehaviour
{
    private Object _popupPrefab;
    private Transform _parentForPopup;
    private string _textId;

    public void SetPopupPrefab(Object prefab)
    {
        _popupPrefab = prefab;
    }

    public void SetParentForPopup(Transform parent)
    {
        _parentForPopup = parent;
    }

    public void SetTextId(string textId)
    {
        _textId = textId;
    }
}
