using UnityEngine;

/// <summary>
/// Makes the board's effects from their prefabs under Resources/BoardEffects.
/// </summary>
public static class MatchAnimFabrik
{
    public static GameObject InstantiateBoardEffect(string name, GameObject parent)
    {
        GameObject effect = (GameObject)Object.Instantiate(Resources.Load("BoardEffects/" + name));
        effect.transform.SetParent(parent.transform, false);
        return effect;
    }
}
