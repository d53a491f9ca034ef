namespace PuntoExe.Patterns.PXWorkWith
{
    using System;
    using Artech.Packages.Patterns.Objects;
    using PuntoExe.Patterns.PXTools.Helper;

    /// <summary>
    /// The work-with instance the template renders, as the host hands it over.
    /// </summary>
    public class PXWorkWithInstance
    {
        public PXWorkWithInstance(PatternInstance instance)
        {
            this.PatternInstace = instance;
        }

        public PatternInstance PatternInstace { get; }

        public KBModel Model
        {
            get
            {
                return this.PatternInstace.Model;
            }
        }

        public T GetElement<T>(PatternInstanceElement element)
        {
            return (T)Activator.CreateInstance(typeof(T), element);
        }
    }

    public class ActionElement
    {
        private readonly PatternInstanceElement element;

        public ActionElement(PatternInstanceElement element)
        {
            this.element = element;
        }
    }

    /// <summary>
    /// A panel whose grid carries the actions: a selection, a section or a prompt.
    /// </summary>
    public class UGridElement
    {
        private readonly PatternInstanceElement element;

        public UGridElement(PatternInstanceElement element)
        {
            this.element = element;
        }

        public Global.ObjType ObjType()
        {
            return Enum.Parse<Global.ObjType>(this.element.Type, true);
        }

        public string ObjectName()
        {
            return this.element.Name;
        }
    }
}
