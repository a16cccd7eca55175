/*
 * On start, shows the player's global level number and level name as "number / name", and on
 * request switches to the debug level list scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class MatchBoardGUI : MonoBehaviour
{
    public Text LevelNameText;

    // Use this for initialization
    public void Start()
    {
        LevelNameText.text = Singleton<GameManager>.Instance.Player.CurrentLevelNumberGlobal + " / " + Singleton<GameManager>.Instance.Player.GetCurrentLevelName();
    }

    public void ShowLevelSelectScreen()
    {
        Singleton<GameManager>.Instance.GameFlow.TransitToScene(UIConsts.SCENE_ID.DEBUG_LEVELLIST);
    }
}
