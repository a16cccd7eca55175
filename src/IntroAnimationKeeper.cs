/*
 * Scene references to the castle and weather, read by IntroOutroKeeper.
 */
using UnityEngine;

public class IntroAnimationKeeper : MonoBehaviour
{
    public GameObject DayCastle;
    public SpriteRenderer CastleBack;
    public SpriteRenderer CastleTop;
    public GameObject WeatherObject;
}
