/*
 * Animates the arrow's child Image with LeanTween: a Set method picks the swing direction,
 * ShowArrow fades alpha up and starts an endless swing between rest and SWING along that
 * direction, and HideArrow cancels both, fades alpha out, then switches the object off.
 */
using UnityEngine;

/// <summary>
/// A tutorial arrow: it swings along its direction while shown, and fades in and out.
/// </summary>
public class ArrowScript : MonoBehaviour
{
    private const float SWING = 0.3f;
    private const float SWING_TIME = 0.5f;
    private const float FADE_TIME = 0.5f;

    private Vector3 _direction = Vector3.up;

    public void SetFromTopToBottom()
    {
        _direction = -Vector3.up;
    }

    public void SetFromRightToLeft()
    {
        _direction = new Vector3(-1f, 0f, 0f);
    }

    public void SetFromLeftToRight()
    {
        _direction = new Vector3(1f, 0f, 0f);
    }

    public void ShowArrow()
    {
        gameObject.SetActive(true);
        Transform image = transform.Find("Image");
        SpriteRenderer sprite = image.GetComponent<SpriteRenderer>();
        // Cancelling first stops a running fade or swing chain, so repeated shows don't stack
        // tweens, and the swing restarts from the rest point.
        LeanTween.cancel(image.gameObject);
        image.localPosition = Vector3.zero;
        LeanTween.value(image.gameObject, sprite.color.a, 1f, FADE_TIME).setOnUpdate((float val) =>
        {
            sprite.color = new Color(1f, 1f, 1f, val);
        });
        Swing(image, 1f);
    }

    private void Swing(Transform image, float to)
    {
        // The to value flips between 1 and 0: one leg goes to 0.3 along the direction, the next
        // goes back to rest. _direction is read on each leg, so a Set call shows from the next leg
        // on.
        LeanTween.value(image.gameObject, image.localPosition, _direction * SWING * to, SWING_TIME).setEase(LeanTweenType.easeInOutSine).setOnUpdate((Vector3 val) =>
        {
            image.localPosition = val;
        }).setOnComplete(() => Swing(image, 1f - to));
    }

    public void HideArrow()
    {
        Transform image = transform.Find("Image");
        SpriteRenderer sprite = image.GetComponent<SpriteRenderer>();
        LeanTween.cancel(image.gameObject);
        LeanTween.value(image.gameObject, sprite.color.a, 0f, FADE_TIME).setOnUpdate((float val) =>
        {
            sprite.color = new Color(1f, 1f, 1f, val);
        }).setOnComplete(() => gameObject.SetActive(false));
    }
}
