/*
 * Moves dest_ui so that it sits over the centre of source_ui, checking every frame from Update
 * through Calculate. When source_ui's anchoredPosition changes, Calculate records it and clears
 * isset, then waits until a frame in which it has not moved before placing dest_ui. isset then
 * stops further placement until the next move. If either reference is missing, dest_ui is hidden.
 */
using UnityEngine;

public class GetUIPos : MonoBehaviour

{
    public RectTransform source_ui;
    public RectTransform dest_ui;
    [SerializeField]
    private bool isset = false;

    /// <summary>
    /// True sets dest_ui's position in its parent's space; false adds an offset measured in
    /// dest_ui's own space.
    /// </summary>
    public bool inParentPos = true;

    Vector2 lastAnchoredPosition = Vector2.zero;

    public void Calculate()
    {
        if (source_ui == null || dest_ui == null)
        {
            if (dest_ui != null)
            {
                dest_ui.gameObject.SetActive(false);
            }
            return;
        }

        if (!dest_ui.gameObject.activeSelf)
        {
            dest_ui.gameObject.SetActive(true);
        }

        if (source_ui.anchoredPosition != lastAnchoredPosition)//позиция изменилась, нужно пересчитать
        {
            lastAnchoredPosition = source_ui.anchoredPosition;
            isset = false;
            return;
        }

        if (!isset)
        {
            // считаем позицию source_ui в экранных координатах, перевзодим в координаты елемента páрента dest_ui
            Vector2 posSource = RectTransformUtility.WorldToScreenPoint(null, source_ui.position);
            Vector2 posSourceLocal;
            if (inParentPos)
            {
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(dest_ui.parent.GetComponent<RectTransform>(), posSource, null, out posSourceLocal))
                {
                    isset = true;

                    Vector2 size = source_ui.rect.size;
                    // Offset from source_ui's pivot to its centre: pivot (0,1) with size (100,40)
                    // gives (0.5,-0.5) scaled to (50,-20).
                    Vector2 toCenter = new Vector2(0.5f, 0.5f) - source_ui.pivot;
                    toCenter.x *= size.x; toCenter.y *= size.y;
                    dest_ui.anchoredPosition = posSourceLocal + toCenter;
                }
            }
            else
            {
                if (RectTransformUtility.ScreenPointToLocalPointInRectangle(dest_ui, posSource, null, out posSourceLocal))
                {
                    isset = true;

                    Vector2 size = source_ui.rect.size;
                    Vector2 toCenter = new Vector2(0.5f, 0.5f) - source_ui.pivot;
                    toCenter.x *= size.x; toCenter.y *= size.y;
                    dest_ui.anchoredPosition += posSourceLocal + toCenter;
                }
            }
        }
    }

    private void Update()
    {
        Calculate();
    }

}
