/*
 * Passes an error to the shared log writer under the ErrorLog module.
 */
namespace FT.GenericBL
{
    public static class ErrorLog
    {
        public static void WriteLog(string page, string method, string message)
        {
            LogWriter.WriteLog(page, method, message, "ErrorLog");
        }
    }
}
