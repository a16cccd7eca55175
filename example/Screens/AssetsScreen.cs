// The game's data assets, created as the editor's Create menu would, and printed.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The assets are created and filled in memory without any scene, and each one prints a line
/// showing what it holds.
/// </summary>
public static class AssetsScreen
{
    public static void Open(Dictionary<string, string> args)
    {
        GearsLevelData gears = ScriptableObject.CreateInstance<GearsLevelData>();
        gears.Gears.Add(new GearData());
        gears.ExtraPins.Add(new Vector3(1f, 2f, 0f));
        Console.WriteLine("GearsLevelData: " + gears.Gears.Count + " gear(s), pins " + string.Join(" ", gears.ExtraPins));
        PotionMixingLevelData potions = ScriptableObject.CreateInstance<PotionMixingLevelData>();
        potions.Flasks.Add(new PotionMixingFlaskData());
        Console.WriteLine("PotionMixingLevelData: " + potions.Flasks.Count + " flask(s)");
        LeaderboardData row = new LeaderboardData { Name = "Ann", Points = 120, Place = 1 };
        // Printing both places shows how LeaderboardData assigns. If it is a struct, row keeps
        // place 1 while copy has 2. If it is a class, both print 2.
        LeaderboardData copy = row;
        copy.Place = 2;
        Console.WriteLine("LeaderboardData: " + row.Name + " " + row.Points + " place " + row.Place + " (copy place " + copy.Place + ")");
        // The default value prints as the enum member equal to zero, or as 0 when there is none.
        Console.WriteLine("ETrophyType: " + Enum.GetValues(typeof(ETrophyType)).Length + " types, default " + default(ETrophyType));
        GameObject board = Scene.Root("Board", typeof(IntroAnimationKeeper));
        // The tag is set before activation, because FindGameObjectWithTag only returns active
        // objects.
        board.tag = "Board";
        Scene.Activate(board);
        Console.WriteLine("IntroAnimationKeeper on " + GameObject.FindGameObjectWithTag("Board").name);
    }
}
