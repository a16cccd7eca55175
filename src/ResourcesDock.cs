using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The player's gold, on the match-3 main menu.
/// </summary>
public class ResourcesDock : MonoBehaviour
{
    public Text GoldText;

    public void DelayedStart()
    {
        GoldText.text = Singleton<GameManager>.Instance.Player.GetGoldCountGlobal().ToString();
    }
}
