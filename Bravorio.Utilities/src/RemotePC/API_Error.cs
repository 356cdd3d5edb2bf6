/*
 * Wraps the Win32 FormatMessage and GetLastError calls to turn a Windows error number into
 * readable text.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Bravorio.Utilities.RemotePC
{
    public class API_Error
    {
        private const int FORMAT_MESSAGE_FROM_SYSTEM = 0x1000;
        private const int FORMAT_MESSAGE_IGNORE_INSERTS = 0x200;

        [DllImport("kernel32", SetLastError = true)]
        private static extern uint
            FormatMessage(uint flags,
                          IntPtr source,
                          uint messageId,
                          uint languageId,
                          StringBuilder buffer,
                          uint size,
                          IntPtr arguments);

        [DllImport("kernel32", SetLastError = true)]
        public static extern uint GetLastError();

        /// <summary>
        /// Get the message description for a Windows API error number
        /// </summary>
        /// <param name="ApiErrNumber">The error number as reported by Windows</param>
        public static string GetAPIErrorMessageDescription(uint ApiErrNumber)
        {
            // Retrieve the system error message for the last-error code
            var message = new StringBuilder(512);

            // Language id 0 lets Windows choose the language, and IGNORE_INSERTS leaves
            // placeholders in place instead of expecting arguments. The call returns the number of
            // characters written, or 0 on failure.
            uint ret = FormatMessage(FORMAT_MESSAGE_FROM_SYSTEM | FORMAT_MESSAGE_IGNORE_INSERTS, IntPtr.Zero,
                ApiErrNumber, 0, message, (uint)message.Capacity, IntPtr.Zero);

            if (ret > 0)
            {
                var errorMeassage = message.ToString();

                // Drops the last two characters, the line break that system messages end with.
                errorMeassage = errorMeassage.Substring(0, errorMeassage.Length - 2);

                // The result is the message followed by the number in parentheses, for example
                // "... (5)".
                return String.Format("{0} ({1})", errorMeassage, ApiErrNumber.ToString());
            }

            // Returned when FormatMessage writes no text for the number.
            return "none";
        }
    }
}
