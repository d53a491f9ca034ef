/*
 * Small XML and string helpers: reading attributes as strings that are empty rather than null,
 * building an indexed absolute path to an element, joining the names of selected nodes, stripping
 * a leading type guid from an object reference and turning a call type and its parts into call
 * text.
 */
namespace PuntoExe.Patterns.PXTools.Helper
{
    using System;
    using System.Linq;
    using System.Xml;

    public static class XmlNodeExtensions
    {
        public static string AttributeValue(this XmlNode node, string name)
        {
            // Text and comment nodes have no Attributes collection, so a missing collection and a
            // missing attribute both give an empty string, never null, and callers compare against
            // string.Empty.
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[name];
            return attribute == null ? string.Empty : attribute.Value;
        }

        public static string NodeName(this XmlNode node)
        {
            return node.AttributeValue("name");
        }

        /// <summary>
        /// The absolute path of the element, with its position among same-named siblings at each
        /// step, so that another copy of the document finds the same element.
        /// </summary>
        public static string FindXPath(this XmlNode node)
        {
            string path = string.Empty;
            // The walk climbs while the node is an element, so it stops at the document node and
            // the path starts at the root element; an attribute node is not an element and gives
            // an empty path.
            for (; node is XmlElement; node = node.ParentNode)
            {
                int position = 1;
                for (XmlNode sibling = node.PreviousSibling; sibling != null; sibling = sibling.PreviousSibling)
                {
                    // Only earlier siblings with the same name count, and XPath positions start at
                    // 1, so an element with two same-named siblings before it gets [3].
                    if (sibling.Name == node.Name)
                    {
                        position++;
                    }
                }
                // Each step is put in front of what was built so far, so the path reads from the
                // root down, as in /instance[1]/level[2]/action[1].
                path = "/" + node.Name + "[" + position + "]" + path;
            }
            return path;
        }

        public static string CommaList(this XmlNode node, string xpath, string prefix)
        {
            // Each selected node adds the prefix plus its name attribute, a node without a name
            // adds the prefix alone, and no matches give an empty string.
            return string.Join(", ", node.SelectNodes(xpath).Cast<XmlNode>().Select(n => prefix + n.NodeName()));
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Drops a leading "&lt;guid&gt;-" from an object reference.
        /// </summary>
        public static string RemoveGuid(this string reference)
        {
            // The guid must be in its 36-character dashed form and be followed by '-':
            // "<guid>-ViewCustomer" gives "ViewCustomer", while a shorter string or a prefix that
            // does not parse comes back unchanged.
            if (reference.Length > 36 && reference[36] == '-' && Guid.TryParse(reference.Substring(0, 36), out _))
            {
                return reference.Substring(37);
            }
            return reference;
        }

        public static string LinkString(this string callType, string gxObject, string externalObject, string subroutine, string eventName, string parameters)
        {
            switch (callType)
            {
                case "Subroutine":
                    return subroutine;
                case "Call":
                case "Submit":
                    // With no parameters only the object name is written; otherwise they follow
                    // after a comma, as in "DeleteCustomer, &Id".
                    return parameters == string.Empty ? gxObject : gxObject + ", " + parameters;
                case "Link":
                    return gxObject + ".Link(" + parameters + ")";
                case "External Link":
                    return "Link(" + externalObject + ")";
                // Any other call type, including an empty one, falls back to the event name.
                default:
                    return eventName;
            }
        }
    }
}
