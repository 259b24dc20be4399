using System;
using Xunit;

namespace FenteNo.Identity
{
    /// <summary>
    /// Runs through stubs/libsecur32.so, the stand-in for Windows' secur32.dll, which the
    /// README's test command builds and puts on LD_LIBRARY_PATH.
    /// </summary>
    public class WindowsUpnProbeTests
    {
        [Fact]
        public void UpnFromTheDirectoryDomainElseTheNextProbe()
        {
            var resolver = new OfficeIdentityResolver(
                new WindowsUpnProbe(),
                new DelegateProbe(OfficeIdentitySource.OfficeRegistry, () => "next@example.com"));
            var previous = Environment.GetEnvironmentVariable("USERDNSDOMAIN");
            try
            {
                Environment.SetEnvironmentVariable("USERDNSDOMAIN", "CORP.EXAMPLE.COM");
                Assert.Equal(Environment.UserName.ToLowerInvariant() + "@corp.example.com (WindowsUpn)", resolver.Resolve().ToString());

                // Outside a directory the call fails and the probe yields nothing.
                Environment.SetEnvironmentVariable("USERDNSDOMAIN", null);
                Assert.Null(new WindowsUpnProbe().TryResolve());
                Assert.Equal("next@example.com (OfficeRegistry)", resolver.Resolve().ToString());
            }
            finally
            {
                Environment.SetEnvironmentVariable("USERDNSDOMAIN", previous);
            }
        }
    }
}
