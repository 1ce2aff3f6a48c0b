/*
 * Binds a Text to a localization id: Start builds a Localized carrying the prefix and postfix and
 * registers it with GameLanguage, and OnDestroy unregisters it. Nothing is bound when GameLanguage
 * is not yet initialized or localizeID is empty.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextLocalize : MonoBehaviour {
	
	public string localizeID;
	public string prefix;
	public string postfix;
	Localized TextParams;
    RunningText runningText;

	void Start()
    {
        if (!GameLanguage.IsInit)
        {
            enabled = false;
            return;
        }
        if (!string.IsNullOrEmpty(localizeID))
		{
            runningText = GetComponent<RunningText>();
            // When a RunningText is present, the Text is not passed in; RunningTextChanged hands
            // each new text to the RunningText and sets its reset flag.
            TextParams = new Localized((runningText != null)? null: GetComponent<Text>());
			TextParams.prefix = prefix;
			TextParams.postfix = postfix;
            if (localizeID == "subscription")
            {
                TextParams.OnSetText += SetPremiumDaysPostfix;
            }
            else if (runningText != null)
                TextParams.OnSetText += RunningTextChanged;
            GameLanguage.RegisterName(localizeID, TextParams);
		}
	}

    private void SetPremiumDaysPostfix(string text)
    {
        // Sets the postfix to the f_leftdays text, formatted with the days left and wrapped in
        // parentheses; with 0 days or fewer, the postfix stays as it was.
        if (this.localizeID == "subscription" && TeamData.PremiumDaysLeft > 0)
        {
            this.TextParams.postfix = " (" + string.Format((string)GameLanguage.GetText("f_leftdays"),TeamData.PremiumDaysLeft)+ ")";
        }
    }
    private void RunningTextChanged(string text)
    {
        runningText.Text = text;
        runningText.reset = true;
    }
    private void OnDestroy()
	{
        if (TextParams != null)
        {
            GameLanguage.UnregisterNameAction(TextParams);
            TextParams.OnSetText -= SetPremiumDaysPostfix;
            TextParams = null;
        }
    }
}
