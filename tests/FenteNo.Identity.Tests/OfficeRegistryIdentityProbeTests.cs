using System;
using Microsoft.Win32;
using Xunit;

namespace FenteNo.Identity
{
    /// <summary>
    /// Runs the probe on the real per-user registry (Mono keeps it under the home folder),
    /// below a key of this test's own that is deleted afterwards.
    /// </summary>
    public sealed class OfficeRegistryIdentityProbeTests : IDisposable
    {
        private const string Identities = @"\Common\Identity\Identities\";

        private readonly string _root = @"Software\FenteNo.Identity.Tests-" + Guid.NewGuid().ToString("N");
        private readonly OfficeRegistryIdentityProbe _probe;

        public OfficeRegistryIdentityProbeTests()
        {
            _probe = new OfficeRegistryIdentityProbe(path => Registry.CurrentUser.OpenSubKey(_root + @"\" + path));
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(_root, false);
        }

        private void Store(string version, string keyName, string email, string provider, object signedOut = null)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(_root + @"\Software\Microsoft\Office\" + version + Identities + keyName))
            {
                key.SetValue("EmailAddress", email);
                key.SetValue("ProviderId", provider);
                if (signedOut != null) key.SetValue("SignedOut", signedOut);
            }
        }

        [Fact]
        public void StoredWorkAccountResolves()
        {
            // Mono lists sub keys in an order its names decide: "personal" comes first, so the
            // work entry has to win over an address already seen.
            Store("16.0", "personal", "me@outlook.com", "https://login.live.com");
            Store("16.0", "work_ADAL", "Work.User@Example.com", "https://login.windows.net/tenant");

            var identity = new OfficeIdentityResolver(_probe).Resolve();

            Assert.Equal("work.user@example.com (OfficeRegistry)", identity.ToString());
        }

        [Fact]
        public void SignedOutEntryIsSkipped()
        {
            Store("16.0", "a-work", "gone@example.com", "https://login.windows.net", 1);
            Store("16.0", "b-work", "kept@example.com", "https://login.windows.net", "1");

            Assert.Equal("kept@example.com", _probe.TryResolve());
        }

        [Fact]
        public void PersonalAccountOnlyBesideAnAdalKey()
        {
            Store("16.0", "personal", "me@outlook.com", "https://login.live.com");
            Assert.Null(_probe.TryResolve());

            // The _ADAL key counts even when its own entry was skipped as signed out.
            Store("16.0", "work_ADAL", "gone@example.com", "https://login.windows.net", 1);
            Assert.Equal("me@outlook.com", _probe.TryResolve());
        }

        [Fact]
        public void OlderVersionReadWhenNewerIsMissing()
        {
            Store("15.0", "work", "older@example.com", "https://login.windows.net");

            Assert.Equal("older@example.com", _probe.TryResolve());
        }
    }
}
