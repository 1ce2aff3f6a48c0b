/*
 * Loads the language with this Code from the server unless it is already current. On success it
 * notifies GameLanguage and refreshes root's check icon; the second callback is empty. root is
 * hidden from the Inspector, so it has to be assigned from code.
 */
using UnityEngine;
using UnityEngine.UI;

public class LangButton : MonoBehaviour
{
    [HideInInspector]
    public GameProfileController root;
    public string Code;
    public void OnLoadLang()
    {
        if (GameLanguage.CurrentLang != Code)
            ServerSide.GetServerSide().GetLanguage(Code, () =>
                           {
                               GameLanguage.OnChangeLanguage();
                               root.SetCheckLangIcon();
                           },
                       () => { });
    }
}
