using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A slot of the obstacle items dock: the item's icon with the count of it held.
/// </summary>
public class ObstacleItemSlotController : MonoBehaviour
{
    public Text CountText;

    public void SetCount(int count)
    {
        CountText.text = count + "";
    }
}
