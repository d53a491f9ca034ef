/*
 * Builds names and runs checks used when writing flow-controller levels: the SDT type reference
 * for a panel and its item, whether an action has anything to run, and the suffix that names a
 * multi-row action's level.
 */
namespace PuntoExe.Patterns.PXWorkWith.Helpers
{
    using System.Xml;
    using PuntoExe.Patterns.PXTools.Helper;

    public static class GlobalWW
    {
        public static string SDTType(string panel)
        {
            // A panel named WWCustomerSelection gives "<SDT guid>-WWCustomerSelectionSDT", and its
            // item type appends ".WWCustomerSelectionSDTItem".
            return Global.GXType.SDT + "-" + panel + "SDT";
        }

        public static string SDTItemType(string panel)
        {
            return SDTType(panel) + "." + panel + "SDTItem";
        }
    }

    public static class PXFlowControllerUpdater
    {
        /// <summary>
        /// True when the action has something to run: an object, or conditional calls.
        /// </summary>
        public static bool CheckActionToGenerate(XmlNode action)
        {
            // An action with neither an object nor any conditional call has nothing to run and
            // gets no level.
            return action.AttributeValue("gxObject") != string.Empty ||
                    action.SelectNodes("actionConditionalCalls/actionConditionalCall").Count > 0;
        }
    }

    public static class ActionExtensions
    {
        public static string ActionMultirowFlowControllerSuffix(this XmlNode action)
        {
            // An action named Delete gives "_Delete", which follows the panel name, as in
            // WWCustomerSelection_Delete.
            return "_" + action.NodeName();
        }
    }
}
