/*
 * Parser node kinds numbered 0 to 4, with None as the default.
 */
namespace XControls.Xml
{
    public enum XNodeType
    {
        None = 0,

        Coment = 1,

        InnerText = 2,

        JSONString = 3,

        JSONOther = 4,
    }
}
