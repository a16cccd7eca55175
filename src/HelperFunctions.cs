using UnityEngine;

public static class HelperFunctions
{
    /// <summary>
    /// The first descendant of the parent with the name, searched depth first; null if none.
    /// </summary>
    public static GameObject GetChildGameObject(GameObject parent, string name)
    {
        foreach (Transform child in parent.transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
            GameObject found = GetChildGameObject(child.gameObject, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }
}
