using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Reveals Text one character at a time, every speed seconds.
/// </summary>
[RequireComponent(typeof(Text))]
public class RunningText : MonoBehaviour
{
    [Multiline]
    public string Text;

    private UnityEngine.UI.Text ui_text;

    private float time;

    public float speed = 0.05f;

    public bool reset = true;

    private int old_n = -1;

    void Update()
    {

        if (ui_text == null)
        {
            ui_text = this.GetComponent<UnityEngine.UI.Text>();

        }

        if (Text == null)
        {
            ui_text.text = string.Empty;
            return;
        }

        if (reset)
        {
            this.reset = false;
            time = 0f;
        }

        // With speed 0.05, after 0.5 seconds n is 10 and ten characters show.
        int n = (int)(time / speed);
        n = Mathf.Clamp(n, 0, Text.Length);
        if (this.old_n != n && n < Text.Length)
        {
            // The hidden tail is kept in the string with a fully transparent colour, so the layout
            // stays fixed while it reveals.
            string insert = Text.Insert(n, "<color=\"#00000000\">") + "</color>";
            ui_text.text = insert;

            this.old_n = n;
        }
        else
        {
            if (n >= Text.Length)
            {
                // Once everything is shown the plain text is used with no colour tags.
                ui_text.text = Text;
            }
        }

        time += Time.deltaTime;
    }

}
