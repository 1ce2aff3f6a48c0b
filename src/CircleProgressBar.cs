/*
 * Draws a ring progress indicator from eight sector images and pulses the lead lit sector. Awake
 * builds the sectors. The Progress setter draws at once only on its first assignment. After that,
 * Update redraws through FillRect once per one-second cycle and fades the lead sector along Curve.
 * Assigning -1 hides every sector.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class CircleProgressBar : MonoBehaviour
{

	public Sprite SectorClip;
	public AnimationCurve Curve;
	public Text ProgressText;
	/// <summary>
	/// Filled by Awake, so Progress must not be set before Awake has run.
	/// </summary>
	private Dictionary<int, Image> sectors;
	/// <summary>
	/// -1 marks that no value has been assigned yet, so the setter draws immediately on the first
	/// call.
	/// </summary>
	private float _progress = -1f;
	private float evaluteTime;
	/// <summary>
	/// Index of the highest lit sector; while it is -1, Update does nothing.
	/// </summary>
	private int lastSegment = -1;

	private Color32[] greenColors = new Color32[]{
		new Color32(10  , 26  , 10  , 255),
		new Color32(20  , 51  , 20  , 255),
		new Color32(29  , 77  , 29  , 255),
		new Color32(39  , 102 , 39  , 255),
		new Color32(49  , 128 , 49  , 255),
		new Color32(58  , 153 , 58  , 255),
		new Color32(68  , 179 , 68  , 255),
		new Color32(78  , 204 , 78  , 255),
	};

	public float Progress
	{
		set
		{
			if (_progress == -1f)
			{
				_progress = value;
				FillRect ();
			}
			else 
				_progress = value;

			if (_progress == -1f){
				hideAll();
			}
		}
	}

	private void Awake()
	{
		if (sectors == null)
			sectors = new Dictionary<int, Image>();
		var numOfSectors = 8;
		for (int i = 0; i < numOfSectors; i++)
		{
			var go = new GameObject("sector" + i, typeof(Image));
			go.transform.SetParent(transform, false);
			(go.transform as RectTransform).pivot = new Vector2(0.5f, 1.7f);
			(go.transform as RectTransform).Rotate(new Vector3(0, 0, 45 * i * -1));
			var image = go.GetComponent<Image>();
			image.sprite = SectorClip;
			image.SetNativeSize();
			image.enabled = false;
			sectors.Add(i, image);
		}
	}

	private void Update()
	{
		if (lastSegment > -1)
		{
			evaluteTime += Time.deltaTime;
			if (evaluteTime > 1f)
				evaluteTime = 0f;

			// One redraw attempt per cycle; a changed segment restarts the cycle and skips this
			// frame's fade.
			if (evaluteTime > 0.3 && evaluteTime < 0.4)
			{
				var isChangeSegment = FillRect();
				if (isChangeSegment)
				{
					evaluteTime = 0f;
					return;
				}
			}

			float alpha   = Curve.Evaluate(evaluteTime);

			var image = sectors[lastSegment];
			var color = image.color;
				image.color = 
					new Color(color.r, color.g, color.b, Mathf.Clamp(alpha, 0f, 1f));
		}
	}
		

	private bool FillRect()
	{
		// For progress 0.3, ceil(2.4) = 3, so segment 2; progress 0 still gives segment 0.
		var numberSegment = (int)Mathf.Ceil(8f * _progress);
		var segment = Mathf.Max(numberSegment - 1, 0);
		if (segment == lastSegment)
			return false;

		lastSegment = segment;

		//hide all
		for (int i = 0; i < 8; i++)
		{
			Image sector;
			if (sectors.TryGetValue(i, out sector))
			{
				sector.enabled = false;
			}
		}

		// Gives the lead sector colour 7 and darker colours behind it: segment 2 colours sectors
		// 0..2 with entries 5..7.
		var shift = (7 - lastSegment);
		for (int i = 0; i <= lastSegment; i++)
		{
			var colorIndex = (i + shift);

			Image image;
			if (sectors.TryGetValue(i, out image))
			{
				image.color = greenColors[colorIndex];
				image.enabled = true;

				if (i == sectors.Count - 1)
				{
					var color = image.color;
					image.color = 
						new Color(color.r, color.g, color.b, 0.6f);
				}
			}
		}
		return true;
	}

	private void hideAll()
	{
		foreach (var item in sectors.Values) {
			item.enabled = false;
		}
	}
}
