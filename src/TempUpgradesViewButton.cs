using UnityEngine;

/// <summary>
/// A view button for one upgrade (its Number in the upgrade list): pointing at it previews the
/// upgrade, leaving it puts the preview back.
/// </summary>
public class TempUpgradesViewButton : MonoBehaviour {
	public int Number;

	private void OnMouseEnter() {
		SendMessageUpwards ("OnNormalItemEnterTemp", this);
	}

	private void OnMouseExit() {
		SendMessageUpwards ("OnNormalItemExitTemp");
	}
}
