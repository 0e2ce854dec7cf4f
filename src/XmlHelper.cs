/*
 * Stores each setting as a child element whose inner text holds the value. The loaders look up the
 * child with SelectSingleNode, so the name is an XPath expression. They return the given default
 * when the child is missing or, for bool and int, when its text does not parse. Each saver call
 * appends a new element.
 */
using System.Xml;

namespace GATTTerm
{
    /// <summary>
    /// Reads and writes a value as the text of a child element of the given name.
    /// </summary>
    class XmlHelper
    {
        public static string LoadText(XmlNode node, string name, string def)
        {
            XmlNode child = node.SelectSingleNode(name);
            if (child == null)
            {
                return (def);
            }
            return (child.InnerText);
        }

        public static bool LoadBool(XmlNode node, string name, bool def)
        {
            bool val;
            // A missing child gives the empty string, which fails to parse, so def is returned.
            // Text such as "yes" also gives def, while "True" or "false" parse regardless of case.
            if (bool.TryParse(LoadText(node, name, ""), out val))
            {
                return (val);
            }
            return (def);
        }

        public static int LoadInt(XmlNode node, string name, int def)
        {
            int val;
            if (int.TryParse(LoadText(node, name, ""), out val))
            {
                return (val);
            }
            return (def);
        }

        public static void SaveText(XmlDocument doc, XmlNode parent, string name, string value)
        {
            // An existing child of the same name is not replaced. Saving twice leaves two
            // elements, and LoadText then reads the first.
            XmlElement elm = doc.CreateElement(name);
            elm.InnerText = value;
            parent.AppendChild(elm);
        }

        public static void SaveBool(XmlDocument doc, XmlNode parent, string name, bool value)
        {
            // bool.ToString writes "True" or "False", which LoadBool reads back.
            SaveText(doc, parent, name, value.ToString());
        }

        public static void SaveInt(XmlDocument doc, XmlNode parent, string name, int value)
        {
            SaveText(doc, parent, name, value.ToString());
        }
    }
}
