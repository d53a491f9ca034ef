/*
 * Checks the multi-row flow-controller template end to end. The factory picks it by name, it
 * receives the sample instance and knowledge base from the example folder through the "wwInstance"
 * property, and it renders a Part that is parsed back. The levels sit as XML text inside the
 * Part's Data element, so the render tests load that text a second time before querying it. Each
 * helper renders anew, so tests share no rendered output; only the Description test changes shared
 * state, and it puts the old value back.
 */
namespace Tests
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using Artech.Packages.Patterns.Objects;
    using Artech.TemplateEngine;
    using Artech.TemplateEngine.Core;
    using PuntoExe.Patterns.PXTools.Helper;
    using PuntoExe.Patterns.PXWorkWith;
    using Xunit;

    /// <summary>
    /// The template as the host joins it: picked from the factory, handed the sample instance
    /// through its property table, then rendered.
    /// </summary>
    public class TemplateTests
    {
        /// <summary>
        /// Both sample files are read from the test output folder, so they must be copied there, or
        /// Load throws.
        /// </summary>
        private static PXWorkWithInstance SampleInstance()
        {
            var document = new XmlDocument();
            document.Load(Path.Combine(AppContext.BaseDirectory, "example", "instance.xml"));
            var model = KBModel.Load(Path.Combine(AppContext.BaseDirectory, "example", "kb.xml"));
            return new PXWorkWithInstance(new PatternInstance(model, new PatternInstancePart(document)));
        }

        private static XmlDocument RenderPart()
        {
            // The cast matches how the host sees a template, as a role interface rather than as
            // its concrete class.
            var template = (ITemplateInterface)TemplatesClassesFactory.GetTemplateInstance("MultiRowPXFlowController");
            template.PropertiesObject["wwInstance"] = SampleInstance();
            var writer = new StringWriter();
            template.RenderCode(writer);
            var part = new XmlDocument();
            // The rendered Part must be well-formed XML, because LoadXml throws otherwise.
            part.LoadXml(writer.ToString());
            return part;
        }

        /// <summary>
        /// The rendered levels: the instance that the Part's Data holds.
        /// </summary>
        private static XmlNode Levels()
        {
            var levels = new XmlDocument();
            // Data carries the levels as text, so its InnerText is parsed as a separate document.
            levels.LoadXml(RenderPart().SelectSingleNode("/Part/Data").InnerText);
            return levels.DocumentElement;
        }

        private static string[] Values(XmlNode node, string xpath)
        {
            // Attribute nodes give their Value, while elements have a null Value and give their
            // InnerText, so one helper reads both kinds.
            return node.SelectNodes(xpath).Cast<XmlNode>().Select(n => n.Value ?? n.InnerText).ToArray();
        }

        [Fact]
        public void FactoryGivesTheTemplateByItsNameOnly()
        {
            Assert.IsType<MultiRowPXFlowController>(TemplatesClassesFactory.GetTemplateInstance("MultiRowPXFlowController"));
            // An unknown name gives null rather than an exception, which is what lets Program
            // report a missing template.
            Assert.Null(TemplatesClassesFactory.GetTemplateInstance("NoSuchTemplate"));
        }

        [Fact]
        public void PropertyTableHandsOnTheInstanceAndAnEmptyTableDropsIt()
        {
            var template = (MultiRowPXFlowController)TemplatesClassesFactory.GetTemplateInstance("MultiRowPXFlowController");
            PXWorkWithInstance instance = SampleInstance();
            template.PropertiesObject["wwInstance"] = instance;
            Assert.Same(instance, template.wwInstance);
            // Replacing the table drops the stored value, so the property read through the new
            // table becomes null.
            template.CreateEmptyPropertiesTable();
            Assert.Null(template.wwInstance);
        }

        [Fact]
        public void DescriptionIsSharedByAllInstances()
        {
            var first = new MultiRowPXFlowController();
            var second = new MultiRowPXFlowController();
            Assert.True(first.IsMainTemplate);
            string before = first.Description;
            // Description is shared by every instance, so the old value is restored in finally
            // whatever the assert does, keeping other tests unaffected.
            try
            {
                first.Description = "Changed";
                Assert.Equal("Changed", second.Description);
            }
            finally
            {
                first.Description = before;
            }
        }

        [Fact]
        public void RenderWritesOneLevelPerMultiRowActionThatHasSomethingToRun()
        {
            // The single-row Edit and the Mark with nothing to run get no level.
            Assert.Equal(Global.GXType.PXFlowController.ToString(), RenderPart().SelectSingleNode("/Part/Data/@Pattern").Value);
            // Each level name joins the owning panel's name with the action's suffix, and the
            // names come in instance order.
            Assert.Equal(
                new[] { "WWCustomerSelection_Delete", "WWCustomerSelection_Export", "InvoiceLinesSection_Approve", "ProductPrompt_Pick" },
                Values(Levels(), "level/@name"));
        }

        [Fact]
        public void DoCaseCountsEveryCallAndPairsLinksWithTheirActions()
        {
            // Block 1 restores the caller's variables, so block 2 is the first one that holds the
            // action's own code.
            XmlNode lines = Levels().SelectSingleNode("level[@name='WWCustomerSelection_Delete']//linesBlock[@lineFrom='2']");
            Assert.Equal(
                "If &GridRow.CustomerId <> 0\r\n\t// Action Previous Code\r\n\tDo 'Prepare'\r\n\t&Count += 1\r\n\r\n\tDo Case\r\n" +
                "\t   Case &Mode = 'Check'\r\n\t        // Condition Previous Code\r\n\t        &Checked = true\r\n\t        Do 'Prepare'\r\n" +
                "\t   Case &Mode = 'View'\r\n\t        ControllerAction Condition2 \r\n" +
                "\t   Case &Mode = 'Web'\r\n\t        ControllerAction Condition3 \r\n" +
                "\t   Case &Mode = 'Run'\r\n\t        call(DeleteCustomer, &GridRow.CustomerId, &GridRow.CustomerName)\r\n" +
                "\tOtherwise\r\n\t        submit(ExportCustomers)\r\n\tEndCase\r\nEndIf\r\n",
                lines.SelectSingleNode("mainCode").InnerText);
            // Only the conditions written as ControllerAction lines get an action element, which
            // pairs them with Condition2 and Condition3, while call and submit are written inline
            // in their branches.
            Assert.Equal(new[] { "Condition2", "Condition3" }, Values(lines, "actions/action/@name"));
        }

        [Fact]
        public void ConditionAndCodesAreWrittenOnlyWhenSet()
        {
            XmlNode levels = Levels();
            string delete = levels.SelectSingleNode("level[@name='WWCustomerSelection_Delete']").InnerText;
            // The header comments and the code appear only where previous or post code is set;
            // Export sets neither, so no MultiRow text appears in it.
            Assert.Contains("// MultiRow Previous Code\r\n&Count = 0\r\n\r\n&SelectedRowsString", delete);
            Assert.Contains("// MultiRow Post Code\r\nmsg(&Count)\r\n\r\nControllerReturn", delete);
            XmlNode export = levels.SelectSingleNode("level[@name='WWCustomerSelection_Export']");
            // Apart from the restore block, Export has just its controller action and the closing
            // return.
            Assert.Equal(new[] { "\tControllerAction Link \r\n", "\r\nControllerReturn" }, Values(export, ".//linesBlock[@lineFrom!='1']/mainCode"));
            Assert.DoesNotContain("MultiRow", export.InnerText);
        }

        [Fact]
        public void SubroutineIsCopiedWithItsCDataOnlyWhenItsNameIsInTheCode()
        {
            XmlNode levels = Levels();
            // Prepare is named in Delete's code and is copied with its own \n line breaks, whereas
            // Export's code names no subroutine, so Export gets no codes element at all.
            Assert.Equal(new[] { "Sub 'Prepare'\n\t&Checked = false\nEndSub" }, Values(levels, "level[@name='WWCustomerSelection_Delete']/codes/code"));
            Assert.Null(levels.SelectSingleNode("level[@name='WWCustomerSelection_Export']/codes"));
        }

        /// <summary>
        /// Names that already follow '&amp;' or '.' are not matched again, which is why Export's
        /// parameter, changed by both calls, still reads &amp;GridRow.CustomerId once, while the
        /// InvoiceId parameter is left as written.
        /// </summary>
        [Fact]
        public void GridAttributesBecomeRowMembersOnceAndOnlyWithAWebLayout()
        {
            // Export is the second action on its panel, so its parameters are changed by both calls.
            Assert.Equal(new[] { "&GridRow.CustomerId", "&GridRow.CustomerId", "InvoiceId" }, Values(Levels(), "level//action/parameters/parameter/@name"));
        }

        [Fact]
        public void ReferencesAndVariablesTakeTheirTypeFromTheKnowledgeBase()
        {
            // The gxObject guid written back comes from the knowledge-base entry for the object's
            // name, because the guid the instance stored is removed first.
            XmlNode level = Levels().SelectSingleNode("level[@name='WWCustomerSelection_Delete']");
            // The instance stored ViewCustomer with an older type guid.
            Assert.Equal("1cb78bf3-42ab-4425-b61e-3cf56633f42d-ViewCustomer", level.SelectSingleNode(".//action[@name='Condition2']/@gxObject").Value);
            // Filter is an SDT and is read back through FromXML, while Mode is assigned directly,
            // and the panel name is passed quoted.
            Assert.StartsWith(
                "// Restore Caller Variables.\r\n&Mode = PPEXE_DeSUV02.Udp(\"WWCustomerSelection\", 'Mode')\r\n" +
                "&Filter.FromXML(PPEXE_DeSUV02.Udp(\"WWCustomerSelection\", 'Filter'))\r\n",
                level.SelectSingleNode(".//linesBlock[@lineFrom='1']/mainCode").InnerText);
            // The XPath union yields nodes in document order: SelectedRows is typed by its panel's
            // SDT, and Mode and Filter by the objects the knowledge base gives for their types.
            Assert.Equal(
                new[] { Global.GXType.SDT + "-WWCustomerSelectionSDT", Global.GXType.Domain + "-Mode", Global.GXType.SDT + "-CustomerFilter" },
                Values(level, "variables/variable[@name='SelectedRows']/@SDT | variables/variable/@type"));
        }
    }
}
