/*
 * Unity asset, made from the Create menu, holding a level's gears and extra pin positions.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[CreateAssetMenu(fileName = "GearsLevel", menuName = "Minigames/Gears/Level", order = 2)]
public class GearsLevelData : ScriptableObject
{
    public List<GearData> Gears;

    public List<Vector3> ExtraPins;
}
