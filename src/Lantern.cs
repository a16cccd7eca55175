using UnityEngine;

public class Lantern : MonoBehaviour
{
    // Use this for initialization
    void Awake()
    {
        // Subscribed in Awake and removed in OnDestroy so a destroyed lantern is never called by
        // the event.
        EventManager.OnPlayFinalCaveAnimation += OnPlayFinalCaveAnimation;
    }

    void OnDestroy()
    {
        EventManager.OnPlayFinalCaveAnimation -= OnPlayFinalCaveAnimation;
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnPlayFinalCaveAnimation(EventData e)
    {
    }
}
