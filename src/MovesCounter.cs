using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The moves left, on the match-3 main menu: shown once the board is up, then after every move.
/// </summary>
public class MovesCounter : MonoBehaviour
{
    public Text MovesText;

    public void DelayedStart()
    {
        EventManager.OnChangeMovesEvent += OnChangeMoves;
        OnChangeMoves(null);
    }

    private void OnDestroy()
    {
        EventManager.OnChangeMovesEvent -= OnChangeMoves;
    }

    private void OnChangeMoves(EventData e)
    {
        MovesText.text = Singleton<GameManager>.Instance.Player.MatchBoardData.MoveCount.ToString();
    }
}
