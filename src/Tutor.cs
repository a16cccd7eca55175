using UnityEngine;

/// <summary>
/// The tutorials' helpers: the ids of tutor signals and the arrows that point at things.
/// </summary>
public static class Tutor
{
    public enum Action
    {
        ARROW_AT_FIRE_ITEM = -40
    }

    /// <summary>
    /// A hidden arrow under the parent, its sprite on an "Image" child, mirrored when it points left.
    /// </summary>
    public static ArrowScript CreateArrow(bool toLeft, Transform parent)
    {
        GameObject arrow = new GameObject("arrow");
        arrow.transform.SetParent(parent, false);
        GameObject image = new GameObject("Image");
        image.transform.SetParent(arrow.transform, false);
        SpriteRenderer sprite = image.AddComponent<SpriteRenderer>();
        sprite.sprite = Sprite.Blank("tutor_arrow");
        sprite.color = new Color(1f, 1f, 1f, 0f);
        if (toLeft)
        {
            image.transform.localScale = new Vector3(-1f, 1f, 1f);
        }
        ArrowScript script = arrow.AddComponent<ArrowScript>();
        arrow.SetActive(false);
        return script;
    }
}
