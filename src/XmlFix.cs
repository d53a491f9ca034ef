namespace PuntoExe.Patterns.PXTools.Helper
{
    using System.Text.RegularExpressions;
    using System.Xml;

    public static class XmlFix
    {
        /// <summary>
        /// Every gxObject reference loses the type guid it was stored with, so that the type can
        /// be taken from the knowledge base when it is written again.
        /// </summary>
        public static void TypeReference(XmlDocument document)
        {
            foreach (XmlAttribute attribute in document.SelectNodes("//@gxObject"))
            {
                attribute.Value = attribute.Value.RemoveGuid();
            }
        }

        /// <summary>
        /// Each attribute of the grid layout, used by name in the object's actions, becomes a
        /// member of the current row. A name already after "&amp;", "." or a letter is left
        /// alone, so a second call changes nothing.
        /// </summary>
        public static void AttributesToGridRow(XmlNode objectNode, XmlNode layout)
        {
            if (layout == null)
            {
                return;
            }
            foreach (XmlNode attribute in layout.SelectNodes(".//attribute"))
            {
                string name = attribute.NodeName();
                var use = new Regex(@"(?<![&.])\b" + Regex.Escape(name) + @"\b");
                foreach (XmlAttribute value in objectNode.SelectNodes("actions//@*"))
                {
                    value.Value = use.Replace(value.Value, m => "&GridRow." + name);
                }
            }
        }
    }
}
