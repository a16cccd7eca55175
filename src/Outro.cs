using UnityEngine;

/// <summary>
/// The ending sequence on its object: Play starts it over, fading the object in.
/// </summary>
public class Outro : MonoBehaviour
{
    private const float FADE_TIME = 3f;

    public void Play()
    {
        CanvasGroup group = GetComponent<CanvasGroup>();
        LeanTween.cancel(gameObject);
        group.alpha = 0f;
        LeanTween.value(gameObject, 0f, 1f, FADE_TIME).setOnUpdate((float val) => {
            group.alpha = val;
        });
    }
}
