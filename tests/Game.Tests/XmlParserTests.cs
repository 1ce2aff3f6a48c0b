/*
 * Checks how XMLParser documents and XmlParserNode read XML. Lookup by name ignores case, lookup
 * by index and enumeration keep document order, and typed reads of attributes and inner text give
 * the type's default when a value is absent or unparseable. Further tests cover path selection
 * with an attribute filter, entity decoding and skipping of prolog and comments. Empty, null or
 * broken input gives an empty, nameless root.
 */
using System;
using System.Collections.Generic;
using XControls.Xml;
using Xunit;

namespace Game.Tests
{
    public class XmlParserTests
    {
        [Fact]
        public void FindsChildrenByNameIgnoringCaseAndByIndex()
        {
            var doc = new XMLParser("<Response><Player><Token>abc</Token></Player><Items><Item>1</Item><Item>2</Item></Items></Response>");

            // Names match ignoring case at every level, and the document indexer returns the same
            // node object as MainNode's indexer.
            Assert.Equal("abc", doc.MainNode["player"]["TOKEN"].InnerText);
            Assert.Same(doc.MainNode["Items"], doc["items"]);
            // Missing names give null rather than throwing.
            Assert.Null(doc["Missing"]);
            Assert.Null(doc.MainNode["Player"]["Missing"]);

            var items = doc["Items"];
            Assert.Equal("2", items[1].InnerText);
            // Index 1 is the second Item, whose Parent is that same Items node; enumeration yields
            // the children in document order.
            Assert.Same(items, items[1].Parent);
            var texts = new List<string>();
            foreach (var item in items)
                texts.Add(item.InnerText);
            Assert.Equal(new[] { "1", "2" }, texts);

            var root = new XmlParserNode("<PVP_Campaign><Id>-1000</Id></PVP_Campaign>");
            // A node built straight from text works as its own root, and negative numbers parse.
            Assert.Equal(-1000, root.GetInnerTextValue<int>("Id"));
        }

        [Fact]
        public void ParsesTypedValuesWithDefaultsWhenAbsentOrBroken()
        {
            var node = new XmlParserNode(
                "<Chest Id='7' Rate='1.5' Daily='True' Day='friday' Bad='x'>" +
                "<Count>12</Count><Speed>0.25</Speed><Owned>1</Owned><Day>2</Day><Name>Box</Name>" +
                "<SellPrice ItemId='3' Price='40'/></Chest>");

            // GetValue reads attributes and GetInnerTextValue reads child text; both ignore name
            // case, so "id" finds Id.
            Assert.Equal(7, node.GetValue<int>("id"));
            Assert.Equal(1.5f, node.GetValue<float>("Rate"));
            Assert.True(node.GetValue<bool>("Daily"));
            // Enum text parses ignoring case.
            Assert.Equal(DayOfWeek.Friday, node.GetValue<DayOfWeek>("Day"));
            Assert.Equal("7", node.GetValue("Id"));
            // With two names, GetValue reads the Price attribute of child SellPrice.
            Assert.Equal(40, node.GetValue<int>("SellPrice", "Price"));

            Assert.Equal(12, node.GetInnerTextValue<int>("Count"));
            Assert.Equal(0.25f, node.GetInnerTextValue<float>("Speed"));
            Assert.True(node.GetInnerTextValue<bool>("Owned"));
            // Numeric text converts by enum value, so 2 gives Tuesday.
            Assert.Equal(DayOfWeek.Tuesday, node.GetInnerTextValue<DayOfWeek>("Day"));
            Assert.Equal("Box", node.GetInnerTextValue<string>("Name"));
            Assert.Equal(12, node["Count"].GetInnerTextValue<int>());

            // Absent names give null for strings and the type's default for typed reads.
            // Unparseable text, such as Bad='x' or Name "Box", also gives the default.
            Assert.Null(node.GetValue("Missing"));
            Assert.Null(node.GetInnerTextValue("Missing"));
            Assert.Equal(0, node.GetValue<int>("Missing"));
            Assert.Equal(0, node.GetValue<int>("Bad"));
            Assert.Equal(0, node.GetValue<int>("Missing", "Price"));
            Assert.False(node.GetInnerTextValue<bool>("Missing"));
            Assert.Equal(0f, node.GetInnerTextValue<float>("Name"));
            Assert.Equal(default(DayOfWeek), node.GetInnerTextValue<DayOfWeek>("Name"));
            Assert.Null(node.GetInnerTextValue<string>("Missing"));
        }

        [Fact]
        public void SelectsTheNodeItselfThroughAnAttributeFilter()
        {
            var doc = new XMLParser("<Response><Languages><Language Code='RU' Version='3'/><Language Code='EN' Version='5'/></Languages>" +
                "<Rewards><Reward ItemId='5' Count='10'/><Reward ItemId='2' Count='70'/></Rewards></Response>");

            // SelectNode follows the path and returns the node that matches the filter. It returns
            // null when nothing matches or a path step is missing.
            Assert.Equal("5", doc.MainNode.SelectNode("Languages/Language[@Code='EN']").Attributes["Version"].Value);
            Assert.Null(doc.MainNode.SelectNode("Languages/Language[@Code='DE']"));
            Assert.Null(doc.MainNode.SelectNode("Missing/Language"));

            XmlParserNode rew;
            var rewards = doc.MainNode["Rewards"];
            Assert.True(rewards.TrySelectNode("Reward[@ItemId='2']", out rew));
            Assert.Equal(70, rew.GetValue<int>("Count"));
            // Removing through Parent.ChildNodes changes the tree, so the same selection then
            // fails and sets its out value to null.
            Assert.True(rew.Parent.ChildNodes.Remove(rew));
            Assert.Single(rewards.ChildNodes);
            Assert.False(rewards.TrySelectNode("Reward[@ItemId='2']", out rew));
            Assert.Null(rew);
        }

        [Fact]
        public void DecodesEntitiesInTextAndAttributes()
        {
            // Entities decode in both text and attribute values, and non-ASCII text passes through
            // unchanged.
            var doc = new XMLParser("<lang lang='RU'><text id='a&amp;b'>Заголовок&lt;:&gt;Текст &quot;1&quot;</text></lang>");

            var text = doc.MainNode["text"];
            Assert.Equal("Заголовок<:>Текст \"1\"", text.InnerText);
            Assert.Equal("a&b", text.Attributes["id"].Value);
        }

        [Fact]
        public void SkipsPrologAndComments()
        {
            // The prolog and the comments around and inside the root are dropped, leaving one
            // child, and the root's text is just "1".
            var doc = new XMLParser("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<!-- head -->\n<Effects><!-- first --><Effect>1</Effect><!-- x --></Effects>");

            Assert.Equal("Effects", doc.MainNode.Name);
            Assert.Single(doc.MainNode.ChildNodes);
            Assert.Equal("Effect", doc.MainNode[0].Name);
            Assert.Equal("1", doc.MainNode.InnerText);
        }

        [Fact]
        public void EmptyOrBrokenTextGivesAnEmptyRoot()
        {
            var parser = new XMLParser();
            // Unclosed tags, empty, null and plain text all give the same empty root: empty name
            // and text, no children, and lookups that return null.
            parser.Load("<Response><Player>");
            foreach (var doc in new[] { parser, new XMLParser(""), new XMLParser(null), new XMLParser("Not Found"), new XMLParser() })
            {
                Assert.NotNull(doc.MainNode);
                Assert.Equal("", doc.MainNode.Name);
                Assert.Equal("", doc.MainNode.InnerText);
                Assert.Empty(doc.MainNode.ChildNodes);
                Assert.Null(doc.MainNode["ErrorMessage"]);
            }
        }
    }
}
