/*
 * Its one method returns the fixed string "success" without using any of its arguments.
 */
using p7 = Telerik.Windows.Controls;

namespace PrideVik.LIB.Classes
{
    public static class FtpHelper
    {
        public static string SendProjectToTorravex(string ID,
         p7.RadBusyIndicator rbiWait, string productionType)
        {
            string returnString = "success";

            return returnString;
        }

    }
}
