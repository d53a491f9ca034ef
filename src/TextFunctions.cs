namespace PuntoExe.Patterns.PXTools.Helper
{
    using System;

    public static class TextFunctions
    {
        public static string Indent(string text, int tabs)
        {
            return Global.Indent(text, tabs, 0);
        }
    }

    public static class CommandCode
    {
        /// <summary>
        /// True when the code holds the name as a quoted literal, as in "Do 'Name'".
        /// </summary>
        public static bool CheckLiteralExistance(string code, string name)
        {
            return code.IndexOf("'" + name + "'", StringComparison.OrdinalIgnoreCase) >= 0 ||
                    code.IndexOf("\"" + name + "\"", StringComparison.OrdinalIgnoreCase) >= 0;
        }
    }
}
