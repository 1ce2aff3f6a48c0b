/*
 * Holds one language's code, version and caption as plain strings.
 */
#define CHECKOLDTEXT
using UnityEngine;

public class LanguageInfo
{
    public string code;
    public string version;
    public string caption;
}
