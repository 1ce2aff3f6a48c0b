/*
 * Slides UI panels sideways, handing over from the current panel to a new one. SlideToLeft or
 * SlideToRight places the incoming panel one width beside this one and links it back through
 * fromPrev. They also aim it at the origin and mark this panel destroyed so it ignores later slide
 * calls. The incoming panel's Update lerps it over Speed seconds and keeps the outgoing panel one
 * scaled width beside it, sharing its elapsed time. When the time runs out, the outgoing panel is
 * destroyed. With smooth set, Update eases toward target with SmoothDamp instead.
 */
using UnityEngine;

public class X_Slider : MonoBehaviour{
    public float damping = 1f;
    public float Speed = 1f;


    public bool smooth;
    /// <summary>
    /// Speed acts as a duration in seconds: with Speed 0.5, a fraction of 0.5 after 0.25 s puts the
    /// panel at the midpoint.
    /// </summary>
    public bool SlideMoved { get { return t / Speed < 1f; } }
    Vector2 target;
    Vector2 from;
    Vector2 m_CurrentVelocity;
    RectTransform _r_transform;
    public bool destroyed;
    float t;
    CanvasGroup canvasGroup;
    /// <summary>
    /// Holds the slider whose Start ran most recently.
    /// </summary>
    public static X_Slider CurentSlider;

    void Start() {
        CurentSlider = this;
    }

    void Update() {
        if(!_r_transform) {
            _r_transform = GetComponent<RectTransform>();
        }
        if(smooth) {
            Vector2 currentPos = Vector2.SmoothDamp(_r_transform.anchoredPosition, target, ref m_CurrentVelocity, damping);
            _r_transform.anchoredPosition = currentPos;
        }
        else {
            if(t / Speed < 1) {
                Vector2 pos = Vector2.Lerp(from, target, t / Speed);
                _r_transform.anchoredPosition = pos;
                t += Time.deltaTime;
                if(fromPrev != null) {
                    fromPrev.GetComponent<X_Slider>().t = t;
                    // The sign of the incoming panel's offset from its target picks the side. When
                    // sliding left from x=300 toward 0, the offset is positive, so the outgoing
                    // panel sits one width to the left.
                    float dir = Mathf.Sign((_r_transform.anchoredPosition - target).x);
                    Vector2 prevPos = fromPrev.anchoredPosition;
                    prevPos.x = _r_transform.anchoredPosition.x - _r_transform.sizeDelta.x * _r_transform.localScale.x * dir;
                    fromPrev.anchoredPosition = prevPos;
                }

                // The fraction clamps to 1 only once time is up. At that point the panel snaps to
                // its target, the outgoing panel is removed, and a panel marked destroyed removes
                // itself.
                if(Mathf.Clamp01(t / Speed) == 1) {
                    _r_transform.anchoredPosition = target;
                    if(fromPrev != null) {
                        DestroyImmediate(fromPrev.gameObject);
                    }
                    if(destroyed) {
                        DestroyImmediate(gameObject);
                    }
                }
            }
            else if(fromPrev != null) {
                DestroyImmediate(fromPrev.gameObject);
            }
        }
    }
    RectTransform fromPrev;
    public void SlideToLeft(X_Slider slide, bool instantiate = false) {
        if(destroyed)
            return;
        if(!_r_transform) {
            _r_transform = GetComponent<RectTransform>();
            if(!_r_transform)
                _r_transform = gameObject.AddComponent<RectTransform>();
        }
        // With instantiate set, a copy is created; otherwise the given panel itself is moved.
        GameObject slideGO = instantiate ? Instantiate(slide).gameObject : slide.gameObject;
        CanvasGroup group = slideGO.GetComponent<CanvasGroup>();
        if(group != null)
            group.alpha = 1;
        RectTransform slideRect = slideGO.GetComponent<RectTransform>();
        Vector3 scale = slideRect.localScale;
        // Uses this panel's width with the incoming panel's scale.
        float width = _r_transform.sizeDelta.x * scale.x;
        slideRect.SetParent(this.transform.parent);
        X_Slider newSlider = slideGO.GetComponent<X_Slider>();
        // The incoming panel starts just right of this panel's current position.
        newSlider.from = slideRect.anchoredPosition = new Vector2(width + _r_transform.anchoredPosition.x, 0);
        slideRect.localScale = scale;
        newSlider.target = Vector3.zero;
        newSlider.fromPrev = _r_transform;
        from = _r_transform.anchoredPosition;
        target = new Vector2(-width, 0);
        // Blocks further slides and makes this panel destroy itself when its own slide completes.
        destroyed = true;
    }

    public void SlideToRight(X_Slider slide, bool instantiate = false) {
        if(destroyed)
            return;
        if(!_r_transform) {
            _r_transform = GetComponent<RectTransform>();
            if(!_r_transform)
                _r_transform = gameObject.AddComponent<RectTransform>();
        }
        GameObject slideGO = instantiate ? Instantiate(slide).gameObject : slide.gameObject;
        CanvasGroup group = slideGO.GetComponent<CanvasGroup>();
        if(group != null)
            group.alpha = 1;
        RectTransform slideRect = slideGO.GetComponent<RectTransform>();        
        Vector3 scale = slideRect.localScale;
        float width = _r_transform.sizeDelta.x * scale.x;
        slideRect.SetParent(this.transform.parent);
        X_Slider newSlider = slideGO.GetComponent<X_Slider>();
        // Placed just left of where this panel's own lerp currently puts it, rather than its
        // anchored position.
        newSlider.from = slideRect.anchoredPosition = new Vector2(-width + Vector2.Lerp(from, target, t / Speed).x, 0);
        slideRect.localScale = scale;
        newSlider.target = Vector3.zero;
        newSlider.fromPrev = _r_transform;
        from = _r_transform.anchoredPosition;
        // This panel moves one width to the right while the new one takes its place at the origin.
        target = new Vector2(width, 0);
        destroyed = true;
    }
}
