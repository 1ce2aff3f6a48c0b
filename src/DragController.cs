/*
 * Pages a ScrollRect's content in steps of one cell, driven by two buttons, by dragging or by
 * SetScrollOnChild. Each trigger sets a normalized target position, and FixedUpdate then lerps the
 * scroller toward it over 0.2 seconds. At the end of a move it sets the exact target and fires
 * OnScrollEnd with the step index reached. The step size is one over the number of scroll
 * positions beyond the first full view. It is cached in Step and marked stale when the child count
 * changes. Button visibility and interactability follow the content size and the current position.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class DragController : MonoBehaviour
{

	public enum Orientation 
	{ 
		Horizontal,
		Vertical,
	}

	[SerializeField]
	private Button leftButton;

	[SerializeField]
	private Button rightButton;

	[SerializeField]
	private LayoutGroup scrolledContainner;

	/// <summary>
	/// Last child count seen by updateStep; Update compares it with the live count to know when
	/// Step must be recomputed.
	/// </summary>
	public int childCount;
	public Vector2 cellSize;

	[SerializeField]
	private ScrollRect.ScrollRectEvent m_OnValueChanged = new ScrollRect.ScrollRectEvent();

	[SerializeField]
	private Orientation orientation;

	public bool snapping;

	private ScrollRect _ourScroller;

	/// <summary>
	/// Set by button clicks in snapping mode; it keeps FixedUpdate animating until the move ends.
	/// </summary>
	private bool isSnappingMove;

	/// <summary>
	/// Normalized scroll position, 0 to 1, that the current move heads for.
	/// </summary>
	private float target = 0;
	/// <summary>
	/// True while an animated move runs; FixedUpdate clears it when the move ends.
	/// </summary>
	private bool hasClick;
	/// <summary>
	/// Seconds since the move started; every trigger resets it to 0 and FixedUpdate caps it at 0.2.
	/// </summary>
	private float moveTime = 0;
	/// <summary>
	/// Button active states at Init; away from the ends setButtonVisibility uses them as the
	/// interactable value.
	/// </summary>
	private bool leftButtonActive;
	private bool rightButtonActive;

	private bool isInit = false;

	public float viewedItemsCount = 3;
	/// <summary>
	/// Cells per row or column; updateStep divides the child count by it to get the number of
	/// lines.
	/// </summary>
	public int line = 1;

	/// <summary>
	/// Set by SetScrollOnChild so its move ends without OnScrollEnd; FixedUpdate clears it at that
	/// point.
	/// </summary>
	private bool blockEvent = false;

	bool mustUpdateStep = true;
	/// <summary>
	/// Direction of the last move, true toward 1; it picks ceiling or floor when a position is
	/// turned into a step index.
	/// </summary>
	private bool next;

	private Transform scrolledContainnerTransform;

	/// <summary>
	/// Raised when an animated move ends, with the step index reached in x.
	/// </summary>
	public ScrollRect.ScrollRectEvent OnScrollEnd {
		get { return m_OnValueChanged; }
		set { m_OnValueChanged = value; }
	}

	// Use this for initialization
	void Start () 
	{
		// Click handlers and FixedUpdate can run before Start, so every entry point calls Init if
		// needed.
		if(!isInit)
			Init();	
	}

	void Update()
	{
		// A changed child count only marks Step stale; childCount itself is updated the next time
		// Step is read.
		if(childCount != scrolledContainnerTransform.childCount)
		{
			mustUpdateStep = true;

			setButtonVisibility();
		}
	}

	private void Init()
	{
		_ourScroller = GetComponent<ScrollRect>();

		if(orientation == Orientation.Horizontal)
			target = _ourScroller.horizontalNormalizedPosition;
		else
			target = _ourScroller.verticalNormalizedPosition;

		// With snapping on, the ScrollRect component is disabled so it handles no drags, and only
		// the buttons and SetScrollOnChild move the content. Without snapping, position changes
		// reach handler_scrollValueChanged.
		if(!snapping)
		{
			_ourScroller.onValueChanged.AddListener(handler_scrollValueChanged);
		}
		else
		{
			_ourScroller.enabled = false;
		}

		leftButton.onClick.AddListener(handler_leftClick);
		rightButton.onClick.AddListener(handler_rightClick);

		leftButtonActive = leftButton.gameObject.activeSelf;
		rightButtonActive = rightButton.gameObject.activeSelf;

		// Number of cells that fit wholly in the viewport; for example a 500 wide view with 200
		// wide cells gives 2, so a half shown last cell is one more step.
		if(orientation == Orientation.Horizontal)
			viewedItemsCount = Mathf.Floor(_ourScroller.GetComponent<RectTransform>().rect.width / cellSize.x);
		else
			viewedItemsCount = Mathf.Floor(_ourScroller.GetComponent<RectTransform>().rect.height / cellSize.y);

		scrolledContainnerTransform = scrolledContainner.transform;

		isInit = true;

		setButtonVisibility();
	}

	/// <summary>
	/// Last position of the scroller, or the previous target on a snapping click;
	/// handler_scrollValueChanged compares new positions with it to find the drag direction.
	/// </summary>
	float oldValue;

	private void handler_leftClick()
	{
		if(!isInit)
			Init();

		hasClick = true;
		moveTime = 0f;

		if(snapping)
		{
			oldValue = target;
			// Snap back one whole step from the step nearest the current target and clamp at 0, so
			// a position a rounding error short of a step still goes back one page only.
			int step = Mathf.RoundToInt(target/Step);

			target = Mathf.Min(1, (step-1)*Step);

			// Any target below one step goes to 0. With Step 0.25, a target of 0.5 moves to 0.25
			// and stays there, and from 0.25 it moves to 0.
			if(target-Step < 0)
				target = 0;

			isSnappingMove = true;
		}
		else
		{
			if(orientation == Orientation.Horizontal)
				target = _ourScroller.horizontalNormalizedPosition;
			else
				target = _ourScroller.verticalNormalizedPosition;

			// Step is 0 when every line fits in the view, so the move goes straight to the start.
			if(Step == 0)
				target = 0;
			else
				target = Mathf.Max(0, target-Step);
		}

		next = false;

		setButtonVisibility();
	}

	private void handler_rightClick()
	{
		if(!isInit)
			Init();

		hasClick = true;
		moveTime = 0;

		if(snapping)
		{
			oldValue = target;
			int step = Mathf.RoundToInt(target/Step);

			target = Mathf.Min(1, (step+1)*Step);

			// Pins targets within half a step of the end to 1; with Step 0.25 this is any target
			// above 0.875, so from 0.75 the next target is 1.
			if(target+Step > 1+Step*0.5f)
				target = 1;

			isSnappingMove = true;
		}
		else
		{
			if(orientation == Orientation.Horizontal)
				target = _ourScroller.horizontalNormalizedPosition;
			else
				target = _ourScroller.verticalNormalizedPosition;

			if(Step == 0)
				target = 1;
			else
				target = Mathf.Min(1, target+Step);

			Debug.Log("Target right " + target + ", last step " + Step);
		}

		next = true;

		setButtonVisibility();
	}

	void FixedUpdate()
	{
		if(!isInit)
			Init();

		// The lerp factor moveTime/0.2 grows with elapsed time, and the move is forced to finish
		// once 0.2 seconds have passed.
		if(hasClick || (snapping && isSnappingMove))
		{
			if(moveTime > 0.2f)
				moveTime = 0.2f;

			if(orientation == Orientation.Horizontal)
			{
				_ourScroller.horizontalNormalizedPosition = Mathf.Lerp(_ourScroller.horizontalNormalizedPosition, target, moveTime / 0.2f);
				// The move ends when its 0.2 seconds are used up or the lerp lands exactly on
				// target.
				hasClick = !(moveTime >= 0.2f || _ourScroller.horizontalNormalizedPosition == target);
			}
			else
			{
				_ourScroller.verticalNormalizedPosition = Mathf.Lerp(_ourScroller.verticalNormalizedPosition, target, moveTime / 0.2f);
				hasClick = !(moveTime >= 0.2f || _ourScroller.verticalNormalizedPosition == target);
			}

			if(!hasClick)
			{
				if(orientation == Orientation.Horizontal)
				{
					_ourScroller.horizontalNormalizedPosition = target;

					// A move started by SetScrollOnChild ends silently. Any other move reports the
					// final position divided by Step, turned into an index.
					if(!blockEvent)
					{
						var value = next ? Mathf.RoundToInt(_ourScroller.horizontalNormalizedPosition / Step) : Mathf.RoundToInt(_ourScroller.horizontalNormalizedPosition / Step);
						OnScrollEnd.Invoke(new Vector2(value, 0));
					}
					else
					{
						blockEvent = false;
					}
				}	
				else
				{
					_ourScroller.verticalNormalizedPosition = target;

					if(!blockEvent)
					{
						var value = next ? Mathf.CeilToInt(_ourScroller.verticalNormalizedPosition / Step) : Mathf.FloorToInt(_ourScroller.verticalNormalizedPosition / Step);
						OnScrollEnd.Invoke(new Vector2(value, 0));
					}
					else
					{
						blockEvent = false;
					}
				}
			}
			// In snapping mode, animation continues only as long as the current move does.
			isSnappingMove = hasClick && snapping;

			if(orientation == Orientation.Horizontal)
				oldValue = _ourScroller.horizontalNormalizedPosition;
			else
				oldValue = _ourScroller.verticalNormalizedPosition;

			// Read inside FixedUpdate, Time.deltaTime is the fixed step, so a move spans about 0.2
			// seconds of fixed updates.
			moveTime += Time.deltaTime;
		}
	}

	private float _currentStep = 0;
	/// <summary>
	/// Cached step size, recomputed when the cache is 0 or stale; a result of 0, with nothing to
	/// scroll, is recomputed on every read.
	/// </summary>
	float Step{
		get{
			if(_currentStep == 0 || mustUpdateStep)
			{
				_currentStep = updateStep();
				mustUpdateStep = false;
			}

			return _currentStep;
		}
	}

	private float updateStep()
	{
		if(!isInit)
			Init();

		childCount = scrolledContainner.transform.childCount;

		if(orientation == Orientation.Horizontal)
			viewedItemsCount = Mathf.Floor(_ourScroller.GetComponent<RectTransform>().rect.width / cellSize.x);
		else
			viewedItemsCount = Mathf.Floor(_ourScroller.GetComponent<RectTransform>().rect.height / cellSize.y);
		
		var pages = System.Math.Ceiling((float)childCount/line) - viewedItemsCount;

		if(pages == 0)
			return 0;
		else
			return 1f/(float)pages;
	}

	/// <summary>
	/// While no animated move runs, this turns a drag into a target at the next step boundary in
	/// the drag direction; it starts no move itself.
	/// </summary>
	public void handler_scrollValueChanged(Vector2 newValue)
	{
		if(!isInit)
			Init();
		
		if(snapping)
			return;

		if(!hasClick)
		{
			float position = (orientation == Orientation.Horizontal)?newValue.x:newValue.y;

			if(position != oldValue)
			{
				next = position > oldValue;

				if(orientation == Orientation.Horizontal)
				{
					var value = next ? Mathf.CeilToInt(_ourScroller.horizontalNormalizedPosition / Step) : Mathf.FloorToInt(_ourScroller.horizontalNormalizedPosition / Step);
					target = Mathf.Min(1, value*Step);
				}	
				else
				{
					var value = next ? Mathf.CeilToInt(_ourScroller.verticalNormalizedPosition / Step) : Mathf.FloorToInt(_ourScroller.verticalNormalizedPosition / Step);
					target = Mathf.Min(1, value*Step);
				}

				// Targets within one step of either end are pinned to that end.
				if(target+Step > 1)
					target = 1;
				else if(target-Step < 0)
					target = 0;
			}
		}
		
		setButtonVisibility();
	}

	/// <summary>
	/// Starts an animated move to childIndex times Step, capped at 1; that move ends without
	/// invoking OnScrollEnd.
	/// </summary>
	public void SetScrollOnChild(int childIndex)
	{
		hasClick = true;
		moveTime = 0;

		target = Mathf.Min(1, (Step*childIndex));	
		
		setButtonVisibility();
		
		blockEvent = true;
	}

	/// <summary>
	/// Hides both buttons when the content is no longer than the view. Otherwise it shows them and
	/// rounds the position to two places. At 0.04 or less the left button is disabled, and at 0.96
	/// or more the right one is.
	/// </summary>
	private void setButtonVisibility()
	{
		float contentLength = 0;
		float viewLength = 0;
		
		if(orientation == Orientation.Vertical)
		{
			contentLength = scrolledContainner.GetComponent<RectTransform>().rect.height;
			viewLength = _ourScroller.GetComponent<RectTransform>().rect.height;
		}
		else
		{
			contentLength = scrolledContainner.GetComponent<RectTransform>().rect.width;
			viewLength = _ourScroller.GetComponent<RectTransform>().rect.width;
		}

		if(contentLength <= viewLength)
		{
			leftButton.gameObject.SetActive(false);
			rightButton.gameObject.SetActive(false);
			return;
		}
		else
		{
			leftButton.gameObject.SetActive(true);
			rightButton.gameObject.SetActive(true);
		}

		float value = 0;

		if(orientation == Orientation.Horizontal)
			value = _ourScroller.horizontalNormalizedPosition;
		else
			value = _ourScroller.verticalNormalizedPosition;
		
		var rounded = System.Math.Round(value,2);
		
		if(rounded <= 0.04f)
			leftButton.interactable = false;
		else
			leftButton.interactable = leftButtonActive;
		
		if(rounded >= 0.96f)
			rightButton.interactable = false;
		else
			rightButton.interactable = rightButtonActive;
	}
}
