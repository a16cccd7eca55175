/*
 * Shows one UI slot per kind of collected obstacle-unlocking item, with a count, and animates item
 * images flying into a slot when collected and out of it when used. Static EventManager events are
 * subscribed in Awake and released in OnDestroy. The collected handler creates slots through
 * CreateSlotForItem, which lays them out in columns of four. The used and gem-key handlers fly
 * either a clone of the slot image or, for the last copy, the slot's own image, then drop that
 * slot and let RelocationObstacleIcon re-pack the rest. Save/load copies the player's inventory to
 * and from saved level data and replays loads through the collected handler. Slot creation also
 * drives tutorial steps 40, 43 and 46, whose arrows hang on the new slot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

public class ObstacleUnlockingItemsDock : MonoBehaviour
{
    /// <summary>
    /// Slot objects keyed by item name string. Entries are added in CreateSlotForItem and removed
    /// when the last copy of an item is used.
    /// </summary>
    private Dictionary<string, GameObject> _ObstacleUnlockingItemsContainerList;
    /// <summary>
    /// Item names in display order. RelocationObstacleIcon treats index i here as slot position i
    /// and looks the name up in the dictionary, so both collections must always hold the same
    /// names.
    /// </summary>
    private List<string>  _obstaclesKeysList;
    /// <summary>
    /// _dock is this component's own GameObject, and _dockHeight is read from its RectTransform
    /// once in Awake. A later change to the dock's height is not picked up.
    /// </summary>
    private GameObject _dock; private float _dockHeight;
    /// <summary>
    /// Both sizes are measured from each newly created slot, so they stay zero until the first slot
    /// exists. Layout uses the height and GetSlotPosition uses the width.
    /// </summary>
    private float _itemSlotHeight; private float _itemSlotWidth;

    /// <summary>
    /// Only y is used: the anchored y of the top row, set again on each slot creation.
    /// </summary>
    private Vector2 _basePos;


    /// <summary>
    /// Resting scale of an item image inside a slot. Collected items shrink from 1 down to this
    /// value, and used items grow from it back to 1.
    /// </summary>
    public static float ITEMS_SCALE_IN_SLOT = 0.6f;

    /// <summary>
    /// Slots per column. A slot's index divided by this gives its column, and the remainder gives
    /// its row.
    /// </summary>
    private const int VERTICAL_SLOTS = 4;

    /// <summary>
    /// Subscribes to seven static events. OnDestroy removes the same seven, and the two lists must
    /// stay matched, since a static event would otherwise keep calling a destroyed dock.
    /// </summary>
    private void Awake()
    {
        EventManager.OnObstacleItemCollectedEvent += OnObstacleItemCollectedEvent;
        EventManager.OnObstacleItemUsedEvent += OnObstacleItemUsedEvent;
        EventManager.OnObstacleItemSaveLoadEvent += OnObstacleItemSaveLoadEvent;
        EventManager.OnGemBlockerKeyUsedEvent += OnGemBlockerKeyUsedEvent;

        EventManager.OnTutorialWindowClosedEvent += OnTutorialWindowClosed;
        EventManager.OnCloseTutorClickedEvent += OnCloseTutorClicked;
        EventManager.OnTutorSignalEvent += OnTutorSignalEvent;
        // Created here, before any handler can run, because every handler reads the dictionary.
        _ObstacleUnlockingItemsContainerList = new Dictionary<string, GameObject>();
        _obstaclesKeysList = new List<string>();
        _dock = this.gameObject;
        _dockHeight = _dock.GetComponent<RectTransform>().rect.height;
    }

    private void OnDestroy()
    {
        EventManager.OnObstacleItemCollectedEvent -= OnObstacleItemCollectedEvent;
        EventManager.OnObstacleItemUsedEvent -= OnObstacleItemUsedEvent;
        EventManager.OnObstacleItemSaveLoadEvent -= OnObstacleItemSaveLoadEvent;
        EventManager.OnGemBlockerKeyUsedEvent -= OnGemBlockerKeyUsedEvent;

        EventManager.OnTutorialWindowClosedEvent -= OnTutorialWindowClosed;
        EventManager.OnCloseTutorClickedEvent -= OnCloseTutorClicked;
        EventManager.OnTutorSignalEvent -= OnTutorSignalEvent;
    }

    /// <summary>
    /// The event must carry either a "Save" or a "Load" key; with neither, nothing happens. Save
    /// rebuilds the saved lists from the live inventory, and Load rebuilds inventory and slots from
    /// the saved lists.
    /// </summary>
    private void OnObstacleItemSaveLoadEvent(EventData e)
    {
        if (e.Data.ContainsKey("Save"))
        {
            // Cleared first so that a save replaces the earlier snapshot instead of adding to it.
            Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedOBItems.Clear();
            Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedGemBlockerItems.Clear();

            foreach (var item in Singleton<GameManager>.Instance.Player.ObstacleItems)
            {
                // One entry is saved per copy; item types with a zero count get no slot on load.
                for (int i = 0; i < item.Value; i++)
                {
                    // Appending "" gives the key's string form, the form
                    // GetInventoryItemFromString reads back on load. Example: a count of 2 for one
                    // item type saves two equal strings.
                    Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedOBItems.Add(item.Key + "");
                }
            }

            foreach (var item in Singleton<GameManager>.Instance.Player.GemBlockerItems)
            {
                Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedGemBlockerItems.Add(item);
            }
        }
        else if (e.Data.ContainsKey("Load"))
        {
            foreach (string itemSTR in Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedOBItems)
            {
                // NoAnim makes the collected handler snap the image into its slot. x and y are
                // still required, because that handler unboxes them as floats before checking
                // NoAnim.
                EventData obstacleCollectedEventData = new EventData("ObstacleItemCollectedEvent");
                obstacleCollectedEventData.Data["NoAnim"] = true;
                obstacleCollectedEventData.Data["itemName"] = itemSTR;
                obstacleCollectedEventData.Data["x"] = 0f;
                obstacleCollectedEventData.Data["y"] = 0f;
                // Each saved entry adds one item to the player's count first, as the board does
                // before a collected event, so the slot shows the count.
                Singleton<GameManager>.Instance.Player.AddObstacleItem(GameData.GetInventoryItemFromString(itemSTR), true);
                // Called directly, not raised through EventManager, so no other subscriber sees
                // these replayed collections. An Insta_bomb entry still reaches the player's
                // count, but the handler returns early and makes no slot for it.
                OnObstacleItemCollectedEvent(obstacleCollectedEventData);

            }

            // Gem blocker items are appended to the player's list as saved; they get no dock slot
            // here.
            foreach (GameData.ItemType item in Singleton<GameManager>.Instance.Player.SavedLevelData.CollectedGemBlockerItems)
            {
                Singleton<GameManager>.Instance.Player.GemBlockerItems.Add(item);
            }
        }
    }

    /// <summary>
    /// Flies a key from its slot to a board position and then raises OnUnlockGemLockersEvent. The
    /// event must carry itemName, canvas, position and start_cell. Does nothing when the item has
    /// no slot.
    /// </summary>
    private void OnGemBlockerKeyUsedEvent(EventData e)
    {
        string itemName = (string)e.Data["itemName"];
        // The count is taken to still include the copy being used. A count of 1 marks the last
        // copy, and the slot label becomes itemCount - 1; for example, 3 becomes 2.
        int itemCount = Singleton<GameManager>.Instance.Player.GetObstcleItemsCount(GameData.GetInventoryItemFromString(itemName));

        if (_ObstacleUnlockingItemsContainerList.Count <= 0) { return; }
        if (!_ObstacleUnlockingItemsContainerList.ContainsKey(itemName)) { return; }

        GameObject currentObstacle = _ObstacleUnlockingItemsContainerList[itemName];
        GameObject obstacleImage = HelperFunctions.GetChildGameObject(currentObstacle, "Image");

        // For the last copy, the slot's own child image flies, and the slot fades out and leaves
        // both collections at once, so the other slots re-pack while the flight runs. Otherwise a
        // clone flies and the slot image stays.
        bool lastItem = itemCount == 1;

        if (lastItem)
        {
            currentObstacle.GetComponent<Image>().CrossFadeAlpha(1, 0f, true);
            currentObstacle.GetComponent<Image>().CrossFadeAlpha(0, 0.1f, true);
            _ObstacleUnlockingItemsContainerList[itemName] = null;
            _ObstacleUnlockingItemsContainerList.Remove(itemName);

            // Removed from the list as well as the dictionary so that RelocationObstacleIcon's
            // index walk stays aligned.
            _obstaclesKeysList.Remove(itemName);
            RelocationObstacleIcon();
        }
        else
        {
            // The clone is parented beside the original without keeping world position, then given
            // the original's world position so it starts exactly over it.
            GameObject newObstacleImage = Instantiate(obstacleImage);
            newObstacleImage.transform.SetParent(obstacleImage.transform.parent, false);
            newObstacleImage.transform.position = obstacleImage.transform.position;
            obstacleImage = newObstacleImage;
        }
        currentObstacle.GetComponent<ObstacleItemSlotController>().SetCount(itemCount - 1);

        Canvas canvas = (Canvas)e.Data["canvas"];
        // Works out the target in the image's anchored space. Moving the image to world origin and
        // adding the event's position gives the anchored point at that offset from the origin. The
        // start position is then restored before the tween begins.
        Vector3 startPos = obstacleImage.GetComponent<RectTransform>().anchoredPosition3D;

        Vector3 obstacleStart = (Vector3)e.Data["position"];
        obstacleImage.transform.position = Vector3.zero;
        obstacleImage.GetComponent<RectTransform>().anchoredPosition3D += obstacleStart;
        Vector3 endPos =  obstacleImage.GetComponent<RectTransform>().anchoredPosition3D;
        obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = startPos;

        Singleton<GameManager>.Instance.Player.MatchBoardData.IsGemsWorks = true;

        // After the delay the image flies to the target. On arrival the unlock event is raised
        // with the item name as "key" and the original start_cell. The image then fades out and
        // grows to three times its size over 0.3 s, and the slot or clone is destroyed 0.3 s after
        // the growth ends.
        LeanTween.value(obstacleImage, startPos, endPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                 .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
                 .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                 .setOnUpdate(
                                (Vector3 val) =>
                                {
                                    obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = val;
                                })
                 .setOnComplete(() =>
                                {
                                    EventData eventData = new EventData("OnUnlockGemLockersEvent");
                                    eventData.Data["key"] = itemName;
                                    eventData.Data["start_cell"] = e.Data["start_cell"];
                                    Singleton<GameManager>.Instance.EventManager.CallOnUnlockGemLockersEvent(eventData);
                                    LeanTween.value(obstacleImage, 1, 0, 0.3f).setOnUpdate(
                                    (float val) =>
                                    {
                                        // Replaces the colour with white at the tweened alpha, so
                                        // any tint on the image is lost while it fades.
                                        obstacleImage.GetComponent<Image>().color = new Color(1, 1, 1, val);
                                    });

                                    LeanTween.scale(obstacleImage, Vector3.one * 3, 0.3f).setOnComplete(
                                        () =>
                                        {
                                            if (lastItem)
                                            {
                                                Destroy(currentObstacle, 0.3f);
                                            }
                                            else
                                            {
                                                Destroy(obstacleImage, 0.3f);
                                            }
                                        }
                                    );
                                });
    }

    /// <summary>
    /// Flies a used item out of its slot. treasure_map flies to a point taken from the event's
    /// position; every other item flies to world origin, then finishes in the way chosen by
    /// handled_by_obstacle or handled_by_powerup. With neither key, the image is left where the
    /// flight ends.
    /// </summary>
    private void OnObstacleItemUsedEvent(EventData e)
    {
     
        string itemName = (string)e.Data["itemName"];
        int itemCount = Singleton<GameManager>.Instance.Player.GetObstcleItemsCount(GameData.GetInventoryItemFromString(itemName));

        bool obstacleFlipped = false;
        // obstacleId is optional and indexes ObstaclesData; its Flipped value only matters for the
        // door key below.
        if (e.Data.ContainsKey("obstacleId"))
        {
            int obstacleId = (int)e.Data["obstacleId"];
            obstacleFlipped = Singleton<GameManager>.Instance.Player.MatchBoardData.ObstaclesData[obstacleId].Flipped;
        }


        if (_ObstacleUnlockingItemsContainerList.Count <= 0) { return; }

        if (!_ObstacleUnlockingItemsContainerList.ContainsKey(itemName)) { return; }
                
        GameObject currentObstacle = _ObstacleUnlockingItemsContainerList[itemName];
        GameObject obstacleImage = HelperFunctions.GetChildGameObject(currentObstacle, "Image");
       
        // Same last-copy rule as the gem-key handler: at a count of 1 the slot itself goes and the
        // rest re-pack, otherwise a clone of the image flies.
        bool lastItem = itemCount == 1;
      
        if (lastItem)
        {
            currentObstacle.GetComponent<Image>().CrossFadeAlpha(1, 0f, true);
            currentObstacle.GetComponent<Image>().CrossFadeAlpha(0, 0.1f, true);
            _ObstacleUnlockingItemsContainerList[itemName] = null;
            _ObstacleUnlockingItemsContainerList.Remove(itemName); // Очищаем текущий слот

           _obstaclesKeysList.Remove(itemName);
            RelocationObstacleIcon();
        }
        else
        {
            GameObject newObstacleImage = Instantiate(obstacleImage);
            newObstacleImage.transform.SetParent(obstacleImage.transform.parent, false);
            newObstacleImage.transform.position = obstacleImage.transform.position;
            obstacleImage = newObstacleImage;
        }
        currentObstacle.GetComponent<ObstacleItemSlotController>().SetCount(itemCount - 1);

        Vector3 startPos = obstacleImage.transform.position;


        Vector3 endPos = Vector3.zero;
        // Item names are compared with enum names through ToString, so the event's itemName must
        // match the enum spelling exactly.
        if (itemName == GameData.ItemType.treasure_map.ToString())
        {
            // Target found as in the gem-key handler, in anchored space, then shifted 45 right and
            // 40 down from the computed point.
            startPos = obstacleImage.GetComponent<RectTransform>().anchoredPosition3D;
            Vector3 obstacleStart = (Vector3)e.Data["position"];
            obstacleImage.transform.position = Vector3.zero;
            obstacleImage.GetComponent<RectTransform>().anchoredPosition3D += obstacleStart;
            endPos = obstacleImage.GetComponent<RectTransform>().anchoredPosition3D;
            endPos.x += 45;
            endPos.y -= 40;
            obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = startPos;

            // Runs with the same delay and duration as the movement tween below, so the image
            // grows from slot scale to 1 while it flies.
            LeanTween.value(obstacleImage, ObstacleUnlockingItemsDock.ITEMS_SCALE_IN_SLOT, 1f, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                     .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                     .setOnUpdate(
                                    (float val) =>
                                    {
                                        obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val, val, 1);
                                    });

            LeanTween.value(obstacleImage, startPos, endPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                     .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
                     .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                     .setOnUpdate(
                                    (Vector3 val) =>
                                    { 
                                        obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = val;
                                    })
                     .setOnComplete(()=>
                                    {
                                        Image obImageComponent = obstacleImage.GetComponent<Image>();
                                        // A single value from 1 to 0 over one second drives both
                                        // alpha and scale (2 - val). Example: at val 0.25 the
                                        // image is a quarter opaque and 1.75 times its size.
                                        LeanTween.value(obstacleImage, 1, 0, 1f)
                                                 .setOnUpdate(
                                                                (float val) =>
                                                                {
                                                                    Color col = obImageComponent.color;
                                                                    col.a = val;
                                                                    obImageComponent.color = col;
                                                                    obstacleImage.transform.localScale = new Vector3(2 - val, 2 - val, 1);
                                                                 })
                                                 .setOnComplete
                                                            (() =>
                                                            {
                                                                if (lastItem)
                                                                {
                                                                    
                                                                    Destroy(currentObstacle, 0.2f);
                                                                }
                                                                else
                                                                {
                                                                    Destroy(obstacleImage, 0.2f);
                                                                }
                                                            });
                                    });
        }
        else
        {
            // The door key is mirrored on x (scale -1) unless its obstacle is flipped; every other
            // item keeps a positive x scale.
            float flipParam = 1f;
            if (itemName == GameData.ItemType.OB_doorkey.ToString() && !obstacleFlipped)
            {
                flipParam = -1;
            }
            LeanTween.value(obstacleImage, ObstacleUnlockingItemsDock.ITEMS_SCALE_IN_SLOT, 1f, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                     .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                     .setOnUpdate(
                                    (float val) =>
                                    {
                                        obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val * flipParam, val, 1);
                                    });

            // Here startPos and endPos are world positions, and endPos is still Vector3.zero, so
            // the image flies to world origin.
            LeanTween.value(obstacleImage, startPos, endPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                     .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
                     .setDelay(UIConsts.EFFECTS_FLY_OBSTACLE_DELAY_TIME)
                     .setOnUpdate(
                                    (Vector3 val) =>
                                    {
                                        obstacleImage.transform.position = val;
                                    })
                     .setOnComplete(()=>
                                    {
                                        if (e.Data.ContainsKey("handled_by_obstacle"))
                                        {
                                            // This branch unboxes obstacleId again, so events
                                            // marked handled_by_obstacle must also carry it.
                                            int obstacleId = (int)e.Data["obstacleId"];
                                            EventData eventData = new EventData("OnPlayObstacleUnlockAnimEvent");
                                            eventData.Data["obstacleId"] = obstacleId;
                                            Singleton<GameManager>.Instance.EventManager.CallOnPlayObstacleUnlockAnimEvent(eventData);
                                            if (lastItem)
                                            {
                                                Destroy(currentObstacle, 0.2f);
                                            }
                                            else
                                            {
                                                Destroy(obstacleImage, 0.2f);
                                            }
                                        }
                                        else if (e.Data.ContainsKey("handled_by_powerup"))
                                        {
                                            Image obImageComponent = obstacleImage.GetComponent<Image>();
                                           
                                            // Fading alpha from 1 to 0 and scaling from 1 to 3
                                            // share this one-second duration. The powerup event
                                            // fires halfway, at 0.5 s, while both are still
                                            // running.
                                            float animTime = 1f;
                                            LeanTween.value(obstacleImage, 1, 0, animTime)
                                                     .setOnUpdate(
                                                                    (float val) =>
                                                                    {
                                                                        Color col = obImageComponent.color;
                                                                        col.a = val;
                                                                        obImageComponent.color = col;
                                                                    });


                                            LeanTween.delayedCall(animTime / 2, 
                                                        () =>
                                                        {
                                                            EventData powerupEvent = new EventData("OnUsePowerupAfterItemAnimEvent");
                                                            powerupEvent.Data["instaPowerupItem"] = itemName;
                                                            Singleton<GameManager>.Instance.EventManager.CallOnUsePowerupAfterItemAnimEvent(powerupEvent);
                                                        }
                                                     );

                                            LeanTween.value(obstacleImage, 1, 3, animTime)
                                                    .setOnUpdate(
                                                                   (float val) =>
                                                                   {
                                                                       // flipParam is kept so a mirrored door key stays
                                                                       // mirrored while it grows.
                                                                       obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val * flipParam, val, 1);
                                                                   })
                                                    .setOnComplete(
                                                                    () =>
                                                                    {
                                                                        if (lastItem)
                                                                        {
                                                                            // Detaching first takes the slot out of the dock's
                                                                            // hierarchy at once, because Destroy only takes
                                                                            // effect at the end of the frame.
                                                                            currentObstacle.transform.SetParent(null);
                                                                            Destroy(currentObstacle);
                                                                        }
                                                                        else
                                                                        {
                                                                            Destroy(obstacleImage);
                                                                        }
                                                                    });
                                        }
                                      
                                    });
        }
    }

    /// <summary>
    /// Re-packs the remaining slots after one is removed, tweening each from where it is now to the
    /// cell its list index gives. Example: removing B from [A, B, C] sends A to row 0 and C to row
    /// 1 of column 0.
    /// </summary>
    private void RelocationObstacleIcon()
    {
        for (int i = 0; i < _ObstacleUnlockingItemsContainerList.Count; i++)
        {
            // The loop is bounded by the dictionary's count but indexes the list, so the two must
            // have equal length here.
            string itemName = _obstaclesKeysList[i];
            GameObject currentObstacle = _ObstacleUnlockingItemsContainerList[itemName];

            // Each slot in turn becomes the first sibling. When the loop ends the order is
            // reversed, and the highest index is drawn first, behind the others.
            currentObstacle.transform.SetAsFirstSibling();
            Vector3 startPos = currentObstacle.GetComponent<RectTransform>().anchoredPosition3D;

            // Same column and row formula as CreateSlotForItem, using the slot height and base y
            // stored at the most recent creation.
            Vector3 endPos = new Vector3((i / VERTICAL_SLOTS) * UIConsts.EFFECTS_FLY_OBSTACLE_WIDTH, _basePos.y - i % VERTICAL_SLOTS * (_itemSlotHeight + UIConsts.EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT), 0);

            LeanTween.value(currentObstacle, startPos, endPos, UIConsts.EFFECTS_RELOCATION_OBSTACLE_TWEEN_TIME)
                     .setEase(UIConsts.EFFECTS_RELOCATION_OBSTACLE_EASE)
                     .setDelay(UIConsts.EFFECTS_RELOCATION_OBSTACLE_DELAY_TIME)
                     .setOnUpdate(
                            (Vector3 val) =>
                            {
                                currentObstacle.GetComponent<RectTransform>().anchoredPosition3D = val;
                            });
        }

    }
    /// <summary>
    /// Returns a point in the dock's anchored space: the slot's anchored position moved right by
    /// width / 1.9, a little over half a slot. Example: a width of 95 moves it 50 right. With no
    /// slot it returns Vector3.zero, which a caller cannot tell apart from a slot at that spot.
    /// </summary>
    public Vector3 GetSlotPosition(string itemName)
    {
        if (_ObstacleUnlockingItemsContainerList.ContainsKey(itemName))
        {
            Vector3 dockAnchor = _ObstacleUnlockingItemsContainerList[itemName].GetComponent<RectTransform>().anchoredPosition3D;
            dockAnchor.x += _itemSlotWidth / 1.9f;
            return dockAnchor;
        }
        return Vector3.zero;
    }

    private void CreateSlotForItem(string itemName)
    {

        // The prefab must hold an Image, an ObstacleItemSlotController and a child named "Image",
        // because the handlers look up all three on each slot.
        var obContainer = (GameObject)Instantiate(Resources.Load("Prefabs/UI/match_3_main_menu/ObstacleUnlockingItemsContainer"));
        obContainer.name = "ObstacleSlot_" + itemName;
        obContainer.transform.SetParent(_dock.transform, false);

        // A new slot starts at a count of 1; the collected handler sets a higher count later when
        // needed.
        obContainer.GetComponent<ObstacleItemSlotController>().SetCount(1);

        _itemSlotWidth = obContainer.GetComponent<RectTransform>().rect.width;
        _itemSlotHeight = obContainer.GetComponent<RectTransform>().rect.height;

        // Read before the Add below, so the first slot gets index 0.
        int slotIndex = _ObstacleUnlockingItemsContainerList.Count;
        // The first slot's centre sits half a slot below the dock's top edge. Example: dock height
        // 400 and slot height 80 give a base y of 200 - 40 = 160.
        _basePos = new Vector2(0, (_dockHeight / 2 - _itemSlotHeight / 2));
        // Slots fill top to bottom in columns of VERTICAL_SLOTS. The column is slotIndex / 4 and
        // the row is slotIndex % 4. Example: the fifth slot (slotIndex 4) starts column 1 at the
        // top row.
        obContainer.GetComponent<RectTransform>().anchoredPosition3D = new Vector3((slotIndex / VERTICAL_SLOTS) * UIConsts.EFFECTS_FLY_OBSTACLE_WIDTH, _basePos.y - (slotIndex % VERTICAL_SLOTS * (_itemSlotHeight + UIConsts.EFFECTS_FLY_OBSTACLE_DELTA_HEIGHT)), 0);
        // Scale is reset to 1 so slots lay out at prefab size.
        obContainer.transform.localScale = new Vector3(1, 1, 1);

        // Added to both collections together to keep the name-to-position pairing that relocation
        // depends on.
        _ObstacleUnlockingItemsContainerList.Add(itemName, obContainer);
        _obstaclesKeysList.Add(itemName);



        // Tutorial checks run 3 s after the slot appears, with this slot kept as the parent for
        // any arrow.
        LeanTween.delayedCall(3, ()=>CheckTutors(obContainer, itemName));
    }


    /// <summary>
    /// Adds or updates the slot for a collected item. The player's count is read as already
    /// including the new copy. A first copy (count 1 or less) gets the fly-in animation; later
    /// copies only update the label. Insta_bomb never gets a slot.
    /// </summary>
    private void OnObstacleItemCollectedEvent(EventData e)
    {
        string itemName = (string)e.Data["itemName"];

        if (itemName == GameData.ItemType.Insta_bomb.ToString()) { return; }

        // Tutorial 14 is queued on any collection while the user's settings say it has not been
        // shown.
        if (!Singleton<GameManager>.Instance.Settings.User.IsTutorialShowed("14"))
        {
            Singleton<GameManager>.Instance.ShowTutorialDelayed("14", 1, false);
        }

        
        int itemCount = Singleton<GameManager>.Instance.Player.GetObstcleItemsCount(GameData.GetInventoryItemFromString(itemName));
        if (!_ObstacleUnlockingItemsContainerList.ContainsKey(itemName))
        {
            CreateSlotForItem(itemName);
        }

        GameObject obstacleUnlockingItemsContainer = _ObstacleUnlockingItemsContainerList[itemName];

        // Example: picking up a second copy gives a count of 2. The label changes to 2 after
        // EFFECTS_FLY_OBSTACLE_TWEEN_TIME, and no image flies into the slot.
        if (itemCount > 1)
        {
                LeanTween.delayedCall(UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME,()=> 
                {
                    obstacleUnlockingItemsContainer.GetComponent<ObstacleItemSlotController>().SetCount(itemCount);
                });
        }
        else
        {
            // x and y must be boxed floats in the slot's anchored space; a boxed int would fail to
            // unbox here.
            Vector3 startPos = new Vector3((float)e.Data["x"], (float)e.Data["y"], 0);
            Vector3 endPos = new Vector3(0, 0, 0);

            GameObject itemSlot = _ObstacleUnlockingItemsContainerList[itemName];
            // The slot background jumps to transparent and fades back in over 0.2 s.
            itemSlot.GetComponent<Image>().CrossFadeAlpha(0, 0f, true);
            itemSlot.GetComponent<Image>().CrossFadeAlpha(1, 0.2f, true);

            GameData.ItemType item = GameData.GetInventoryItemFromString(itemName);
            Sprite obstacleTypeSprite = Singleton<GameManager>.Instance.ItemSprites[item];
                
            GameObject obstacleImage = HelperFunctions.GetChildGameObject(itemSlot, "Image");
            var obstacleImageRectTransform = obstacleImage.GetComponent<RectTransform>();
            obstacleImageRectTransform.anchoredPosition3D = startPos;
            Image currentImage = obstacleImage.GetComponent<Image>();
            currentImage.sprite = obstacleTypeSprite;

            // Alpha is set to 0 and the tweens below never change it, so the image stays invisible
            // during its flight. It turns opaque white only 0.2 s after landing.
            Color col = currentImage.color;
            col.a = 0;
            currentImage.color = col;
            // Native size is taken from the new sprite, so the 0.6 scale applies to the sprite's
            // own pixel size.
            currentImage.SetNativeSize();

            if (!e.Data.ContainsKey("NoAnim"))
            { 
                float finalScale = ITEMS_SCALE_IN_SLOT;
                // NoScale keeps the image at full size in the slot instead of shrinking it to
                // ITEMS_SCALE_IN_SLOT.
                if (e.Data.ContainsKey("NoScale"))
                {
                    finalScale = 1;
                }
                LeanTween.value(obstacleImage, 1, finalScale, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                         .setOnUpdate(
                                        (float val) =>
                                        {
                                            obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(val, val, 1);
                                        });

                LeanTween.value(obstacleImage, startPos, endPos, UIConsts.EFFECTS_FLY_OBSTACLE_TWEEN_TIME)
                         .setEase(UIConsts.EFFECTS_FLY_OBSTACLE_EASE)
                         .setDelay(0)
                         .setOnUpdate(
                                        (Vector3 val) =>
                                        {
                                            obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = val;
                                        })
                         .setOnComplete(()=>
                        {
                            LeanTween.delayedCall(0.2f, ()=>
                                        {                                         
                                            currentImage.color = Color.white;
                                            // Landing a treasure map raises OnTryUnlockCaveEvent,
                                            // carrying no data.
                                            if (item == GameData.ItemType.treasure_map)
                                            {
                                                EventData eventData = new EventData("OnTryUnlockCaveEvent");
                                                Singleton<GameManager>.Instance.EventManager.CallOnTryUnlockCaveEvent(eventData);
                                            }

                                        });
                        });
            }
            else
            {
                // NoAnim (as used by load) sets the final scale, position and colour at once.
                obstacleImage.GetComponent<RectTransform>().localScale = new Vector3(ITEMS_SCALE_IN_SLOT, ITEMS_SCALE_IN_SLOT, 1);
                obstacleImage.GetComponent<RectTransform>().anchoredPosition3D = endPos;
                currentImage.color = Color.white;
            }

        }
      
    }

    /// <summary>
    /// Reacts only to the ARROW_AT_FIRE_ITEM action, with arrow_to choosing step "40", "43" or
    /// "46". The first signal for a step builds its arrow under the parent stored by that step's
    /// check, then drops the parent reference; later signals only show the existing arrow again.
    /// </summary>
    private void OnTutorSignalEvent(EventData e)
    {
        int id = (int)e.Data["id"];
        if (id != (int)Tutor.Action.ARROW_AT_FIRE_ITEM) { return; }

        string to = (string)e.Data["arrow_to"];
        if (to == "40")
        {
            if (_arrowAtFire_40 == null)
            {
                _arrowAtFire_40 = Tutor.CreateArrow(toLeft: true, parent: _parentForArrow40.transform);
                _arrowAtFire_40.name = "arrow_at_fire";
                _arrowAtFire_40.SetFromRightToLeft();
                // The arrow sits 45 units right of the slot's centre and 0.1 toward the camera.
                _arrowAtFire_40.transform.localPosition = new Vector3(45, 0, -0.1f);
                _parentForArrow40 = null;
            }
            _arrowAtFire_40.ShowArrow();
        }else
        if (to == "43")
        {
            if (_arrowAtWind_43 == null)
            {
                _arrowAtWind_43 = Tutor.CreateArrow(toLeft: true, parent: _parentForArrow43.transform);
                _arrowAtWind_43.name = "arrow_at_wind";
                _arrowAtWind_43.SetFromRightToLeft();
                _arrowAtWind_43.transform.localPosition = new Vector3(45, 0, -0.1f);
                _parentForArrow43 = null;
            }
            _arrowAtWind_43.ShowArrow();
        }else
        if (to == "46")
        {
            if (_arrowAtGem_46 == null)
            {
                _arrowAtGem_46 = Tutor.CreateArrow(toLeft: true, parent: _parentForArrow46.transform);
                _arrowAtGem_46.name = "arrow_at_wind";
                _arrowAtGem_46.SetFromRightToLeft();
                _arrowAtGem_46.transform.localPosition = new Vector3(45, 0, -0.1f);
                _parentForArrow46 = null;
            }
            _arrowAtGem_46.ShowArrow();
        }
    }

    #region Tutor40

    private GameObject _parentForArrow40;
    private ArrowScript _arrowAtFire_40;
    /// <summary>
    /// Starts tutorial 40 only for Insta_fire and only while the player has not seen it, storing
    /// the slot the arrow will later attach to.
    /// </summary>
    private void CheckTutor40(GameObject parentForArrow, string itemName)
    {
        if (Singleton<GameManager>.Instance.Player.IsTutorialShowed("40")) { return; };
        if (itemName != "" + GameData.ItemType.Insta_fire) { return; }
        _parentForArrow40 = parentForArrow;
        Singleton<GameManager>.Instance.ShowTutorial("40", false);
    }

    /// <summary>
    /// Hides the arrow, destroys it after 0.6 s and clears the reference. It does nothing when no
    /// arrow exists, so both close handlers can call it freely.
    /// </summary>
    public void TryHideArrowAtFire_40()
    {
        if (_arrowAtFire_40 != null)
        {
            _arrowAtFire_40.HideArrow();
            Destroy(_arrowAtFire_40.gameObject, 0.6f);
            _arrowAtFire_40 = null;
        }
    }
    #endregion

    #region Tutor43
    private GameObject _parentForArrow43;
    private ArrowScript _arrowAtWind_43;
    private void CheckTutor43(GameObject parentForArrow, string itemName)
    {
        if (Singleton<GameManager>.Instance.Player.IsTutorialShowed("43")) { return; }
        if (itemName != "" + GameData.ItemType.Insta_tornado) { return; }
        _parentForArrow43 = parentForArrow;
        Singleton<GameManager>.Instance.ShowTutorial("43", false);
    }

    public void TryHideArrowAtWind_43()
    {
        if (_arrowAtWind_43 != null)
        {
            _arrowAtWind_43.HideArrow();
            Destroy(_arrowAtWind_43.gameObject, 0.6f);
            _arrowAtWind_43 = null;
        }
    }
    #endregion

    #region Tutor46
    private GameObject _parentForArrow46;
    private ArrowScript _arrowAtGem_46;
    /// <summary>
    /// Any of the four gem item names qualifies for tutorial 46.
    /// </summary>
    private void CheckTutor46(GameObject parentForArrow, string itemName)
    {
        if (Singleton<GameManager>.Instance.Player.IsTutorialShowed("46")) { return; }
        if (
            itemName != "" + GameData.ItemType.triangle_gem
             && itemName != "" + GameData.ItemType.diamond_gem
             && itemName != "" + GameData.ItemType.circle_gem
             && itemName != "" + GameData.ItemType.oval_gem
            ) { return; }
        _parentForArrow46 = parentForArrow;
        Singleton<GameManager>.Instance.ShowTutorial("46", false);
    }

    public void TryHideArrowAtGem_46()
    {
        if (_arrowAtGem_46 != null)
        {
            _arrowAtGem_46.HideArrow();
            Destroy(_arrowAtGem_46.gameObject, 0.6f);
            _arrowAtGem_46 = null;
        }
    }
    #endregion

    /// <summary>
    /// The three checks filter on different item names, so at most one tutorial step starts for a
    /// given item.
    /// </summary>
    private void CheckTutors(GameObject parentForArrow, string itemName)
    {
        CheckTutor40(parentForArrow, itemName);
        CheckTutor43(parentForArrow, itemName);
        CheckTutor46(parentForArrow, itemName);
    }

    /// <summary>
    /// Closing any tutorial window hides all three arrows, whichever step was open.
    /// </summary>
    private void OnTutorialWindowClosed(EventData e)
    {
        TryHideArrowAtFire_40();
        TryHideArrowAtWind_43();
        TryHideArrowAtGem_46();
    }

    /// <summary>
    /// Hides only the arrow of the step whose close was clicked; the id is compared as a string.
    /// </summary>
    private void OnCloseTutorClicked(EventData e)
    {
        string id = (string)e.Data["id"];

        if (id == "40")
        {
            TryHideArrowAtFire_40();
        }else if (id == "43")
        {
            TryHideArrowAtWind_43();
        }
        else if (id == "46")
        {
            TryHideArrowAtGem_46();
        }
    }
}
