/*
 * Finds the child Outro component once in Awake and starts its playback each time the form is
 * opened.
 */
using UnityEngine;

public class OutroUIController : BaseUIController {
    private Outro _outro;

    protected override void Awake() {
        base.Awake();

        _outro = transform.Find("Outro").GetComponent<Outro>();
    }

    public override bool OpenForm(EventData e) {
        _outro.Play();
        return true;
    }

    public override void ReInit() {
        base.ReInit();
    }
}
