/*
 * Animates a filled Image toward each progress value it is given, using a queue of segments.
 * Setting Progress queues one segment, or two when the value drops. Update waits animationDelay
 * after each set, then plays the first segment, moving the fill, the white separator and the
 * shader's _lerpT. Start replaces the Image's material with a new one built from shineGrayScale,
 * and removes this component if the Image is not Filled. OnDestroy destroys that material.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ProgressBarExtension : MonoBehaviour
{
	/// <summary>
	/// One animation step from fill from to fill to; t runs from 0 to 1 as it plays.
	/// </summary>
	private class V
	{
		public float from;

		public float to;

		public float t;

		public V(float _from, float _to)
		{
			from = _from;
			to = _to;
			t = 0f;
		}
	}

	private Image img;

	/// <summary>
	/// Last queued target, which is not the fill currently shown; the Progress getter returns the
	/// shown fill instead.
	/// </summary>
	[SerializeField]
	private float progress;

	[SerializeField]
	private Shader shineGrayScale;

	[SerializeField]
	private Image whiteSeparator;

	public float animationDelay;

	/// <summary>
	/// Reset by every Progress set, so the delay starts over on each new value.
	/// </summary>
	private float timeAfterStart;

	private Material mat;

	private Text text;

	private bool hasGetText;

	/// <summary>
	/// Width read once in Start; the separator sits at x = width × fill.
	/// </summary>
	private float curentWidth;

	private List<V> segments = new List<V>();

	public float Progress
	{
		get
		{
            return img.fillAmount;
        }
		set
		{
			float target = value;
			float current = progress;
			// A drop wraps through full: 0.8 to 0.3 queues (0.8→1) then (0→0.3), so the bar fills
			// up and restarts from empty.
			if (target < current)
			{
				V segment = new V(current, 1f);
				segments.Add(segment);
				segment = new V(0f, target);
				segments.Add(segment);
				progress = value;
			}
			else
			{
				V segment = new V(current, target);
				segments.Add(segment);
				progress = target;
			}
			timeAfterStart = 0f;
		}
	}

    private void Start()
    {
        img = GetComponent<Image>();
        if (img.type != Image.Type.Filled)
        {
            Debug.LogError("This gameobject is not progressbar");
            UnityEngine.Object.DestroyImmediate(this);
        }
        else
        {
            mat = new Material(shineGrayScale);
            mat.SetFloat("_enabled", 1f);
            mat.SetColor("_Color", Color.white);
            mat.SetFloat("_lerpT", 0f);
            img.material = mat;
            img.fillAmount = 0f;
            RectTransform rectTransform = base.transform as RectTransform;
            curentWidth = rectTransform.rect.width;
            timeAfterStart = 0f;
        }
    }

    private void Update()
    {
        // Segments play when there is no delay or the delay has elapsed; otherwise the frame only
        // counts time.
        if (!(animationDelay > 0f) || !(timeAfterStart < animationDelay))
        {
            if (segments.Count > 0)
            {
                V segment = segments[0];
                // A segment with equal ends can't progress through Lerp, so it is snapped or
                // dropped in one frame.
                if (segment.from != segment.to)
                {
                    // The finishing frame snaps to the exact target, because t usually overshoots
                    // 1.
                    if (segment.t >= 1f)
                    {
                        img.fillAmount = segment.to;
                        positionWhiteLine(segment.to);
                        segments.RemoveAt(0);
                        mat.SetFloat("_lerpT", 0f);
                    }
                    else
                    {
                        float fill = Mathf.Lerp(segment.from, segment.to, segment.t);
                        img.fillAmount = fill;
                        positionWhiteLine(fill);
                        // PingPong(t, 0.5) rises from 0 to 0.5 and falls back to 0 as t goes from
                        // 0 to 1, so the shine peaks mid-segment.
                        mat.SetFloat("_lerpT", Mathf.PingPong(segment.t, 0.5f));
                        // t grows 8 per second, so a segment lasts about an eighth of a second; at
                        // 60 fps t reaches 1.07 after 8 frames.
                        segment.t += Time.deltaTime * 8f;
                    }
                }
                else if (img.fillAmount != segment.to)
                {
                    img.fillAmount = segment.to;
                    segments.RemoveAt(0);
                    mat.SetFloat("_lerpT", 0f);
                }
                else
                {
                    segments.RemoveAt(0);
                }
            }
        }
        else
        {
            timeAfterStart += Time.deltaTime;
        }
    }

    private void positionWhiteLine(float p)
    {
        if (!(whiteSeparator == null))
        {
            Vector2 anchoredPosition = (whiteSeparator.transform as RectTransform).anchoredPosition;
            anchoredPosition.x = curentWidth * p;
            (whiteSeparator.transform as RectTransform).anchoredPosition = anchoredPosition;
        }
    }

	public void SetProgress(float clamp01_progress, float current, float max)
	{
		Progress = clamp01_progress;
		// The child Text is searched only once; hasGetText stops repeat searches even when no Text
		// exists.
		if (!hasGetText)
		{
			hasGetText = true;
			text = GetComponentInChildren<Text>();
		}
		if (text != null)
		{
			// Writes the raw counts, for example current 30 and max 100 give "30/100".
			text.text = string.Format("{0}/{1}", current, max);
		}
	}

    private void OnDestroy()
    {
        UnityEngine.Object.DestroyImmediate(mat);
    }
}
