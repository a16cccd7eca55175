/*
 * Shows a strip of four upgrade items from the game's ordered upgrade list, lets the player select
 * and buy one, and then runs an automatic sequence that scrolls to the next group and unchains its
 * items. Awake creates a pool of eight item objects. InitRestorePanel fills the visible slots, and
 * ScrollLeft/ScrollRight reuse an inactive pool item for the incoming slot while the outgoing one
 * hides. Each purchase raises _pendingUnlocks and schedules UnsetPauseAndCatcher, and
 * TryUnchainNextUpgrades acts only once that counter is back to zero. The static InUnchaining flag
 * blocks manual scrolling while this runs, and other systems hear about state changes through
 * EventData messages sent by the game's event manager.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class RestorePanel : MonoBehaviour {
	/// <summary>
	/// SlotsPoses must hold ITEMS_ON_PANEL + 2 entries: index 0 is the entry point on the left,
	/// 1..4 are the visible slots and the last one is the entry point on the right.
	/// </summary>
	private const int ITEMS_ON_PANEL = 4;

	public GameObject UpgradeItemPrefab;
	/// <summary>
	/// Twice the panel size, so an incoming item can be taken while outgoing ones are still active;
	/// GetFreeItem returns the first inactive entry.
	/// </summary>
	private List<UpgradeItem> _itemsPool;
	public List<Vector3> SlotsPoses;
	private List<string> _upgradesOrder;
	private Dictionary<string, Sprite> _upgradesSprites;
	public List<Sprite> UpgradesSpritesTemp;

	/// <summary>
	/// Index in _upgradesOrder of the leftmost visible item.
	/// </summary>
	private int _currentItem = -1;
	/// <summary>
	/// Visible items from left to right, one per slot; entries stay null until they are filled.
	/// </summary>
	private List<UpgradeItem> _orderedItems;
	public Button ButtonLeft;
	public Button ButtonRight;
	public Transform ItemsContainer;

	/// <summary>
	/// Target leftmost index for the automatic scroll.
	/// </summary>
	private int _scrollToItem;
	/// <summary>
	/// Value written to Player.UnchainedUpgrades once the target is reached.
	/// </summary>
	private int _nextUnchainedCount;
	private UpgradeItem _upgradeOver;
	private UpgradeItem _upgradeClicked;
	public static bool InUnchaining = false;
	/// <summary>
	/// Number of scheduled UnsetPauseAndCatcher calls that have not run yet.
	/// </summary>
	private int _pendingUnlocks;

	private ArrowScript _arrow;

	public GameObject BuyButton;

	private void Awake () {
		_pendingUnlocks = 0;

		BuyButton.SetActive (false);

		EventManager.OnConfirmUpgradeEvent += OnConfirmUpgrade;
		EventManager.OnUserChangedEvent += OnUserChanged;
		EventManager.OnTutorSignalEvent += OnTutorSignal;

		_upgradesOrder = Singleton<GameManager>.Instance.GameData.UpgradesList;

		_upgradesSprites = new Dictionary<string, Sprite> ();
		for (int i = 0; i < UpgradesSpritesTemp.Count; i++) {
			// The key is the part after the first underscore, so a sprite named "x_wall" is stored
			// as "wall". A name with no underscore throws, and so does a duplicate key in Add.
			string[] nameParts = UpgradesSpritesTemp [i].name.Split ('_');
			_upgradesSprites.Add (nameParts [1], UpgradesSpritesTemp [i]);
		}

		UpgradesSpritesTemp.Clear ();

		_orderedItems = new List<UpgradeItem> ();
		for (int i = 0; i < ITEMS_ON_PANEL; i++)
			_orderedItems.Add (null);

		_itemsPool = new List<UpgradeItem> ();
		for (int i = 0; i < ITEMS_ON_PANEL*2; i++) {
			GameObject item = Instantiate (UpgradeItemPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			item.name = "item_" + i.ToString();
			item.transform.SetParent (ItemsContainer, false);
			// Pool items wait inactive at the left entry point.
			item.transform.localPosition = SlotsPoses [0];
			UpgradeItem uiItem = item.GetComponent <UpgradeItem> ();
			item.SetActive (false);
			_itemsPool.Add (uiItem);
		}
	}

	private void OnDestroy() {
		EventManager.OnConfirmUpgradeEvent -= OnConfirmUpgrade;
		EventManager.OnUserChangedEvent -= OnUserChanged;
		EventManager.OnTutorSignalEvent -= OnTutorSignal;
	}

	private void Start () {
		InitRestorePanel (GetLastItemNumber());
		InUnchaining = false;
	}

	private void InitRestorePanel(int currentItem) {
		_upgradeOver = null;
		_currentItem = currentItem;
		InUnchaining = false;

		// Clamps the window to the list end: with 12 upgrades and currentItem 10, only two slots
		// are filled.
		int lastItem = _currentItem + ITEMS_ON_PANEL;
		if (lastItem > _upgradesOrder.Count)
			lastItem = _upgradesOrder.Count;

		int j = 0;
		for (int i = _currentItem; i < lastItem; i++) {
			UpgradeItem uiItem = _itemsPool [j];
			// Pool index j is used for both lists, so the first visible items are pool items 0..3.
			_orderedItems [j] = _itemsPool [j];
			uiItem.transform.localPosition = SlotsPoses [j + 1];
			// Throws if no sprite was registered for the upgrade name.
			uiItem.InitItem (_upgradesOrder [i], _upgradesSprites [_upgradesOrder [i]], i);
			j++;
		}

		UpdateButtons ();
	}

	private void UpdateButtons() {
		// Left is enabled only when items exist before the window. Right is enabled only when the
		// window stops short of the end: with 12 upgrades and currentItem 8, 8+4 >= 12, so Right
		// is disabled.
		if (_currentItem <= 0) {
			if (ButtonLeft.enabled)
				ButtonLeft.enabled = false;
		} else {
			if (!ButtonLeft.enabled)
				ButtonLeft.enabled = true;
		}

		if (_currentItem + ITEMS_ON_PANEL >= _upgradesOrder.Count) {
			if (ButtonRight.enabled)
				ButtonRight.enabled = false;
		} else {
			if (!ButtonRight.enabled)
				ButtonRight.enabled = true;
		}
	}

	private UpgradeItem GetFreeItem() {
		for (int i = 0; i < _itemsPool.Count; i++) {
			if (!_itemsPool [i].gameObject.activeSelf)
				return _itemsPool [i];
		}

		return null;
	}

	public void ButtonLeftOnClick() {
		if (InUnchaining)
			return;

		if (_currentItem <= 0)
			return;

		if (!ScrollLeft ())
			return;

		UpdateButtons ();
	}

	private bool ScrollLeft() {
		// Drops any selection first so the Buy button isn't left over a moving item.
		HideItem ();

		UpgradeItem item = GetFreeItem ();
		// With no inactive pool item, _currentItem stays unchanged and the scroll is refused.
		if (item == null)
			return false;

		_currentItem--;
		// The rightmost item slides out toward the right entry point, then the array shifts right
		// by one.
		UpgradeItem itemMoveRight = _orderedItems [_orderedItems.Count - 1];
		itemMoveRight.HideItem (SlotsPoses [SlotsPoses.Count - 1].x);
		for (int i = _orderedItems.Count - 2; i >= 0; i--) {
			_orderedItems [i + 1] = _orderedItems [i];
		}

		string upgradeName = _upgradesOrder [_currentItem];
		item.InitItem (upgradeName, _upgradesSprites [upgradeName], _currentItem);
		// The new item appears at the left entry point and moves to the first visible slot.
		item.ShowItem (SlotsPoses [0], SlotsPoses [1].x);
		_orderedItems [0] = item;

		// Starts at 1 because the item in slot 0 is already animating in through ShowItem.
		for (int i = 1; i < _orderedItems.Count; i++) {
			_orderedItems [i].MoveToPos (SlotsPoses [i+1].x);
		}

		return true;
	}

	public void ButtonRightOnClick() {
		if (InUnchaining)
			return;

		if (_currentItem + ITEMS_ON_PANEL >= _upgradesOrder.Count)
			return;

		if (!ScrollRight ())
			return;
		UpdateButtons ();
	}

	private bool ScrollRight() {
		HideItem ();

		UpgradeItem item = GetFreeItem ();
		if (item == null)
			return false;

		_currentItem++;
		UpgradeItem itemMoveLeft = _orderedItems [0];
		itemMoveLeft.HideItem (SlotsPoses [0].x);
		for (int i = 1; i < _orderedItems.Count; i++) {
			_orderedItems [i - 1] = _orderedItems [i];
		}

		// Index of the new rightmost item, e.g. currentItem 3 after the increment gives 6.
		int index = _currentItem + ITEMS_ON_PANEL - 1;
		string upgradeName = _upgradesOrder [index];
		item.InitItem (upgradeName, _upgradesSprites [upgradeName], index);
		item.ShowItem (SlotsPoses [SlotsPoses.Count - 1], SlotsPoses [SlotsPoses.Count - 2].x);
		_orderedItems [_orderedItems.Count - 1] = item;

		// Skips the last entry, which ShowItem is already moving into place.
		for (int i = 0; i < _orderedItems.Count - 1; i++) {
			_orderedItems [i].MoveToPos (SlotsPoses [i + 1].x);
		}

		return true;
	}

	public void OnNormalItemEnter(Object obj) {

	}

	public void OnNormalItemExit() {

	}

	/// <summary>
	/// Remembers the hovered upgrade so the exit handler can send its reset state.
	/// </summary>
	private string upgradeOverTemp = string.Empty;

	public void OnNormalItemEnterTemp(Object obj) {
		// Number is used directly as an index into _upgradesOrder.
		TempUpgradesViewButton vb = (TempUpgradesViewButton)obj;
		int index = vb.Number;
		string upgradeName = _upgradesOrder [index];
		upgradeOverTemp = upgradeName;

		// The panel sends "f" when an item is entered or selected and "s" when it is left or
		// deselected.
		SetStateTemp (upgradeOverTemp, "f");
	}

	public void OnNormalItemExitTemp() {
		SetStateTemp (upgradeOverTemp, "s");
	}

	private void SetState(UpgradeItem item, string state) {
		SetState (item.UpgradeName, state);
	}

	private void SetState(string itemName, string state) {
		EventData eventData = new EventData ("OnChangeUpgradeVariantNeededEvent");
		eventData.Data ["upgrade"] = itemName;
		eventData.Data ["state"] = state;
		Singleton<GameManager>.Instance.EventManager.CallOnChangeUpgradeVariantNeededEvent (eventData);
	}

	private void SetStateTemp(string upgradeName, string state) {
		EventData eventData = new EventData ("OnChangeUpgradeVariantNeededEvent");
		eventData.Data ["upgrade"] = upgradeName;
		eventData.Data ["state"] = state;
		Singleton<GameManager>.Instance.EventManager.CallOnChangeUpgradeVariantNeededEvent (eventData);
	}

	private void OnConfirmUpgrade(EventData e) {
		// Only the presence of the "buy" key matters; its value is ignored.
		bool buy = e.Data.ContainsKey ("buy");
		if (buy) {
			BuyUpgrade ();
		} else {
			SetState (_upgradeClicked, "s");
		}
	}

	public void OnNormalItemClicked(Object obj) {
		UpgradeItem item = (UpgradeItem)obj;
		// Bought items can't be selected. Clicking the selected item again deselects it.
		if (item.Upgraded)
			return;
		if(item == _upgradeClicked){
			HideItem ();
		} else {
			HideItem ();
			_upgradeClicked = item;
			ShowItem(item);
		}
	}

	public void ButtonBuyOnClick() {
		TryBuyItem (_upgradeClicked);
	}

	private void TryBuyItem(UpgradeItem item) {
		// Unity's bool conversion rejects both null and destroyed items.
		if (!item)
			return;
		// The price lookup runs before the Upgraded check, so a missing price entry throws even
		// for bought items.
		int cost = Singleton<GameManager>.Instance.GameData.UpgradesPrices [item.UpgradeName];
		if (item.Upgraded)
			return;
		if (cost > Singleton<GameManager>.Instance.Player.GetGoldCountGlobal()) {
			// Not enough global gold only plays the refusal animation.
			item.PlayNoMoneyAnimation ();
		} else {
			TryHideArrow ();
			SetState (item, "f");
			_upgradeOver = null;
			_upgradeClicked = item;
			BuyUpgrade ();
		}
	}

	/// <summary>
	/// Only unbought items get highlighted. The toggle event and the Buy button, placed at the
	/// item's x and drawn on top by SetAsLastSibling, appear in both cases.
	/// </summary>
	private void ShowItem(UpgradeItem aUpgradeItem) {
		if (!aUpgradeItem.Upgraded) {
			_upgradeOver = aUpgradeItem;
			SetState (_upgradeOver, "f");
		}

		EventData e = new EventData ("OnToggleUpgradeEvent");
		e.Data ["upgrade"] = aUpgradeItem.UpgradeName;
		Singleton<GameManager>.Instance.EventManager.CallOnToggleUpgradeEvent (e);

		BuyButton.SetActive (true);
		Vector3 pos = BuyButton.transform.position;
		pos.x = aUpgradeItem.transform.position.x;
		BuyButton.transform.position = pos;
		BuyButton.transform.SetAsLastSibling();
	}

	private void HideItem() {
		_upgradeClicked = null;

		if (_upgradeOver != null && !_upgradeOver.Upgraded)
			SetState (_upgradeOver, "s");

		_upgradeOver = null;

		// Sent without an "upgrade" key.
		EventData e = new EventData ("OnToggleUpgradeEvent");
		Singleton<GameManager>.Instance.EventManager.CallOnToggleUpgradeEvent (e);

		BuyButton.SetActive (false);
	}

	/// <summary>
	/// Each delayed call releases one pending unlock. Unchaining proceeds only after the last one.
	/// </summary>
	private void UnsetPauseAndCatcher(){
		_pendingUnlocks--;

		TryUnchainNextUpgrades();
	}

	/// <summary>
	/// Marks "flag" as bought without spending gold, sends a buy event flagged final and replay,
	/// and counts as a pending unlock like a real purchase.
	/// </summary>
	private void UnlockLastUpgradeFake(){
		string upgradeName = "flag";

		SetState (upgradeName, "f");

		Singleton<GameManager>.Instance.Player.Upgrades [upgradeName] = 1; 
		EventData event1 = new EventData ("OnBuyUpgradeVariantEvent");
		event1.Data ["upgrade"] = upgradeName;
		event1.Data ["final"] = true;
		event1.Data ["replay"] = true;
		Singleton<GameManager>.Instance.EventManager.CallOnBuyUpgradeVariantEvent (event1);

		_pendingUnlocks++;
		// Invoke finds the method by name, so renaming it breaks this delayed call.
		Invoke("UnsetPauseAndCatcher", 6f);
	}

	/// <summary>
	/// Needs _upgradeClicked to be set. InUnchaining is raised first so scrolling stays blocked
	/// until StopUnchaining or an early exit in TryUnchainNextUpgrades.
	/// </summary>
	private void BuyUpgrade() {
		InUnchaining = true;
		string upgradeName = _upgradeClicked.UpgradeName;
		Singleton<GameManager>.Instance.Player.Upgrades [upgradeName] = 1; 
		Singleton<GameManager>.Instance.Player.RemoveGoldGlobal (Singleton<GameManager>.Instance.GameData.UpgradesPrices [upgradeName]);
		_upgradeClicked.BuyAnimation ();

		_upgradeClicked = null;

		BuyButton.SetActive (false);

		// Checked after the upgrade is marked, so buying the last one counts as final.
		bool final = Singleton<GameManager>.Instance.Player.IsAllUpgraded ();

		float waitTime = 4f;

		EventData event1 = new EventData ("OnBuyUpgradeVariantEvent");
		event1.Data ["upgrade"] = upgradeName;

		if (final) {
			event1.Data ["final"] = true;
			ShowUISet ("finley", false);
		}

		Singleton<GameManager>.Instance.EventManager.CallOnBuyUpgradeVariantEvent (event1);

		// Number of bought upgrades, passed as progress to the castle trophies.
		int c = 0;
		foreach (KeyValuePair<string, int> item in Singleton<GameManager>.Instance.Player.Upgrades) {
			if (item.Value > 0)
				c++;
		}

		if (!Singleton<GameManager>.Instance.Player.TrophiesItems [ETrophyType.RebuildXUpgradesToTheCastle0].Completed)
			Singleton<GameManager>.Instance.Player.OnTrophyEvent (ETrophyType.RebuildXUpgradesToTheCastle0, c, false);
		if (!Singleton<GameManager>.Instance.Player.TrophiesItems [ETrophyType.RebuildXUpgradesToTheCastle1].Completed)
			Singleton<GameManager>.Instance.Player.OnTrophyEvent (ETrophyType.RebuildXUpgradesToTheCastle1, c, false);
		if (!Singleton<GameManager>.Instance.Player.TrophiesItems [ETrophyType.RebuildTheEntireCastle].Completed)
			Singleton<GameManager>.Instance.Player.OnTrophyEvent (ETrophyType.RebuildTheEntireCastle, c, false);

		_pendingUnlocks++;
		// The final purchase waits 6 s, others 4 s.
		if(final)
			Invoke("UnsetPauseAndCatcher", 6f);
		else
			Invoke ("UnsetPauseAndCatcher", waitTime);

		Singleton<GameManager>.Instance.Settings.Save (false);
	}

	private void ShowUISet(string setid, bool force) {
		EventData eventData = new EventData ("OnUISwitchNeededEvent");
		eventData.Data["setid"] = setid;
		eventData.Data["force"] = force;
		Singleton<GameManager>.Instance.EventManager.CallOnUISwitchNeededEvent (eventData);
	}

	public void TryUnchainNextUpgrades() {
		// Runs only when no delayed unlock is pending.
		if (_pendingUnlocks > 0)
			return;
		_scrollToItem = Singleton<GameManager>.Instance.Player.UnchainedUpgrades;
		int count = Singleton<GameManager>.Instance.GameData.UpgradesList.Count;
		// UnchainedUpgrades equal to the list size means everything is already unchained.
		if (_scrollToItem == count) {
			InUnchaining = false;
			return;
		} else {
			int c = 0;
			foreach (KeyValuePair<string, int> item in Singleton<GameManager>.Instance.Player.Upgrades) {
				if (item.Value > 0)
					c++;
			}
			// Proceeds only when the number of bought upgrades equals the number unchained, i.e.
			// every unchained one has been bought.
			if (c != _scrollToItem) {
				InUnchaining = false;
				return;
			}
		}

		int last = _scrollToItem + ITEMS_ON_PANEL;
		if (last >= count)
			last = count;

		// Keeps the window inside the list: with 10 upgrades and 8 unchained, last is 10 and the
		// target becomes 6.
		if (_scrollToItem >= count - ITEMS_ON_PANEL)
			_scrollToItem = count - ITEMS_ON_PANEL;

		_nextUnchainedCount = last;
		InUnchaining = true;
		// Set directly here. StopUnchaining restores them through UpdateButtons.
		ButtonLeft.enabled = false;
		ButtonRight.enabled = false;
		ScrollToItem ();

		Singleton<GameManager>.Instance.Settings.Save (false);
	}

	/// <summary>
	/// Moves one item per call and reschedules itself every 0.26 s until the target is reached. A
	/// refused scroll is simply retried on the next call.
	/// </summary>
	private void ScrollToItem() {
		if (_currentItem == _scrollToItem) {
			Singleton<GameManager>.Instance.Player.UnchainedUpgrades = _nextUnchainedCount;
			float waitTime = 0f;
			for (int i = 0; i < _orderedItems.Count; i++) {
				// Each TryUnchain gets the previous result, so the returned wait time builds up
				// across the items.
				waitTime = _orderedItems [i].TryUnchain (waitTime);
			}
			Invoke ("StopUnchaining", waitTime + 1.1f);
		} else {
			if (_currentItem > _scrollToItem) {
				ScrollLeft ();
			} else {
				ScrollRight ();
			}
			Invoke ("ScrollToItem", 0.26f);
		}
	}

	private void StopUnchaining() {
		InUnchaining = false;
		UpdateButtons();

		Singleton<GameManager>.Instance.Player.TryToSaveLevelProgression ();
	}

	protected void OnUserChanged(EventData e) {
		// A replay of the outro fakes the final unlock after one second. Any other user change
		// clears the visible items and rebuilds the panel.
		if (e.Data.ContainsKey ("replay_outro")) {
			LeanTween.delayedCall (1f, delegate {
				UnlockLastUpgradeFake();
			});
		} else {
			for (int i = 0; i < _orderedItems.Count; i++) {
				if (_orderedItems [i] != null) {
					_orderedItems [i].gameObject.SetActive (false);
					_orderedItems [i] = null;
				}
			}
			InitRestorePanel (GetLastItemNumber ());
		}
	}

	private int GetLastItemNumber() {
		// Looks for the first unbought upgrade outside the last group and rounds its index down to
		// a multiple of four: with 12 upgrades and the first unbought at 6, the result is 4.
		for (int i = 0; i <= _upgradesOrder.Count - 1 - ITEMS_ON_PANEL; i++) {
			if (Singleton<GameManager>.Instance.Player.Upgrades[_upgradesOrder [i]] < 1) {
				return i/ITEMS_ON_PANEL*ITEMS_ON_PANEL;
			}
		}

		// If every checked upgrade is bought, the last full group is shown, e.g. 8 for 12
		// upgrades.
		return _upgradesOrder.Count - ITEMS_ON_PANEL;
	}

	private void TryShowArrow() {
		// The tutorial flag is set before the arrow is created, so the arrow is shown at most once
		// per player.
		if (Singleton<GameManager>.Instance.Player.IsTutorialShowed ("restore_arrow"))
			return;

		Singleton<GameManager>.Instance.Player.SetTutorialShowed ("restore_arrow");

		if(_arrow == null) {
			_arrow = Tutor.CreateArrow (true, transform);
			_arrow.gameObject.name = "restore_arrow";
			_arrow.SetFromTopToBottom ();
			_arrow.transform.localPosition = new Vector3 (-240f, 130f, -0.1f);
		}

		_arrow.ShowArrow ();
	}

	private void TryHideArrow() {
		if (_arrow != null) {
			_arrow.HideArrow ();
			// Destruction waits 0.6 s after HideArrow. The reference is cleared at once, so a
			// later show builds a new arrow.
			Destroy (_arrow.gameObject, 0.6f);
			_arrow = null;
		}
	}

	private void OnTutorSignal(EventData e) {
		int id = (int)e.Data ["id"];
		// Only signals with id -1 are for this panel.
		if (id != -1)
			return;
		string message = (string)e.Data["message"];
		if (message == "show_restore_arrow") {
			TryShowArrow ();
		} else if (message == "hide_restore_arrow") {
			TryHideArrow ();
		}
	}
}
