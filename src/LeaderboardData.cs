/*
 * Holds the fields of one leaderboard entry; as a struct, assignment copies it.
 */
using UnityEngine;

public struct LeaderboardData
{
    public int UniqueId;
    public string Name;
    public int Points;
    public int AvatarId;
    public bool IsPlayer;
    public bool IsBot;
    public int Place;

}
