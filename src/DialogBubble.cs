using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A speech bubble: ShowText puts a line in it and shows it, HideBubble takes it away.
/// </summary>
public class DialogBubble : MonoBehaviour
{
    public Text BubbleText;

    public void InitBubble()
    {
        BubbleText.text = string.Empty;
        HideBubble();
    }

    public bool IsShowing()
    {
        return gameObject.activeSelf;
    }

    public void HideBubble()
    {
        gameObject.SetActive(false);
    }

    public IEnumerator ShowText(string text)
    {
        BubbleText.text = text;
        gameObject.SetActive(true);
        yield break;
    }
}
