namespace Example
{
    using System;
    using System.Xml;
    using Artech.Packages.Patterns.Objects;
    using Artech.TemplateEngine;
    using Artech.TemplateEngine.Core;
    using PuntoExe.Patterns.PXWorkWith;

    /// <summary>
    /// Does the pattern host's part: loads a knowledge base and a work-with instance, picks the
    /// template by name and renders its Part to standard output.
    /// Usage: Example &lt;template name&gt; &lt;instance.xml&gt; &lt;kb.xml&gt;
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            var template = TemplatesClassesFactory.GetTemplateInstance(args[0]) as ITemplateInterface;
            if (template == null)
            {
                Console.Error.WriteLine("No template named " + args[0] + ".");
                return 1;
            }
            var document = new XmlDocument();
            document.Load(args[1]);
            var instance = new PatternInstance(KBModel.Load(args[2]), new PatternInstancePart(document));
            template.PropertiesObject["wwInstance"] = new PXWorkWithInstance(instance);
            template.RenderCode(Console.Out);
            return 0;
        }
    }
}
