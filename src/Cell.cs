using UnityEngine;

/// <summary>
/// One place of the board: the chip on it, the tile under it and the kind of cell it is. The chip
/// and the tile are drawn by child objects. The levels have no blockers, ice, chains, gems, gem keys
/// or crates, so the board's questions about those answer no.
/// </summary>
public class Cell : MonoBehaviour
{
    public BoardPos BoardPos;
    public int AreaIndex = -1;
    public CellType CellType;
    public ChipType ChipType;
    public TileType TileType;
    public CellAttributes ChipAttributes = new CellAttributes();
    // A locked cell's chip is on the move: it is not matched, swapped or selected.
    public bool Locked;
    public bool Enabled = true;
    public ZAction MouseOverAction;
    public GameObject ChipGameObject;
    public GameObject TileGameObject;

    private bool _showAnimations = true;
    private float _animationTime;

    public bool IsChip()
    {
        return ChipType > ChipType.CT_TopLeft;
    }

    public bool IsGlowingChip()
    {
        return ChipType == ChipType.CT_Bomb || ChipType == ChipType.CT_Amphora;
    }

    public bool IsIronBars()
    {
        return CellType == CellType.CT_IronBars;
    }

    public bool IsBlocker() { return false; }
    public bool IsIce() { return false; }
    public bool IsChain() { return false; }
    public bool IsGem() { return false; }
    public bool IsGemBlockerKey() { return false; }
    public bool IsCrate() { return false; }

    public int GetUniqueId()
    {
        return GetInstanceID();
    }

    /// <summary>
    /// Makes the chip's object show the chip type, at rest in the cell; no chip, no object.
    /// </summary>
    public void UpdateChipObject()
    {
        ChipGameObject = UpdateChild(ChipGameObject, IsChip(), ChipType.ToString());
    }

    public void UpdateTileObject()
    {
        TileGameObject = UpdateChild(TileGameObject, TileType != TileType.TT_None, TileType.ToString());
    }

    private GameObject UpdateChild(GameObject child, bool shown, string name)
    {
        if (!shown)
        {
            if (child != null)
            {
                Destroy(child);
            }
            return null;
        }
        if (child == null)
        {
            child = new GameObject(name);
            child.transform.SetParent(transform, false);
            child.AddComponent<SpriteRenderer>();
        }
        child.name = name;
        SpriteRenderer sprite = child.GetComponent<SpriteRenderer>();
        sprite.sprite = Sprite.Blank(name);
        sprite.color = Color.white;
        child.transform.localPosition = Vector3.zero;
        child.transform.localScale = Vector3.one;
        return child;
    }

    /// <summary>
    /// The idle animation: a bomb or an amphora glows while animations are shown.
    /// </summary>
    public void UpdateAnimations(float dt)
    {
        if (_showAnimations && IsGlowingChip())
        {
            _animationTime += dt;
            ChipGameObject.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.75f + 0.25f * Mathf.Cos(_animationTime * 4f));
        }
    }

    public void UpdateAnimationShowing(bool show)
    {
        _showAnimations = show;
        if (!show && ChipGameObject != null)
        {
            ChipGameObject.GetComponent<SpriteRenderer>().color = Color.white;
        }
    }
}
