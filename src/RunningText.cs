/*
 * Types out Text into the sibling UI Text, revealing one more character every speed seconds. The
 * hidden tail stays in the string but is wrapped in a fully transparent color tag, so layout and
 * line breaks do not shift as characters appear. Setting reset to true restarts the reveal from
 * the first character.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class RunningText : MonoBehaviour
{
    [Multiline]
    public string Text;

    private UnityEngine.UI.Text ui_text;

    private float time;

    public float speed = 0.05f;

    public bool reset = true;

    private int lastVisible = -1;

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

        // With speed 0.05, after 0.5 seconds visible is 10 and ten characters show.
        int visible = (int)(time / speed);
        visible = Mathf.Clamp(visible, 0, Text.Length);
        // The string is rebuilt only when the visible count changes, and once every character
        // shows, the plain text replaces the tagged one.
        if (this.lastVisible != visible && visible < Text.Length)
        {
            ui_text.text = Text.Insert(visible, "<color=\"#00000000\">") + "</color>";

            this.lastVisible = visible;
        }
        else
        {
            if (visible >= Text.Length)
            {
                ui_text.text = Text;
            }
        }

        time += Time.deltaTime;
    }

}
