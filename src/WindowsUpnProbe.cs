using System.Runtime.InteropServices;
using System.Text;

namespace FenteNo.Identity
{
    /// <summary>
    /// Reads the current user's Windows identity as the directory knows it, using the
    /// documented secur32!GetUserNameExW API through plain P/Invoke, no COM.
    /// 
    /// WHY NameUserPrincipal?
    /// On a joined or synchronized account this returns CORP\name for
    /// NameSamCompatible, which is useless for a tenant lookup, and
    /// name@contoso.com for NameUserPrincipal, which is exactly what the backend
    /// matches on. When the machine is not joined to any directory the call fails
    /// and the probe returns nothing, so the next probe gets a turn.
    /// </summary>
    public sealed class WindowsUpnProbe : IIdentityProbe
    {
        private const int NameUserPrincipal = 8;
        private const int ErrorMoreData = 234;

        [DllImport("secur32.dll", EntryPoint = "GetUserNameExW", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool GetUserNameEx(int nameFormat, StringBuilder lpNameBuffer, ref uint lpnSize);

        public OfficeIdentitySource Source => OfficeIdentitySource.WindowsUpn;

        public string TryResolve()
        {
            uint length = 0;
            // Sizing call with a null buffer; a true result with length 0 is rejected just below.
            if (!GetUserNameEx(NameUserPrincipal, null, ref length))
            {
                // Without a buffer the call reports "more data" and sets the required size;
                // any other error means there is nothing to read.
                if (Marshal.GetLastWin32Error() != ErrorMoreData) return null;
            }

            // Upper bound of 4096 characters keeps a bogus size from allocating a large buffer.
            if (length == 0 || length > 4096) return null;

            // Capacity is the length the API reported, which includes the terminating null.
            var buffer = new StringBuilder((int)length);
            // The second call may still fail if the name changed between calls; that also yields
            // null.
            if (!GetUserNameEx(NameUserPrincipal, buffer, ref length)) return null;

            return buffer.ToString();
        }
    }
}
