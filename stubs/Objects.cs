// Stand-in for the pattern host: the knowledge base and the pattern instance it hands a template.
namespace Artech.Packages.Patterns.Objects
{
    using System;
    using System.Collections.Generic;
    using System.Xml;

    public class KBObject
    {
        public KBObject(string name, Guid type)
        {
            this.Name = name;
            this.Type = type;
        }

        public string Name { get; }

        public Guid Type { get; }
    }

    public class KBModel
    {
        public List<KBObject> Objects { get; } = new List<KBObject>();

        public static KBModel Load(string path)
        {
            var document = new XmlDocument();
            document.Load(path);
            var model = new KBModel();
            foreach (XmlElement node in document.SelectNodes("/kb/object"))
            {
                model.Objects.Add(new KBObject(node.GetAttribute("name"), new Guid(node.GetAttribute("type"))));
            }
            return model;
        }
    }

    public class PatternInstance
    {
        public PatternInstance(KBModel model, PatternInstancePart part)
        {
            this.Model = model;
            this.PatternPart = part;
        }

        public KBModel Model { get; }

        public PatternInstancePart PatternPart { get; }
    }

    public class PatternInstancePart
    {
        private readonly XmlDocument document;

        public PatternInstancePart(XmlDocument document)
        {
            this.document = document;
        }

        public XmlDocument ToXmlDocument()
        {
            return (XmlDocument)this.document.Clone();
        }

        public PatternInstanceElement SelectSingleElement(string xpath)
        {
            return new PatternInstanceElement((XmlElement)this.document.SelectSingleNode(xpath));
        }
    }

    public class PatternInstanceElement
    {
        private readonly XmlElement element;

        public PatternInstanceElement(XmlElement element)
        {
            this.element = element;
        }

        public string Type
        {
            get
            {
                return this.element.Name;
            }
        }

        public string Name
        {
            get
            {
                return this.element.GetAttribute("name");
            }
        }
    }
}
