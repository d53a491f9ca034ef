namespace PuntoExe.Patterns.PXTools.Helper
{
    using System;
    using System.Linq;
    using System.Xml;
    using Artech.Packages.Patterns.Objects;

    public static class Global
    {
        /// <summary>
        /// Type ids of the objects the template writes references to, as "&lt;type guid&gt;-&lt;name&gt;".
        /// </summary>
        public static class GXType
        {
            public static readonly Guid PXFlowController = new Guid("01ca0201-2f5a-44f8-baf4-3c87306525b6");
            public static readonly Guid Domain = new Guid("6ceb8fe0-3b92-425e-8992-0a5f47d1177c");
            public static readonly Guid SDT = new Guid("5b58b972-874b-4613-a901-bf6e670055e0");
        }

        /// <summary>
        /// The kinds of panel that own a grid of actions.
        /// </summary>
        public enum ObjType
        {
            Selection,
            Section,
            Prompt
        }

        public static XmlNode ParentNode(XmlNode node, string name)
        {
            for (XmlNode parent = node.ParentNode; parent != null; parent = parent.ParentNode)
            {
                if (parent.Name == name)
                {
                    return parent;
                }
            }
            return null;
        }

        public static string PanelName(string prefix, string objectName, ObjType type)
        {
            return prefix + objectName + type.ToString();
        }

        public static Guid GetKBObjectType(string name, KBModel model)
        {
            KBObject kbObject = model.Objects.FirstOrDefault(o => string.Equals(o.Name, name, StringComparison.OrdinalIgnoreCase));
            return kbObject == null ? Guid.Empty : kbObject.Type;
        }

        /// <summary>
        /// A line per variable reading it back from what the caller stored for the panel: SDTs
        /// through FromXML, any other type by assignment.
        /// </summary>
        public static string RestoreVariablesCode(ObjectVariables variables, string toRunPanelName, KBModel model)
        {
            return string.Join("\r\n", variables.Select(v =>
            {
                string stored = "PPEXE_DeSUV02.Udp(" + toRunPanelName + ", '" + v.Key + "')";
                return GetKBObjectType(v.Value, model) == GXType.SDT ? "&" + v.Key + ".FromXML(" + stored + ")" : "&" + v.Key + " = " + stored;
            }));
        }

        public static string Indent(string text, int tabs, int spaces)
        {
            string prefix = new string('\t', tabs) + new string(' ', spaces);
            return prefix + text.Replace("\n", "\n" + prefix);
        }
    }
}
