using System;
using System.Linq;

namespace FenteNo.Identity
{
    /// <summary>
    /// Which surface an identity was read from. Kept separate from the value so the log
    /// can say where a guess came from instead of just printing an address.
    /// </summary>
    public enum OfficeIdentitySource
    {
        None,
        OutlookProfile,
        WindowsUpn,
        OfficeRegistry
    }

    /// <summary>
    /// The user's identity as known to the local Office install: the address Outlook is
    /// configured for, which in a directory-joined environment is the same address the
    /// backend's tenant lookup matches on.
    /// 
    /// This type is the one place allowed to decide whether a raw value is a usable
    /// address. It is pure, so it can be exercised without Outlook or Windows being
    /// present. The stored email is normalized and lowercased.
    /// </summary>
    public sealed class OfficeIdentity
    {
        /// <summary>
        /// Shared sentinel: empty email and source None, so IsKnown is false on both counts.
        /// </summary>
        public static readonly OfficeIdentity Unknown = new OfficeIdentity(string.Empty, OfficeIdentitySource.None);

        private OfficeIdentity(string email, OfficeIdentitySource source)
        {
            Email = email;
            Source = source;
        }

        public string Email { get; }

        public OfficeIdentitySource Source { get; }

        /// <summary>
        /// Both conditions are needed because From can be given a valid address with source None,
        /// and the private constructor is the only other way in.
        /// </summary>
        public bool IsKnown => Source != OfficeIdentitySource.None && Email.Length > 0;

        /// <summary>
        /// Builds an identity from a raw probe result, dropping anything that is not a
        /// plain address. Probes legitimately return garbage all the time (an unloaded
        /// registry value, a UPN that is not an email in a non-directory environment), and
        /// a fake identity here would mean a fake logout or a lookup for "x\y@local", so
        /// rejection happens in exactly one place.
        /// </summary>
        public static OfficeIdentity From(string rawValue, OfficeIdentitySource source)
        {
            // A source of None always yields Unknown, even with a valid address, so IsKnown cannot
            // be true without a named source.
            if (source == OfficeIdentitySource.None) return Unknown;
            var normalized = Normalize(rawValue);
            return normalized.Length == 0 ? Unknown : new OfficeIdentity(normalized, source);
        }

        /// <summary>
        /// Trims, lowercases and pulls an address out of the forms Office hands back:
        /// "Display Name &lt;user@host.com&gt;", "smtp:user@host.com", or a bare address.
        /// Returns string.Empty for anything that is not a single plausible address.
        /// </summary>
        public static string Normalize(string rawValue)
        {
            var value = (rawValue ?? string.Empty).Trim();
            if (value.Length == 0) return string.Empty;

            var open = value.LastIndexOf('<');
            var close = value.LastIndexOf('>');
            if (open >= 0 && close > open)
            {
                value = value.Substring(open + 1, close - open - 1).Trim();
            }

            if (value.StartsWith("smtp:", StringComparison.OrdinalIgnoreCase))
            {
                value = value.Substring("smtp:".Length).Trim();
            }

            // Catches inputs such as "<>" or "smtp:" that were non-empty before extraction.
            if (value.Length == 0) return string.Empty;

            // Exactly one "@" and a non-empty domain containing a dot. This rejects
            // "user@host", "@host.com", "user@@host.com" and strings with no domain,
            // none of which is a usable username and each of which would otherwise be
            // persisted as if it were a real identity.
            var at = value.IndexOf('@');
            if (at <= 0) return string.Empty;
            if (at != value.LastIndexOf('@')) return string.Empty;
            if (at == value.Length - 1) return string.Empty;
            var domain = value.Substring(at + 1);
            // Domain must have a dot after its first character and not end in one: "host.com"
            // passes, ".com" and "host." fail.
            if (domain.IndexOf('.') <= 0 || domain.EndsWith(".", StringComparison.Ordinal)) return string.Empty;
            if (value.Any(char.IsWhiteSpace)) return string.Empty;

            // Lowercased with the invariant culture so the result does not change with the
            // machine's locale.
            return value.ToLowerInvariant();
        }

        public override string ToString()
        {
            return IsKnown ? $"{Email} ({Source})" : "unknown";
        }
    }
}
