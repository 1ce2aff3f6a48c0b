/*
 * Lays out a row of RectTransforms so the chosen one sits enlarged at a fixed anchor point with
 * the others evenly spaced around it, and animates each change. CreateActivePos derives that point
 * and a starting index from half the parent width and the alignment. SetActive builds a target
 * position and size for every rect, and Update blends each rect toward its target over ScrollTime,
 * then snaps to the exact values.
 */
using UnityEngine;

public class RectScroller : MonoBehaviour
{

    public enum ActivityType
    {
        Center,
        Left,
        Right

    }

    public RectTransform parentRect;
    public RectTransform[] rects;

    public ActivityType typeActivation;
    public bool getRectsInParent = true;

    public float space = 62;
    public Vector2 offset = Vector2.zero;
    public Vector2 activeSize = new Vector2(77, 77);
    public Vector2 normalSize = new Vector2(58, 58);
    public float ScrollTime = 1f;

    public int activeIndx;

    private float t;
    private Vector2 center = Vector2.zero;
    private Rectable[] moves;
    private bool scroll = true;

    // Use this for initialization
    void Start ()
    {

        CreateActivePos();

        SetActive(activeIndx);

    }


    public void CreateActivePos()
    {

        float halfWidth = parentRect.sizeDelta.x/2 ;
        // Whole slots that fit in half the parent: a width of 400 with space 62 gives 200 / 62, so
        // count is 3; Center then starts at index 3 and Right at index 6, with the anchor 186 to
        // the right.
        int count = (int) (halfWidth / space);
        activeIndx = 0;

        switch (typeActivation)
        {
            case ActivityType.Center:
                center = offset;
                activeIndx = count;
                break;
            case ActivityType.Left:
                center = new Vector2(count * -space, 0) + offset;
                activeIndx = 0;
                break;
            case ActivityType.Right:
                center = new Vector2(count * space, 0) + offset;
                activeIndx = count*2;
                break;
            default:
                break;
        }

        
        

    }

    public void SetNextActive()
    {
        SetActive(activeIndx + 1);
    }
    
    public void SetPrevActive()
    {
        SetActive(activeIndx - 1);
    }

    public void SetActive(int index)
    {
        if (getRectsInParent)
        {
            // With getRectsInParent the array is rebuilt from the parent's current children on
            // every call, so added or removed children are picked up.
            rects = new RectTransform[parentRect.childCount];

            for (int i = 0; i < rects.Length; i++)
            {
                rects[i] = parentRect.GetChild(i).GetComponent<RectTransform>();
            }
        }


        // Out-of-range indexes are ignored, so SetNextActive and SetPrevActive stop at the ends.
        if (index >= 0 && index < rects.Length)
        {

            activeIndx = index;
            t = 0;
            scroll = true;

            moves = new Rectable[rects.Length];
            for (int i = 0; i < moves.Length; i++)
            {
                // Each rect lands (i - index) slots from the anchor: with space 62 and index 2,
                // rect 0 goes 124 to the left and rect 3 goes 62 to the right.
                Vector2 toPos = new Vector2((i - index)*space,0) + center;
                Vector2 toSize = (i == index) ? activeSize : normalSize;
                moves[i] = new Rectable() { rect = rects[i], toPos = toPos, toSize = toSize};
            }
        }
    }

	// Update is called once per frame
	void Update ()
    {
        if (scroll && moves!=null)
        {

            foreach (Rectable move in moves)
            {
                // Lerps from the current value with a growing fraction, so the motion eases out
                // rather than moving at a constant speed.
                move.rect.anchoredPosition = Vector2.Lerp(move.rect.anchoredPosition, move.toPos, t / ScrollTime);
                move.rect.sizeDelta =  Vector2.Lerp(move.rect.sizeDelta, move.toSize, t / ScrollTime);
            }

            t += Time.deltaTime;
            scroll = t < ScrollTime;
            if (!scroll)
            {
                // The final snap removes whatever gap the easing leaves.
                foreach (Rectable move in moves)
                {
                    move.rect.anchoredPosition = move.toPos;
                    move.rect.sizeDelta = move.toSize;
                }

            }

        }
        else
        {

        }

    }


    private class Rectable
    {
        public RectTransform rect;
        public Vector2 toPos;
        public Vector2 toSize;
    }


}
