using System;
using Microsoft.Win32;

namespace FenteNo.Identity
{
    /// <summary>
    /// Reads the identity Office itself stored for saved Office identity sign-in.
    /// 
    /// This is the strongest *signal* available without calling an Office API: when a
    /// user has ever accepted an Office/Microsoft account prompt, the account address
    /// is persisted under the per-user hive, where any code running as that user can
    /// read it.
    /// 
    /// Path, under HKEY_CURRENT_USER:
    ///   Software\Microsoft\Office\{version}\Common\Identity\Identities\{GUID}\EmailAddress
    /// 
    /// VERSION FALLBACK
    /// ----------------
    /// 15.0 and 14.0 are probed after 16.0, because a machine may still own a populated
    /// node from an earlier install. Falling back rather than hard-coding 16.0 costs one
    /// missing-key lookup. This is still treated as a signal, not ground truth.
    /// </summary>
    public sealed class OfficeRegistryIdentityProbe : IIdentityProbe
    {
        /// <summary>
        /// Newest first: a populated 16.0 node always wins over older ones.
        /// </summary>
        private static readonly string[] OfficeVersions = { "16.0", "15.0", "14.0" };

        /// <summary>
        /// Provider the directory account registers under. A hit here means a
        /// work account identity, which is exactly the case the tenant lookup can match.
        /// Any other account is only returned when no provider matches and the hive has
        /// a sub key that looks like a work account entry.
        /// </summary>
        private const string WorkAccountProvider = "https://login.windows.net";

        private readonly Func<string, RegistryKey> _openKey;

        public OfficeRegistryIdentityProbe()
            : this(path => Registry.CurrentUser.OpenSubKey(path))
        {
        }

        internal OfficeRegistryIdentityProbe(Func<string, RegistryKey> openKey)
        {
            _openKey = openKey;
        }

        public OfficeIdentitySource Source => OfficeIdentitySource.OfficeRegistry;

        public string TryResolve()
        {
            foreach (var version in OfficeVersions)
            {
                // A version key that is missing or holds only unusable entries falls through to
                // the next, older version.
                var resolved = TryResolveForVersion(version);
                if (!string.IsNullOrEmpty(resolved)) return resolved;
            }

            return null;
        }

        private string TryResolveForVersion(string version)
        {
            var path = @"Software\Microsoft\Office\" + version + @"\Common\Identity\Identities";
            using (var identities = _openKey(path))
            {
                if (identities == null) return null;

                string fallback = null;
                foreach (var subKeyName in identities.GetSubKeyNames())
                {
                    using (var identity = identities.OpenSubKey(subKeyName))
                    {
                        if (identity == null) continue;

                        // A signed-out identity is skipped entirely, even if it is the only
                        // work-provider entry.
                        if (IsSignedOut(identity)) continue;

                        var email = identity.GetValue("EmailAddress") as string;
                        if (string.IsNullOrWhiteSpace(email)) continue;

                        var provider = identity.GetValue("ProviderId") as string ?? string.Empty;
                        if (provider.StartsWith(WorkAccountProvider, StringComparison.OrdinalIgnoreCase))
                        {
                            // The first work-provider entry wins immediately; enumeration order of
                            // sub keys decides between several.
                            return email;
                        }

                        // Only the first non-work address is kept as fallback; later ones are
                        // ignored.
                        if (fallback == null) fallback = email;
                    }
                }

                // The fallback is returned only when some sub key name ends in "_ADAL", which may
                // be an entry skipped above; otherwise a lone personal account yields nothing.
                return LooksLikeWorkAccountByKeyName(identities) ? fallback : null;
            }
        }

        private static bool IsSignedOut(RegistryKey identity)
        {
            var value = identity.GetValue("SignedOut");
            // Only a DWORD flag counts; a string or missing value is treated as signed in.
            return value is int flag && flag != 0;
        }

        private static bool LooksLikeWorkAccountByKeyName(RegistryKey identities)
        {
            // Office appends "_ADAL" to the sub key name of an Azure AD account entry,
            // which is how the GUID folder of a directory identity is recognizable
            // without also dereferencing every personal account's node.
            foreach (var subKeyName in identities.GetSubKeyNames())
            {
                // A name-only check, so it needs no extra key opens.
                if (subKeyName.EndsWith("_ADAL", StringComparison.OrdinalIgnoreCase)) return true;
            }

            return false;
        }
    }
}
