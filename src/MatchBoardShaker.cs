using UnityEngine;

/// <summary>
/// The board's shaker: MatchBoard keeps a place for one (BoardShaker), and nothing here shakes yet.
/// </summary>
public class MatchBoardShaker : MonoBehaviour
{
}
