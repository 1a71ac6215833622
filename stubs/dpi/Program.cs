// Stand-in for the bundled Resources\dpi.exe helper, which reports the display's DPI (a device
// that cannot be had here). It prints the desktop's DPI as System.Drawing reads it.
using System;
using System.Drawing;

namespace Dpi
{
    internal class Program
    {
        private static void Main()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                Console.WriteLine("DpiX: " + graphics.DpiX + ", DpiY: " + graphics.DpiY);
            }
        }
    }
}
