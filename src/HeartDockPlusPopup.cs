/*
 * Shows a floating counter label that starts out invisible. StartAnimation fades the label in and
 * moves it upward, then after two seconds fades the whole group out and destroys the object.
 */
using UnityEngine;
using UnityEngine.UI;

public class HeartDockPlusPopup : MonoBehaviour
{
    public Text CounterText;

    // Use this for initialization
    void Start()
    {
        // The label starts fully transparent, so it stays hidden until StartAnimation fades its
        // alpha up to 1.
        var color = CounterText.color;
        color.a = 0;
        CounterText.color = color;
    }

    public void StartAnimation()
    {
        StartCoroutine(StartPopupAnimationCoroutine());
    }

    public void SetAmount(int amount)
    {
        // Positive amounts get an explicit plus sign, so 3 shows "+3"; zero and negative amounts
        // print unchanged, so -2 shows "-2".
        if (amount > 0)
        {
            CounterText.text = string.Format("+{0}", amount);
        }
        else
        {
            CounterText.text = amount.ToString();
        }
    }

    System.Collections.IEnumerator StartPopupAnimationCoroutine()
    {
        LeanTween.textAlpha(CounterText.GetComponent<RectTransform>(), 1, 0.5f);
        LeanTween.moveLocalY(CounterText.gameObject, 20, 2);

        yield return new WaitForSeconds(2.0f);

        CanvasGroup canvasGroup = gameObject.GetComponent<CanvasGroup>();
        LeanTween.value(gameObject, 1, 0, 0.5f).setOnUpdate((float val) =>
        { canvasGroup.alpha = val; });

        // The object is destroyed one second after the 0.5 s group fade starts, so the fade
        // finishes first.
        Destroy(gameObject, 1f);
    }
}
