// Stand-in for Unity's UnityEngine.UI (and UnityEngine.Canvas): UI components that hold their
// state without drawing. Button and Toggle answer pointer clicks, Slider a press or drag along its
// width; Slider and Toggle report value changes through onValueChanged as Unity's do.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        public void Clear() { }
    }

    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        /// <summary>
        /// Nothing is drawn, so marking dirty does nothing here. Unity's Graphic queues a canvas
        /// rebuild.
        /// </summary>
        public virtual void SetMaterialDirty() { }
        public virtual void SetVerticesDirty() { }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = "";
    }

    public class Image : Graphic
    {
        float fill = 1;

        public Sprite sprite { get; set; }

        /// <summary>Kept within 0..1, as Unity does.</summary>
        public float fillAmount
        {
            get => fill;
            set => fill = Mathf.Clamp01(value);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public virtual bool IsInteractable() => interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            onClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool on;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        /// <summary>Setting a different value raises onValueChanged.</summary>
        public bool isOn
        {
            get => on;
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
            isOn = !isOn;
        }
    }

    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        public class SliderEvent : UnityEvent<float> { }

        float min, max = 1, current;

        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float minValue
        {
            get => min;
            set
            {
                min = value;
                this.value = current;
            }
        }

        public float maxValue
        {
            get => max;
            set
            {
                max = value;
                this.value = current;
            }
        }

        /// <summary>Clamped to minValue..maxValue; a changed value raises onValueChanged.</summary>
        public float value
        {
            get => current;
            set
            {
                var v = Mathf.Clamp(value, min, max);
                if (current == v) return;
                current = v;
                onValueChanged.Invoke(current);
            }
        }

        public void OnPointerDown(PointerEventData eventData) => OnDrag(eventData);

        /// <summary>The pointer's place along the width sets the value: left end min, right end max.</summary>
        public void OnDrag(PointerEventData eventData)
        {
            // No pointer button is checked here, unlike Unity's Slider, which drags only with the
            // left button. The pointer is mapped through the transform's position and x scale
            // alone, ignoring rotation, pivot and camera, unlike Unity's screen-to-local
            // conversion.
            if (!IsActive() || !IsInteractable()) return;
            var rect = ((RectTransform)transform).rect;
            var x = (eventData.position.x - transform.position.x) / transform.lossyScale.x;
            value = Mathf.Lerp(min, max, Mathf.InverseLerp(rect.xMin, rect.xMax, x));
        }
    }

    public class InputField : Selectable
    {
        string value = "";

        public Text textComponent { get; set; }

        /// <summary>Setting it shows it in textComponent, as Unity's does.</summary>
        public string text
        {
            get => value;
            set
            {
                this.value = value;
                if (textComponent) textComponent.text = value;
            }
        }
    }

    public class GridLayoutGroup : UIBehaviour
    {
        int count = 2;

        public int constraintCount
        {
            get => count;
            set => count = Mathf.Max(1, value);
        }
    }
}
