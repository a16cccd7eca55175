using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A card of the restore panel: its upgrade's picture, a chain while the upgrade is locked and a
/// mark once it is bought; it slides between the panel's slots.
/// </summary>
public class UpgradeItem : MonoBehaviour {
	private const float MOVE_TIME = 0.25f;
	private const float UNCHAIN_TIME = 0.5f;

	public Image Icon;
	public GameObject Chain;
	public GameObject Bought;

	private int _index;

	public string UpgradeName { get; private set; }
	public bool Upgraded { get; private set; }

	public void InitItem(string upgradeName, Sprite sprite, int index) {
		LeanTween.cancel (gameObject);
		UpgradeName = upgradeName;
		_index = index;
		Icon.sprite = sprite;
		Upgraded = Singleton<GameManager>.Instance.Player.Upgrades [upgradeName] > 0;
		Bought.SetActive (Upgraded);
		Chain.SetActive (index >= Singleton<GameManager>.Instance.Player.UnchainedUpgrades);
		gameObject.SetActive (true);
	}

	public void ShowItem(Vector3 from, float x) {
		transform.localPosition = from;
		MoveToPos (x);
	}

	public void HideItem(float x) {
		MoveToPos (x).setOnComplete (delegate {
			gameObject.SetActive (false);
		});
	}

	public LTDescr MoveToPos(float x) {
		LeanTween.cancel (gameObject);
		return LeanTween.value (gameObject, transform.localPosition.x, x, MOVE_TIME).setEase (LeanTweenType.easeOutQuad).setOnUpdate (delegate (float val) {
			Vector3 pos = transform.localPosition;
			pos.x = val;
			transform.localPosition = pos;
		});
	}

	/// <summary>
	/// Unlocks a chained card that the player's UnchainedUpgrades now covers, after the wait;
	/// returns the wait for the next card.
	/// </summary>
	public float TryUnchain(float wait) {
		if (!Chain.activeSelf || _index >= Singleton<GameManager>.Instance.Player.UnchainedUpgrades)
			return wait;

		LeanTween.scale (Chain, Vector3.zero, UNCHAIN_TIME).setDelay (wait).setOnComplete (delegate {
			Chain.SetActive (false);
			Chain.transform.localScale = Vector3.one;
		});
		return wait + UNCHAIN_TIME;
	}

	public void BuyAnimation() {
		Upgraded = true;
		Bought.SetActive (true);
		LeanTween.scale (Icon.gameObject, Vector3.one * 1.2f, 0.2f).setOnComplete (delegate {
			LeanTween.scale (Icon.gameObject, Vector3.one, 0.2f);
		});
	}

	public void PlayNoMoneyAnimation() {
		LeanTween.value (Icon.gameObject, 1f, 0f, 0.5f).setOnUpdate (delegate (float val) {
			Icon.transform.localPosition = new Vector3 (Mathf.Sin (val * Mathf.PI * 6f) * 10f * val, 0f, 0f);
		});
	}

	private void IconOnClick() {
		SendMessageUpwards ("OnNormalItemClicked", this);
	}
}
