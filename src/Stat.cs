/*
 * Holds one stat's settings read from an XML node: the effect type, its maximum value, a base
 * effect id and two float values M and N.
 */
using System;
using XControls.Xml;

public class Stat {
    public PlayerStatEffect effect { get; private set; }
    public float countMax { get; private set; }
    public int BaseEffectId { get; private set; }
    public float M { get; private set; }
    public float N { get; private set; }

    public Stat(XmlParserNode node) {
        effect = (PlayerStatEffect)node.GetInnerTextValue<Int32>("Id");
        countMax = node.GetInnerTextValue<float>("MaxValue");
		BaseEffectId = node.GetInnerTextValue<Int32>("BaseEffectId");
		M = node.GetInnerTextValue<float>("M");
		N = node.GetInnerTextValue<float>("N");
    }

    /// <summary>
    /// This is a partial update: each field changes only when its child element is present, so a
    /// node carrying only MaxValue leaves the effect, base id, M and N as they were.
    /// </summary>
    public void Update(XmlParserNode node)
    {
		if (node["Id"] != null) {
			this.effect = (PlayerStatEffect)node.GetInnerTextValue<Int32>("Id");
		}

		if (node["MaxValue"] != null) {
			this.countMax = node.GetInnerTextValue<float>("MaxValue");
		}
		if (node["BaseEffectId"] != null) {
			BaseEffectId = node.GetInnerTextValue<Int32>("BaseEffectId");
		}

		if (node["M"] != null) {
			M = node.GetInnerTextValue<float>("M");
		}

		if (node["N"] != null) {
			N = node.GetInnerTextValue<float>("N");
		}
    }
}
