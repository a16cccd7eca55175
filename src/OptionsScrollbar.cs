using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// An options slider: holds the Scrollbar the window listens to.
/// </summary>
public class OptionsScrollbar : MonoBehaviour
{
    public Scrollbar AScrollbar;
}
