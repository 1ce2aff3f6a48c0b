/*
 * Shows an on/off state by swapping the on and off colors between its left and right child images.
 * It can also save the state to PlayerPrefs as 1 or 0 under playerPrefsKey.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ToggleButton : MonoBehaviour
{
	public Sprite spriteOn;
	public Sprite spriteOff;
	public Color on;
	public Color off;
	private Image left;
	private Image right;
	private Text on_text;
	private Text off_text;
	[SerializeField]
	private bool _IsOn = true;
	public bool IsOn
	{
		get
		{
			return _IsOn;
		}
		set
		{
			_IsOn = value;
			_OnToggle();
		}
	}

	public bool setPlayerPrefs = true;
	public string playerPrefsKey = "volume";

	private void Start()
	{
		// Applies the serialized starting state, which also writes it to PlayerPrefs when
		// setPlayerPrefs is set.
		_OnToggle();
	}
	private void InitGUI()
	{
		// The images are looked up lazily because IsOn may be set from another script's Start
		// before this one's Start runs.
		if(left == null)
		{
			left = transform.Find("toggleLeft").GetComponent<Image>();
		}

		if(right == null)
		{
			right = transform.Find("toggleRight").GetComponent<Image>();
		}
	}

	private void _OnToggle()
	{
		InitGUI();
		if(_IsOn)
		{
			left.color = on;
			right.color = off;
		}
		else
		{
			left.color = off;
			right.color = on;
		}
		if(setPlayerPrefs)
		{
			PlayerPrefs.SetInt(playerPrefsKey,_IsOn ? 1:0);
		}
	}

	public void OnToggle()
	{
		IsOn = !_IsOn;
	}
}
