/*
 * Turns a pattern instance into XML text that describes flow-controller levels, one for each
 * multi-row action that runs once on every selected grid line. RenderCode queries an XML copy of
 * the instance's pattern part and picks out the matching action nodes. For each one it writes a
 * level with three line blocks: the first restores the caller's variables and selected rows, the
 * second loops over those rows running the action's calls, and the third runs post code and
 * returns. The wwInstance value, stored in a property table, must be set before RenderCode is
 * called. A small factory maps the template name to a new instance of this class.
 */
namespace Artech.TemplateEngine
{
    using System;
    using System.Xml;
    using Artech.TemplateEngine.Core;
    using Artech.Helper;
    using PuntoExe.Patterns.PXTools.Helper;
    using PuntoExe.Patterns.PXWorkWith;
    using PuntoExe.Patterns.PXWorkWith.Helpers;
    using Artech.Packages.Patterns.Objects;

    /// <summary>
    /// Template flagged as a main template. DirectoryName, LanguageString, Description and
    /// TargetLanguage read and write static fields, so a value set through one instance is seen by
    /// every instance.
    /// </summary>
    [Serializable()]
    public class MultiRowPXFlowController : Template, ITemplateInterface, ITemplateInfoInterface, IMainTemplateInterface
    {
        /// <summary>
        /// Property table that holds the template's inputs; every new instance starts with a table
        /// that declares only the wwInstance entry.
        /// </summary>
        protected Artech.Helper.PropertyTable m_Properties = CreatePropertiesTable();

        public MultiRowPXFlowController()
        {
        }

        /// <summary>
        /// Hard-wired to true, so this template always reports itself as the main one.
        /// </summary>
        public virtual bool IsMainTemplate
        {
            get
            {
                return true;
            }
        }

        public virtual string DirectoryName
        {
            get
            {
                return myDirectoryName;
            }
            set
            {
                myDirectoryName = value;
            }
        }

        public virtual string LanguageString
        {
            get
            {
                return myLanguageString;
            }
            set
            {
                myLanguageString = value;
            }
        }

        public virtual string Description
        {
            get
            {
                return myDescription;
            }
            set
            {
                myDescription = value;
            }
        }

        public virtual string TargetLanguage
        {
            get
            {
                return myTargetLanguage;
            }
            set
            {
                myTargetLanguage = value;
            }
        }

        /// <summary>
        /// Replacing the table also replaces the wwInstance value that RenderCode reads.
        /// </summary>
        public virtual Artech.Helper.PropertyTable PropertiesObject
        {
            get
            {
                return this.m_Properties;
            }
            set
            {
                this.m_Properties = value;
            }
        }

        /// <summary>
        /// Reads the table entry keyed "wwInstance" and casts it. RenderCode dereferences it at
        /// once, so it must be assigned before rendering.
        /// </summary>
        [System.ComponentModel.DescriptionAttribute("")]
        public virtual PuntoExe.Patterns.PXWorkWith.PXWorkWithInstance wwInstance
        {
            get
            {
                return ((PuntoExe.Patterns.PXWorkWith.PXWorkWithInstance)(this.m_Properties["wwInstance"]));
            }
            set
            {
                this.m_Properties["wwInstance"] = value;
            }
        }

        /// <summary>
        /// Throws away any values set so far, wwInstance included, by building a fresh table with
        /// the same single property spec.
        /// </summary>
        public virtual void CreateEmptyPropertiesTable()
        {
            this.m_Properties = CreatePropertiesTable();
        }

        /// <summary>
        /// The instance XML sits inside one outer CDATA section, so each nested CDATA close is
        /// written as "]]]]&gt;&lt;![CDATA[&gt;". When the outer section is read, the first part
        /// ends after "]]" and a new section supplies "&gt;", which gives back "]]&gt;". If no
        /// action qualifies, the output is still the envelope, holding an empty instance element.
        /// </summary>
        public virtual void RenderCode(System.IO.TextWriter writer)
        {
            this.Write(writer, "<Part type=\"a51ced48-7bee-0001-ab12-04e9e32123d1\">\r\n    <Data Pattern=\"");
            this.Write(writer, PuntoExe.Patterns.PXTools.Helper.Global.GXType.PXFlowController);
            this.Write(writer, "\" Version=\"102.20.1\"><![CDATA[<?xml version=\"1.0\" encoding=\"utf-16\"?>\r\n\t\t<instance>\r\n");

            // The pattern part is turned into an XmlDocument for XPath queries, and
            // XmlFix.TypeReference is applied to it before any action is selected.
            var xmlPattern = this.wwInstance.PatternInstace.PatternPart.ToXmlDocument();
            XmlFix.TypeReference( xmlPattern );
            // Only actions that allow multi-row selection and save rows by running on each line
            // qualify, and CheckActionToGenerate can still skip any of them.
            foreach( XmlNode action in xmlPattern.SelectNodes("//action[@multiRowSelection='True' and @saveRows='Execute on Each Line']") )
            {
                if ( PXFlowControllerUpdater.CheckActionToGenerate( action ) )
                {
                    // Each XML node is mapped back to its pattern element by XPath, so typed
                    // ActionElement and UGridElement wrappers can be obtained from wwInstance.
                    var actionElement = this.wwInstance.PatternInstace.PatternPart.SelectSingleElement( action.FindXPath() );
                    var actionPxElement = this.wwInstance.GetElement<ActionElement>( actionElement );

                    // The level name written below is the panel name followed by this suffix.
                    string suffix = action.ActionMultirowFlowControllerSuffix();

                    XmlNode levelNode = Global.ParentNode(action, "level");
                    // The grid that owns the action is its nearest selection ancestor, falling
                    // back to a section ancestor and then a prompt ancestor.
                    XmlNode objectNode = Global.ParentNode(action, "selection");
                    if ( objectNode == null )
                        objectNode = Global.ParentNode(action, "section");
                    if ( objectNode == null )
                        objectNode = Global.ParentNode(action, "prompt");
                    var uGridElement = this.wwInstance.PatternInstace.PatternPart.SelectSingleElement( objectNode.FindXPath() );
                    var uGrid = this.wwInstance.GetElement<UGridElement>(uGridElement);
                    Global.ObjType objType = uGrid.ObjType();

                    string objectName = uGrid.ObjectName();
                    // The panel name is built from the grid's object name and type with an empty
                    // first argument. It is reused for the level name, the restore call, the Udp
                    // lookup and both row SDT types.
                    string panel = Global.PanelName( "", objectName, objType );

                    var layout = objectNode.SelectSingleNode( "layouts/layout[@platform='Web']" );
                    XmlFix.AttributesToGridRow( objectNode, layout );

                    this.Write(writer, "\t\t  ");
                    this.Write(writer, "<level name=\"");
                    this.Write(writer, panel + suffix );
                    this.Write(writer, "\">\r\n\t\t\t<blocksLevels>\r\n\t\t\t  <blocksLevel>\r\n\t\t\t\t<linesBlock lineFrom=\"1\">\r\n\t\t\t\t  <m" +
                            "ainCode><![CDATA[// Restore Caller Variables.\r\n");

                    // One variable collection feeds both the restore code here and the variables
                    // list at the end of the level, so every restored variable is also declared.
                    var objVariables = new ObjectVariables();

                    bool hasCustom = Variables.DefineCustomVariables( objectNode, panel, objVariables );
                    // The panel name is passed wrapped in double quotes, so the restore code
                    // receives it as a string literal.
                    this.Write(writer, PuntoExe.Patterns.PXTools.Helper.Global.RestoreVariablesCode(objVariables, "\"" + panel + "\"" /* <toRunPanelName>*/, this.wwInstance.Model) + "\r\n");

                    // Line block 1 runs the optional multi-row previous code before anything else
                    // in the level.
                    if ( action.AttributeValue("multiRowPreviousCode" /*dktname*/) != string.Empty )
                    {
                        this.Write(writer, "// MultiRow Previous Code\r\n" );
                        this.Write(writer, action.AttributeValue("multiRowPreviousCode") );
                        this.Write(writer, "\r\n\r\n");
                    }
                    this.Write(writer, "&SelectedRowsString = PPEXE_DeSUV02.Udp('");
                    this.Write(writer, panel);
                    this.Write(writer, "' ,\'SelectedRows\')\r\n&SelectedRows.FromXML(&SelectedRowsString) \r\n&SelectedRo" +
                            "wsString.SetEmpty()\r\n\r\nControllerGotoLine 2]]]]><![CDATA[></mainCode>\r\n\t\t\t\t</linesB" +
                            "lock>\r\n\t\t\t\t<linesBlock lineFrom=\"2\">\r\n\t\t\t\t  <iterationCode iterationLineNext=\"" +
                            "4\"><![CDATA[For &GridRow in &SelectedRows\r\n");
                    this.Write(writer, "\tLoad\r\n");
                    this.Write(writer, "EndFor]]]]><![CDATA[></iterationCode>\r\n\t\t\t\t  <mainCode><![CDATA[");

                    // When executeCondition is non-empty, it wraps all per-row code in If ...
                    // EndIf; the EndIf is written after the calls.
                    string executeCondition = action.AttributeValue("executeCondition");
                    if ( executeCondition != string.Empty )
                    {
                        this.Write(writer, "If ");
                        this.Write(writer, executeCondition );
                        this.Write(writer, "\r\n");
                    }

                    string actionPreviousCode = action.AttributeValue("actionPreviousCode");
                    if ( actionPreviousCode != string.Empty )
                    {
                        this.Write(writer, "\t");
                        this.Write(writer, "// Action Previous Code\r\n");
                        this.Write(writer, TextFunctions.Indent(actionPreviousCode, 1) );
                        this.Write(writer, "\r\n\r\n");
                    }

                    // With conditional calls, each call becomes a branch of a Do Case. With none,
                    // every row simply performs the Link controller action, which is declared
                    // further down from the action's own gxObject and parameters.
                    XmlNodeList calls = action.SelectNodes("actionConditionalCalls/actionConditionalCall");
                    if ( calls.Count > 0 )
                    {
                        this.Write(writer, "\t");
                        this.Write(writer, "Do Case\r\n");

                        // i counts every call position, not just links, so action names line up
                        // with the actions list. For calls Subroutine then Link, the link is
                        // "ControllerAction Condition2" here and <action name="Condition2"> below.
                        int i = 1;
                        foreach( XmlNode call in calls )
                        {
                            string condition = call.AttributeValue("condition");
                            // A condition equal to "otherwise" in any letter case becomes the
                            // Otherwise branch instead of a Case.
                            if ( condition.ToLower()!="otherwise" ) {
                                this.Write(writer, "\t   ");
                                this.Write(writer, "Case ");
                                this.Write(writer, condition);
                                this.Write(writer, "\r\n");
                            } else {
                                this.Write(writer, "\t");
                                this.Write(writer, "Otherwise\r\n");
                            }

                            string ifPreviousCode = call.AttributeValue("previousCode");
                            if ( ifPreviousCode != string.Empty ) {
                                this.Write(writer, "\t        ");
                                this.Write(writer, "// Condition Previous Code\r\n");
                                this.Write(writer, Global.Indent(ifPreviousCode, 1, 8));
                                this.Write(writer, "\r\n");
                            }
                            // commandString is used only by the Subroutine, Call and Submit
                            // branches; link types refer to a named controller action instead. A
                            // callType outside the four cases gets just its Case line and optional
                            // previous code.
                            string commandString = call.AttributeValue("callType").LinkString(call.AttributeValue("gxObject").RemoveGuid(),call.AttributeValue("externalObject"),call.AttributeValue("subroutine"),call.AttributeValue("event"),call.CommaList("parameters/parameter",""));

                            switch( call.AttributeValue("callType") )
                            {
                                case "Link":
                                case "External Link":
                                    this.Write(writer, "\t        ");
                                    this.Write(writer, "ControllerAction Condition");
                                    this.Write(writer, i);
                                    this.Write(writer, " \r\n");
                                    break;
                                case "Subroutine":
                                    this.Write(writer, "\t        ");
                                    this.Write(writer, "Do \'");
                                    this.Write(writer, commandString);
                                    this.Write(writer, "\'\r\n");
                                    break;
                                case "Call":
                                    this.Write(writer, "\t        ");
                                    this.Write(writer, "call(");
                                    this.Write(writer, commandString);
                                    this.Write(writer, ")\r\n");
                                    break;
                                case "Submit":
                                    this.Write(writer, "\t        ");
                                    this.Write(writer, "submit(");
                                    this.Write(writer, commandString);
                                    this.Write(writer, ")\r\n");
                                    break;
                            }
                            i++;
                        }
                        this.Write(writer, "\t");
                        this.Write(writer, "EndCase\r\n");
                    }
                    else
                    {
                        // Default per-row step when the action has no conditional calls; it
                        // matches the action named "Link" declared below.
                        this.Write(writer, "\t");
                        this.Write(writer, "ControllerAction Link \r\n");
                    }

                    // Closes the If opened for executeCondition, after every per-row statement.
                    if ( executeCondition != string.Empty )
                    {
                        this.Write(writer, "EndIf\r\n");
                    }
                    this.Write(writer, "]]]]><![CDATA[></mainCode>\r\n\t\t\t\t  <actions>\r\n");

                    // Only Link and External Link calls get an action declaration. Each has
                    // nextLine 2 so control goes back to the row loop, a gxObject written as the
                    // object's type, a dash and its name, and its parameters copied verbatim as
                    // XML.
                    if ( calls.Count > 0 )
                    {
                        int i = 1;
                        foreach( XmlNode call in calls )
                        {
                            string gxObject = call.AttributeValue("gxObject");
                            string callType = call.AttributeValue("callType");
                            if ( callType == "Link" || callType=="External Link" )
                            {
                                this.Write(writer, "\t\t\t\t\t");
                                this.Write(writer, "<action name=\"Condition");
                                this.Write(writer, i);
                                this.Write(writer, "\" nextLine=\"2\" callType=\"");
                                this.Write(writer, callType);
                                this.Write(writer, "\" gxObject=\"");
                                this.Write(writer, Global.GetKBObjectType(gxObject, this.wwInstance.Model).ToString());
                                this.Write(writer, "-");
                                this.Write(writer, gxObject);
                                this.Write(writer, "\" target=\"Self\">\r\n");

                                XmlNode parameters = call.SelectSingleNode("parameters");
                                if ( parameters!=null )
                                {
                                    this.Write(writer, parameters.OuterXml);
                                    this.Write(writer, "\r\n");
                                }
                                this.Write(writer, "\t\t\t\t\t");
                                this.Write(writer, "</action>\r\n");
                            }
                            i++;
                        }
                    }
                    else
                    {
                        // No conditional calls: a single Link action is declared from the action
                        // node itself, matching "ControllerAction Link" in the main code.
                        string gxObject = action.AttributeValue("gxObject");
                        this.Write(writer, "\t\t\t\t\t");
                        this.Write(writer, "<action name=\"Link\" nextLine=\"2\" callType=\"Link\" gxObject=\"");
                        this.Write(writer, Global.GetKBObjectType(gxObject, this.wwInstance.Model).ToString());
                        this.Write(writer, "-");
                        this.Write(writer, gxObject);
                        this.Write(writer, "\" target=\"Self\">\r\n");

                        XmlNode parameters = action.SelectSingleNode("parameters");
                        if ( parameters!=null )
                        {
                            this.Write(writer, parameters.OuterXml);
                            this.Write(writer, "\r\n");
                        }
                        this.Write(writer, "\t\t\t\t\t");
                        this.Write(writer, "</action>\r\n");
                    }
                    this.Write(writer, "\t\t\t\t  ");
                    // Line block 4 runs after the loop ends: optional multi-row post code, then
                    // ControllerReturn.
                    this.Write(writer, "</actions>\r\n\t\t\t\t</linesBlock>\r\n\t\t\t\t<linesBlock lineFrom=\"4\">\r\n\t\t\t\t  <mai" +
                            "nCode><![CDATA[\r\n");

                    if ( action.AttributeValue("multiRowPostCode" /*dktname*/) != string.Empty )
                    {
                        this.Write(writer, "// MultiRow Post Code\r\n" );
                        this.Write(writer, action.AttributeValue("multiRowPostCode") );
                        this.Write(writer, "\r\n\r\n");
                    }
                    this.Write(writer, "ControllerReturn]]]]><![CDATA[></mainCode>\r\n\t\t\t\t</linesBlock>\r\n\t\t\t  </block" +
                            "sLevel>\r\n\t\t\t</blocksLevels>\r\n");

                    // Subroutine
                    bool openCodeTag = true;
                    // Copies only the grid's Subroutine codes whose name appears as a literal in
                    // the multi-row previous, action previous or multi-row post code. Nested CDATA
                    // closes inside them are split in the same way as the rest of the output.
                    foreach( XmlNode codeNode in objectNode.SelectNodes("codes/code[@type='Subroutine']") )
                    {
                        string name = codeNode.NodeName();

                        if (	CommandCode.CheckLiteralExistance(action.AttributeValue("multiRowPreviousCode" /*dktname*/), name) ||
                                CommandCode.CheckLiteralExistance(action.AttributeValue("actionPreviousCode" /*dktname*/), name) ||
                                CommandCode.CheckLiteralExistance(action.AttributeValue("multiRowPostCode" /*dktname*/), name) )
                        {
                            // openCodeTag makes sure <codes> is written once, before the first
                            // copied subroutine.
                            if ( openCodeTag )
                            {
                                this.Write(writer, "\t\t\t");
                                this.Write(writer, "<codes>\r\n");
                            }
                            this.Write(writer, codeNode.OuterXml.Replace("]]>", "]]]]><![CDATA[>"));
                            this.Write(writer, "\r\n");
                            openCodeTag = false;
                        }
                    }
                    // The codes element is closed only if at least one subroutine was copied;
                    // otherwise no codes element appears at all.
                    if ( !openCodeTag )
                    {
                        this.Write(writer, "\t\t\t");
                        this.Write(writer, "</codes>\r\n");
                    }

                    this.Write(writer, "\t\t\t");
                    // Declares the three variables the level blocks use: the serialized string
                    // with a MaxMem domain, plus the row collection and row item, whose SDT types
                    // are derived from the panel name. The custom variables follow after them.
                    this.Write(writer, "<variables>\r\n\t\t\t\t<variable name=\"SelectedRowsString\" domain=\"");
                    this.Write(writer, PuntoExe.Patterns.PXTools.Helper.Global.GXType.Domain);
                    this.Write(writer, "-MaxMem\" />\r\n\t\t\t\t<variable name=\"SelectedRows\" SDT=\"");
                    this.Write(writer, PuntoExe.Patterns.PXWorkWith.Helpers.GlobalWW.SDTType(panel));
                    this.Write(writer, "\" />\r\n\t\t\t\t<variable name=\"GridRow\" SDT=\"");
                    this.Write(writer, PuntoExe.Patterns.PXWorkWith.Helpers.GlobalWW.SDTItemType(panel));
                    this.Write(writer, "\" />\r\n");
                    this.Write(writer, objVariables.ToXml(this.wwInstance.Model));
                    this.Write(writer, "\r\n\t\t\t");
                    this.Write(writer, "</variables>\r\n\t\t  </level>\r\n");
                }
            }
            // After the last level, closes the instance, the outer CDATA section and the Part
            // envelope.
            this.Write(writer, "\t\t");
            this.Write(writer, "</instance>]]>\r\n\t</Data>\r\n    <Properties />\r\n</Part>\r\n");
        }

        /// <summary>
        /// Empty body; this template holds nothing to release.
        /// </summary>
        public virtual void DisposeDomain()
        {
        }

        /// <summary>
        /// Builds a table that declares wwInstance as its only property, typed as
        /// PXWorkWithInstance.
        /// </summary>
        private static Artech.Helper.PropertyTable CreatePropertiesTable()
        {
            Artech.Helper.PropertyTable table = new Artech.Helper.PropertyTable();
            Artech.Helper.PropertySpec wwInstanceProp = new Artech.Helper.PropertySpec("wwInstance", typeof(PuntoExe.Patterns.PXWorkWith.PXWorkWithInstance), "", "");
            table.Properties.Add(wwInstanceProp);
            return table;
        }
        private static string myDirectoryName = "P:\\Patterns\\PuntoExe\\5.0\\for XTilo\\DktCompiler\\PXWorkWith\\";
        public static string myLanguageString = "C#";
        public static string myDescription = "Levels for Smart Device";
        public static string myTargetLanguage = "GX";
    }
}

namespace Artech.TemplateEngine
{
	using System;
	using Artech.TemplateEngine.Core;
	
	/// <summary>
	/// Static-only factory; the private constructor blocks instantiation.
	/// </summary>
	[Serializable()]
	public class TemplatesClassesFactory {
		private TemplatesClassesFactory() {}
		
		/// <summary>
		/// Only an exact, case-sensitive match on "MultiRowPXFlowController" returns a new
		/// template; any other name, null included, returns null.
		/// </summary>
		public static Template GetTemplateInstance( string templateName )
		{
			if( templateName == "MultiRowPXFlowController" )
			{
				return new MultiRowPXFlowController();
			}return null;
		}
	}
}
