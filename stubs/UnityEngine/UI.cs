// Part of the plain stand-in of the Unity engine: UnityEngine.UI components, which hold what is set; nothing is drawn.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public Material material;

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize;
        public TextAnchor alignment;
        public bool resizeTextForBestFit;
        public int resizeTextMaxSize;
    }

    public class Image : Graphic
    {
        public enum Type
        {
            Simple = 0,
            Filled = 3
        }

        public Sprite sprite;
        public Type type;
        public bool preserveAspect;
        float fill = 1f;

        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }

        // The box takes the sprite's own size.
        public void SetNativeSize()
        {
            if (sprite != null)
                rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        public enum Transition
        {
            None = 0,
            ColorTint = 1
        }

        public bool interactable = true;
        public Transition transition;
        public Graphic targetGraphic;

        public Image image
        {
            get { return targetGraphic as Image; }
        }

        // As in the engine, a selectable without a target graphic takes the one on its own object.
        void Awake()
        {
            if (targetGraphic == null)
                targetGraphic = GetComponent<Graphic>();
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent
        {
        }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        /// <summary>
        /// Setting isOn here is a plain field write: no ToggleEvent is held or invoked, unlike
        /// Unity's Toggle, whose isOn setter fires onValueChanged.
        /// </summary>
        public bool isOn;
    }

    public class Slider : Selectable
    {
        public RectTransform fillRect;
        /// <summary>
        /// A plain field: setting it does no clamping to a range, no move of fillRect and no event,
        /// all of which Unity's Slider does.
        /// </summary>
        public float value;
    }

    public class InputField : Selectable
    {
        public string text = "";

        // Ends editing; with no keyboard there is nothing to close.
        public void DeactivateInputField()
        {
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        Vector2 position;

        public float horizontalNormalizedPosition
        {
            get { return position.x; }
            set { Move(new Vector2(value, position.y)); }
        }

        public float verticalNormalizedPosition
        {
            get { return position.y; }
            set { Move(new Vector2(position.x, value)); }
        }

        // Listeners hear of each change while the scroll rect is active and enabled.
        void Move(Vector2 to)
        {
            if (to.x == position.x && to.y == position.y)
                return;
            position = to;
            if (isActiveAndEnabled)
                onValueChanged.Invoke(position);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutGroup : MonoBehaviour
    {
    }

    /// <summary>
    /// No children are arranged here; Unity's grid sets its children's positions and sizes.
    /// </summary>
    public class GridLayoutGroup : LayoutGroup
    {
    }

    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : MonoBehaviour
    {
        public float preferredWidth;
        public float preferredHeight;
    }

    public class Shadow : MonoBehaviour
    {
        public Color effectColor;
        public Vector2 effectDistance;
    }

    public class Outline : Shadow
    {
    }
}
