// Stand-in for the pattern host: the base class and the roles of a compiled template.
namespace Artech.TemplateEngine.Core
{
    using System;
    using System.IO;
    using Artech.Helper;

    [Serializable()]
    public abstract class Template
    {
        protected void Write(TextWriter writer, object value)
        {
            writer.Write(value);
        }
    }

    public interface ITemplateInterface
    {
        PropertyTable PropertiesObject { get; set; }

        void CreateEmptyPropertiesTable();

        void RenderCode(TextWriter writer);

        void DisposeDomain();
    }

    public interface ITemplateInfoInterface
    {
        string DirectoryName { get; set; }

        string LanguageString { get; set; }

        string Description { get; set; }

        string TargetLanguage { get; set; }
    }

    public interface IMainTemplateInterface
    {
        bool IsMainTemplate { get; }
    }
}
