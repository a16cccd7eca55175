/*
 * Defines a Unity editor-creatable asset that holds a serialized list of flask data entries.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "PotionMixingLevel_", menuName = "Minigames/PotionMixing/Level", order = 5)]
public class PotionMixingLevelData : ScriptableObject
{
    public List<PotionMixingFlaskData> Flasks;
}
