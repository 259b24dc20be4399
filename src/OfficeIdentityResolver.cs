using System;
using System.Collections.Generic;

namespace FenteNo.Identity
{
    /// <summary>
    /// One identity surface. A probe may throw, return null, or return a non-address
    /// string; <see cref="OfficeIdentity.From"/> decides validity, the resolver only
    /// iterates, so a new probe cannot skip that check by doing its own.
    /// </summary>
    public interface IIdentityProbe
    {
        OfficeIdentitySource Source { get; }

        string TryResolve();
    }

    /// <summary>
    /// Resolves the local user's identity by walking an ordered list of probes and
    /// returning the first one that yields a valid address.
    /// 
    /// ORDER AND WHY
    /// -------------
    /// A host may put its own probe first, for example Outlook's account address, which in
    /// a directory-joined environment is the same string the backend resolves a tenant by.
    /// The default order is:
    /// 1. Windows UPN, which in Azure AD joined or hybrid machines carries the UPN the
    ///    account was synchronized as, and therefore usually the same string again.
    /// 2. Office's stored identity registry value, which is what saved Office identity
    ///    sign-in persists and which survives a closed Outlook process.
    /// 
    /// The order is deliberately "most likely to be literally the lookup key used".
    /// </summary>
    public sealed class OfficeIdentityResolver
    {
        private readonly IReadOnlyList<IIdentityProbe> _probes;

        public OfficeIdentityResolver(params IIdentityProbe[] probes)
            : this((IReadOnlyList<IIdentityProbe>)probes)
        {
        }

        public OfficeIdentityResolver(IReadOnlyList<IIdentityProbe> probes)
        {
            // A null list behaves as no probes, and Resolve then returns Unknown.
            _probes = probes ?? Array.Empty<IIdentityProbe>();
        }

        public static OfficeIdentityResolver CreateDefault()
        {
            return new OfficeIdentityResolver(new WindowsUpnProbe(), new OfficeRegistryIdentityProbe());
        }

        public OfficeIdentity Resolve()
        {
            foreach (var probe in _probes)
            {
                // Null entries are skipped, so a host can pass an optional probe without filtering
                // the array.
                if (probe == null) continue;

                string raw;
                try
                {
                    // Any exception type is swallowed here, so a probe failure and a probe finding
                    // nothing look the same in the result.
                    raw = probe.TryResolve();
                }
                catch
                {
                    // A probe failing must never take identity resolution down with it,
                    // and it must not stop later, lower-authority probes from running.
                    continue;
                }

                // Validity is judged with the probe's own Source, so the returned identity records
                // which surface won.
                var identity = OfficeIdentity.From(raw, probe.Source);
                if (identity.IsKnown)
                {
                    return identity;
                }
            }

            // Also the result when every probe threw or returned a non-address.
            return OfficeIdentity.Unknown;
        }
    }
}
