/*
 * Holds a text with an optional prefix and postfix, mirrors it into an optional UI Text control,
 * and converts implicitly to string, preferring the control's current text.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Localized
{
	[SerializeField]
	private string text;

	public string prefix;

	public string postfix;

	public string Text => $"{prefix}{text}{postfix}";

	public Text control
	{
		get;
		set;
	}

	public event Action<string> OnSetText;

	public Localized()
	{
		control = null;
	}

	public Localized(Text _control)
	{
		control = _control;
	}

	public void SetText(string _text)
	{
		// Handlers run with the new raw text before it is stored, so Text still gives the old
		// value inside them.
		if (this.OnSetText != null)
		{
			this.OnSetText(_text);
		}
		text = _text;
		if (control != null)
		{
			control.text = Text;
		}
	}

	public override bool Equals(object obj)
	{
		if (obj != null && obj is Localized)
		{
			return Equals((Localized)obj);
		}
		return base.Equals(obj);
	}

	public bool Equals(Localized obj)
	{
		// base.Equals is reference equality, so only the same instance compares equal.
		return base.Equals(obj) && control == obj.control && Text == obj.Text;
	}

	public override string ToString()
	{
		return (string)this;
	}

	public override int GetHashCode()
	{
		return ((string)this).GetHashCode();
	}

	public static implicit operator string(Localized l)
	{
		if (l == null)
		{
			return null;
		}
		if (l.control != null)
		{
			return l.control.text;
		}
		return l.Text;
	}
}
