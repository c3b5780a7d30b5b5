using System.Text.RegularExpressions;

namespace FenleTia
{
    public class SyteriaXml
    {
        /// <summary>
        /// The body of an HTTP reply (what follows the first blank line), its markup taken out and
        /// trimmed. Text with no headers is taken whole.
        /// </summary>
        public static string EscapeTag(string reply)
        {
            if (reply == null) return null;
            int body = reply.IndexOf("\r\n\r\n");
            string text = body >= 0 ? reply.Substring(body + 4) : reply;
            return Regex.Replace(text, "<[^>]*>", "").Trim();
        }
    }
}
