using System;

namespace FenteNo.Identity
{
    /// <summary>
    /// Probe backed by a delegate, for hosts such as the Word add-in whose identity
    /// surface is not one of the built-in probes.
    /// 
    /// The delegate is what keeps <see cref="OfficeIdentityResolver"/> identical between the
    /// hosts, so swapping the mechanism later changes this one construction and nothing else.
    /// A missing delegate resolves to nothing.
    /// </summary>
    public sealed class DelegateProbe : IIdentityProbe
    {
        private readonly Func<string> _resolve;

        public DelegateProbe(OfficeIdentitySource source, Func<string> resolve)
        {
            Source = source;
            // Substituting a delegate that returns null means TryResolve never throws for a
            // missing delegate, and the resolver simply moves on to the next probe.
            _resolve = resolve ?? (() => null);
        }

        public OfficeIdentitySource Source { get; }

        public string TryResolve()
        {
            // Exceptions from the delegate propagate; the resolver is what catches them.
            return _resolve();
        }
    }
}
