// Stand-in for the Unity engine (not Unity's code): UI events and controls, assertions, and the
// blur image effect. Controls hold state and fire their events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase Copy();
    }

    public class UnityEvent : UnityEventBase
    {
        private List<UnityAction> _calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { _calls.Add(call); }
        public void Invoke() { foreach (UnityAction call in _calls.ToArray()) call(); }

        internal override UnityEventBase Copy()
        {
            var copy = (UnityEvent)MemberwiseClone();
            copy._calls = new List<UnityAction>(_calls);
            return copy;
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        private List<UnityAction<T0>> _calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { _calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in _calls.ToArray()) call(arg0); }

        internal override UnityEventBase Copy()
        {
            var copy = (UnityEvent<T0>)MemberwiseClone();
            copy._calls = new List<UnityAction<T0>>(_calls);
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasRenderer
    {
        private float _alpha = 1f;
        public float GetAlpha() { return _alpha; }
        public void SetAlpha(float alpha) { _alpha = alpha; }
    }

    public class Graphic : Behaviour
    {
        [NonSerialized] private Action<float> _fade;
        public Color color = Color.white;
        [field: NonSerialized] public CanvasRenderer canvasRenderer { get; } = new CanvasRenderer();

        /// <summary>Fades the rendered alpha (not the color) to the target over the duration.</summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            if (_fade != null) Host.Tickers.Remove(_fade);
            _fade = null;
            float from = canvasRenderer.GetAlpha(), passed = 0f;
            if (duration <= 0f)
            {
                canvasRenderer.SetAlpha(alpha);
                return;
            }
            // The fade adds each dt the host passes, so ignoreTimeScale is ignored here. In Unity,
            // true makes the fade run on unscaled time.
            _fade = dt =>
            {
                passed += dt;
                canvasRenderer.SetAlpha(Mathf.Lerp(from, alpha, passed / duration));
                if (passed >= duration || destroyed)
                {
                    Host.Tickers.Remove(_fade);
                    _fade = null;
                }
            };
            Host.Tickers.Add(_fade);
        }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public Sprite sprite;

        public void SetNativeSize()
        {
            // The size is a fixed 100 by 100 in this stub, whatever the sprite is, whereas Unity
            // sets the rectangle to the sprite's own pixel size.
            if (transform is RectTransform rect && sprite != null) rect.sizeDelta = new Vector2(100f, 100f);
        }
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A press as the event system gives it: only an enabled, interactable, active button clicks.</summary>
        public void Press()
        {
            if (enabled && interactable && gameObject.activeInHierarchy) onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        private bool _isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        public class ScrollEvent : UnityEvent<float> { }

        private float _value;
        public ScrollEvent onValueChanged = new ScrollEvent();

        public float value
        {
            get { return _value; }
            set
            {
                value = Mathf.Clamp01(value);
                if (_value == value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : UnityEngine.MonoBehaviour
    {
        public float blurSize = 3f;
    }
}
