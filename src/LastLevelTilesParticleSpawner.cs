using UnityEngine;

/// <summary>
/// Sparkles on one of the last level tiles, to show the player where they are.
/// </summary>
public class LastLevelTilesParticleSpawner : MonoBehaviour
{
    private void Start()
    {
        gameObject.AddComponent<ParticleSystem>().Play();
    }
}
