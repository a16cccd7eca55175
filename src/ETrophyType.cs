/*
 * Lists the kinds of trophy as enum members with no explicit values, so each member's integer
 * value is its position in the list.
 */
using UnityEngine;

public enum ETrophyType {
    /// <summary>
    /// Being first, this is value zero, which any unassigned ETrophyType field or array element
    /// holds.
    /// </summary>
    None,
    RebuildXUpgradesToTheCastle0,
    RebuildXUpgradesToTheCastle1,
    RebuildTheEntireCastle,

    MakeXMatch4InALevel,
    MakeXMatch5InALevel,
    MakeXMatch6InALevel,     
    MakeXMatch7InALevel,

    ReplayALevel,
    HaveXGoldInTheBank,
    EarnXGoldCumulatively,     
    HaveXConsecutiveMatchesWithOneMove,

    FinishXPuzzle0, 
    FinishXPuzzle1, 
    FinishXPuzzle2, 

    PlayMoreThan5hoursCumulative,

    ExplodeXBombs0, 
    ExplodeXBombs1, 
    ExplodeXBombs2, 

    MakeXMatchesIn5Seconds,
    CompleteXLevels0, 
    CompleteXLevels1, 
    CompleteXLevels2, 

    CreateXAmphoras0, 
    CreateXAmphoras1, 
    CreateXAmphoras2,     
    
    ClearXChains,
    ClearXCrates, 

    Swap2Amphoras,
    Swap2Bombs,
    SwapBombWithAnAmphora,

    CompleteXSequencesInOneLevel,
    CompleteXsequencesOverall,

    MatchXCandles,
    MatchXCrystalBalls,
    MatchXSkulls,
    MatchXBooks,
    
    WinXBattleLevels, 
    ExplodeXCaveLevels,
    
    ViewEntireCredits, 

    /// <summary>
    /// As the last member it has the highest value; inserting or reordering members shifts every
    /// later value.
    /// </summary>
    GetAllOtherTrophies,


}
