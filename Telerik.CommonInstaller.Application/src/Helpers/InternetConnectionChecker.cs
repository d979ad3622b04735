/*
 * Asks wininet.dll whether the machine has an internet connection and returns its boolean answer.
 */
namespace Telerik.CommonInstaller.Application.Helpers 
{
    using System.Runtime.InteropServices;

    public class InternetConnectionChecker 
    {
         [DllImport("wininet.dll")]
        private static extern bool InternetGetConnectedState(out int description, int reservedValue);

         public static bool CheckIsConnectedToInternet()
         {
             // One variable serves as both the out flags argument and, before the call, the zero
             // reserved argument.
             var reservedValue = 0;
             return InternetGetConnectedState(out reservedValue, reservedValue);
         }
    }
}
