namespace PuntoExe.Patterns.PXTools.Helper
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;
    using Artech.Packages.Patterns.Objects;

    /// <summary>
    /// The variables of an object: each name to the name of the object its type is based on.
    /// </summary>
    public class ObjectVariables : Dictionary<string, string>
    {
        public string ToXml(KBModel model)
        {
            return string.Join("\r\n", this.Select(v =>
                    "\t\t\t\t<variable name=\"" + v.Key + "\" type=\"" + Global.GetKBObjectType(v.Value, model) + "-" + v.Value + "\" />"));
        }
    }

    public static class Variables
    {
        public static bool DefineCustomVariables(XmlNode objectNode, string panel, ObjectVariables variables)
        {
            XmlNodeList nodes = objectNode.SelectNodes("variables/variable");
            foreach (XmlNode node in nodes)
            {
                variables[node.NodeName()] = node.AttributeValue("type");
            }
            return nodes.Count > 0;
        }
    }
}
