/*
 * A named float setting read from an XML node's Id and Value.
 */
using XControls.Xml;

public struct Setting
{
    public Setting(XmlParserNode node)
    {
        ID = node.GetValue("Id");
        Value = node.GetValue<float>("Value");
    }

    public string ID { get; private set;}
    public float Value { get; private set;}
}
