/*
 * Names the scenes and forms by their string ids, and gives the positions, times and eases of the
 * UI tweens as shared values.
 */
using UnityEngine;

/// <summary>
/// Ids of the scenes and forms, and the timings and places of the UI's animations.
/// </summary>
public static class UIConsts
{
    public static class SCENE_ID
    {
        public const string MATCH3 = "match3";
        public const string MATCH3_CHALLANGE = "match3_challange";
        public const string CREDITS_SCENE = "credits";
        public const string DEBUG_LEVELLIST = "debug_levellist";
    }

    public static class FORM_ID
    {
        public const string CONFIRM_WINDOW = "confirm_window";
        public const string HELP = "help_window";
        public const string TUTORIAL = "tutorial_window";
        public const string MATCH3_MAIN_MENU = "match_3_main_menu";
    }

    // A window slides between these: shown at STOP_POSITION, hidden at START_POSITION.
    public static readonly Vector3 START_POSITION = new Vector3(0f, -2000f, 0f);
    public static readonly Vector3 STOP_POSITION = Vector3.zero;
    public const float SHOW_TWEEN_TIME = 0.3f;
    /// <summary>
    /// easeOutBack passes its end by about a tenth of the distance before settling. On the
    /// 2000-unit slide from START_POSITION that is about 200 units.
    /// </summary>
    public const LeanTweenType SHOW_EASE = LeanTweenType.easeOutBack;

    public const float EFFECTS_FLY_OBSTACLE_TWEEN_TIME = 0.8f;
    public const float EFFECTS_FLY_OBSTACLE_DELAY_TIME = 0.1f;
    public const LeanTweenType EFFECTS_FLY_OBSTACLE_EASE = LeanTweenType.easeInOutQuad;
    public const float EFFECTS_FLY_OBSTACLE_WIDTH = 100f;
    public const float EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT = 10f;
    public const float EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME = 0.3f;
    /// <summary>
    /// Zero, so a relocation starts on the frame it is made.
    /// </summary>
    public const float EFFECTS_RELOCATION_OBSTACLE_DELAY_TIME = 0f;
    public const LeanTweenType EFFECTS_RELOCATION_OBSTACLE_EASE = LeanTweenType.easeOutQuad;
}
