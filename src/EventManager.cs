/// <summary>
/// The game's message hub: every event is static, so any script subscribes without a reference,
/// and the CallOn... methods raise them.
/// </summary>
public class EventManager
{
    /// <summary>
    /// Declared inside the class, this EventHandler is not System.EventHandler, and outside code
    /// names it EventManager.EventHandler. An event's meaning travels in e.Name and e.Data, and
    /// senders and handlers must agree on those keys and object values.
    /// </summary>
    public delegate void EventHandler(EventData e);

    /// <summary>
    /// All events are static, so subscribing needs no instance. The delegate holds each subscriber,
    /// so an object that subscribes must unsubscribe with -= before it is destroyed, or its handler
    /// keeps being called.
    /// </summary>
    public static event EventHandler OnAddScorePoints;
    public static event EventHandler OnBattleWonMessageShowedEvent;
    public static event EventHandler OnBuyUpgradeVariantEvent;
    public static event EventHandler OnChangeBoardUIEvent;
    public static event EventHandler OnChangeMovesEvent;
    public static event EventHandler OnChangeUpgradeVariantNeededEvent;
    public static event EventHandler OnCloseTutorClickedEvent;
    public static event EventHandler OnConfirmUpgradeEvent;
    public static event EventHandler OnEndBattleTurn;
    public static event EventHandler OnFreePowerUpClickedEvent;
    public static event EventHandler OnGemBlockerKeyUsedEvent;
    public static event EventHandler OnHideWindowEvent;
    public static event EventHandler OnIntroOutroShowedEvent;
    public static event EventHandler OnNeedCameraDraw;
    public static event EventHandler OnNeedTutor8Event;
    public static event EventHandler OnObstacleItemCollectedEvent;
    public static event EventHandler OnObstacleItemSaveLoadEvent;
    public static event EventHandler OnObstacleItemUsedEvent;
    /// <summary>
    /// The outro screen builds an EventData with this event's name but passes it straight to
    /// OpenForm, without raising this event.
    /// </summary>
    public static event EventHandler OnOpenFormNeededEvent;
    public static event EventHandler OnPlayFinalCaveAnimation;
    public static event EventHandler OnPlayObstacleUnlockAnimEvent;
    public static event EventHandler OnShowGoalAchievedPopup;
    public static event EventHandler OnShowLevelTilesClearedNotify;
    public static event EventHandler OnToggleUpgradeEvent;
    public static event EventHandler OnTryUnlockCaveEvent;
    public static event EventHandler OnTutorSignalEvent;
    public static event EventHandler OnTutorialWindowClosedEvent;
    public static event EventHandler OnUISwitchNeededEvent;
    public static event EventHandler OnUnlockGemLockersEvent;
    public static event EventHandler OnUpdateAnimationsShowing;
    public static event EventHandler OnUsePowerupAfterItemAnimEvent;
    public static event EventHandler OnUserChangedEvent;

    /// <summary>
    /// The Call methods are instance methods over static events, so any EventManager instance
    /// raises the same handlers.
    /// </summary>
    public void CallOnAddScorePoints(EventData e)
    {
        // The null check skips raising when nobody has subscribed, since invoking a null delegate
        // throws. Handlers then run synchronously in subscription order, and an exception in one
        // stops the ones after it.
        if (OnAddScorePoints != null)
            OnAddScorePoints(e);
    }

    public void CallOnBattleWonMessageShowedEvent(EventData e)
    {
        if (OnBattleWonMessageShowedEvent != null)
            OnBattleWonMessageShowedEvent(e);
    }

    public void CallOnBuyUpgradeVariantEvent(EventData e)
    {
        if (OnBuyUpgradeVariantEvent != null)
            OnBuyUpgradeVariantEvent(e);
    }

    /// <summary>
    /// Nothing checks that e.Name matches the event being raised, so a handler that cares must
    /// check it itself.
    /// </summary>
    public void CallOnChangeBoardUIEvent(EventData e)
    {
        if (OnChangeBoardUIEvent != null)
            OnChangeBoardUIEvent(e);
    }

    public void CallOnChangeMovesEvent(EventData e)
    {
        if (OnChangeMovesEvent != null)
            OnChangeMovesEvent(e);
    }

    public void CallOnChangeUpgradeVariantNeededEvent(EventData e)
    {
        if (OnChangeUpgradeVariantNeededEvent != null)
            OnChangeUpgradeVariantNeededEvent(e);
    }

    public void CallOnCloseTutorClickedEvent(EventData e)
    {
        if (OnCloseTutorClickedEvent != null)
            OnCloseTutorClickedEvent(e);
    }

    public void CallOnConfirmUpgradeEvent(EventData e)
    {
        if (OnConfirmUpgradeEvent != null)
            OnConfirmUpgradeEvent(e);
    }

    /// <summary>
    /// Every handler gets the same EventData object, so changes one handler makes to e.Data are
    /// seen by the handlers after it.
    /// </summary>
    public void CallOnEndBattleTurn(EventData e)
    {
        if (OnEndBattleTurn != null)
            OnEndBattleTurn(e);
    }

    public void CallOnFreePowerUpClickedEvent(EventData e)
    {
        if (OnFreePowerUpClickedEvent != null)
            OnFreePowerUpClickedEvent(e);
    }

    public void CallOnGemBlockerKeyUsedEvent(EventData e)
    {
        if (OnGemBlockerKeyUsedEvent != null)
            OnGemBlockerKeyUsedEvent(e);
    }

    public void CallOnHideWindowEvent(EventData e)
    {
        if (OnHideWindowEvent != null)
            OnHideWindowEvent(e);
    }

    public void CallOnIntroOutroShowedEvent(EventData e)
    {
        if (OnIntroOutroShowedEvent != null)
            OnIntroOutroShowedEvent(e);
    }

    public void CallOnNeedCameraDraw(EventData e)
    {
        if (OnNeedCameraDraw != null)
            OnNeedCameraDraw(e);
    }

    public void CallOnNeedTutor8Event(EventData e)
    {
        if (OnNeedTutor8Event != null)
            OnNeedTutor8Event(e);
    }

    public void CallOnObstacleItemCollectedEvent(EventData e)
    {
        if (OnObstacleItemCollectedEvent != null)
            OnObstacleItemCollectedEvent(e);
    }

    public void CallOnObstacleItemSaveLoadEvent(EventData e)
    {
        if (OnObstacleItemSaveLoadEvent != null)
            OnObstacleItemSaveLoadEvent(e);
    }

    public void CallOnObstacleItemUsedEvent(EventData e)
    {
        if (OnObstacleItemUsedEvent != null)
            OnObstacleItemUsedEvent(e);
    }

    /// <summary>
    /// Returns only after all handlers have finished, so the caller can rely on their effects on
    /// its next line.
    /// </summary>
    public void CallOnOpenFormNeededEvent(EventData e)
    {
        if (OnOpenFormNeededEvent != null)
            OnOpenFormNeededEvent(e);
    }

    public void CallOnPlayFinalCaveAnimation(EventData e)
    {
        if (OnPlayFinalCaveAnimation != null)
            OnPlayFinalCaveAnimation(e);
    }

    public void CallOnPlayObstacleUnlockAnimEvent(EventData e)
    {
        if (OnPlayObstacleUnlockAnimEvent != null)
            OnPlayObstacleUnlockAnimEvent(e);
    }

    public void CallOnShowGoalAchievedPopup(EventData e)
    {
        if (OnShowGoalAchievedPopup != null)
            OnShowGoalAchievedPopup(e);
    }

    public void CallOnShowLevelTilesClearedNotify(EventData e)
    {
        // A handler added twice with += is called twice, since += does not check for duplicates.
        if (OnShowLevelTilesClearedNotify != null)
            OnShowLevelTilesClearedNotify(e);
    }

    public void CallOnToggleUpgradeEvent(EventData e)
    {
        if (OnToggleUpgradeEvent != null)
            OnToggleUpgradeEvent(e);
    }

    public void CallOnTryUnlockCaveEvent(EventData e)
    {
        if (OnTryUnlockCaveEvent != null)
            OnTryUnlockCaveEvent(e);
    }

    /// <summary>
    /// The EventData is passed on as given, null included, so handlers that read e.Name or e.Data
    /// must cope with whatever the caller sends.
    /// </summary>
    public void CallOnTutorSignalEvent(EventData e)
    {
        if (OnTutorSignalEvent != null)
            OnTutorSignalEvent(e);
    }

    public void CallOnTutorialWindowClosedEvent(EventData e)
    {
        if (OnTutorialWindowClosedEvent != null)
            OnTutorialWindowClosedEvent(e);
    }

    public void CallOnUISwitchNeededEvent(EventData e)
    {
        if (OnUISwitchNeededEvent != null)
            OnUISwitchNeededEvent(e);
    }

    public void CallOnUnlockGemLockersEvent(EventData e)
    {
        if (OnUnlockGemLockersEvent != null)
            OnUnlockGemLockersEvent(e);
    }

    /// <summary>
    /// A handler subscribed from inside another handler of the same event is not called during that
    /// raise, because the delegate was read before the call.
    /// </summary>
    public void CallOnUpdateAnimationsShowing(EventData e)
    {
        if (OnUpdateAnimationsShowing != null)
            OnUpdateAnimationsShowing(e);
    }

    public void CallOnUsePowerupAfterItemAnimEvent(EventData e)
    {
        if (OnUsePowerupAfterItemAnimEvent != null)
            OnUsePowerupAfterItemAnimEvent(e);
    }

    /// <summary>
    /// Like every Call method here, this raise is synchronous and returns nothing, so a handler can
    /// report back only through e.Data.
    /// </summary>
    public void CallOnUserChangedEvent(EventData e)
    {
        if (OnUserChangedEvent != null)
            OnUserChangedEvent(e);
    }
}
