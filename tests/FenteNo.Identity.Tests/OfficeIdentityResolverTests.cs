/*
 * Checks that the resolver asks its probes in the given order and keeps the first answer that
 * normalizes to a valid address. Probes that throw, are null or yield nothing usable are passed
 * over, and the shared Unknown instance is the fallback.
 */
using System;
using Xunit;

namespace FenteNo.Identity
{
    public class OfficeIdentityResolverTests
    {
        [Fact]
        public void HostProbeFirstWins()
        {
            var resolver = new OfficeIdentityResolver(
                new DelegateProbe(OfficeIdentitySource.OutlookProfile, () => "Outlook <Host@Example.com>"),
                new DelegateProbe(OfficeIdentitySource.OfficeRegistry, () => "later@example.com"));

            // The display form is stripped and lowercased, and the later probe is never needed.
            Assert.Equal("host@example.com (OutlookProfile)", resolver.Resolve().ToString());
        }

        [Fact]
        public void FailingAndEmptyProbesArePassedOver()
        {
            // A throwing probe, a null entry, a null delegate and a domain-style name all fail to
            // give an address, so the registry probe is reached.
            var resolver = new OfficeIdentityResolver(
                new DelegateProbe(OfficeIdentitySource.OutlookProfile, () => throw new InvalidOperationException()),
                null,
                new DelegateProbe(OfficeIdentitySource.WindowsUpn, null),
                new DelegateProbe(OfficeIdentitySource.WindowsUpn, () => @"CORP\name"),
                new DelegateProbe(OfficeIdentitySource.OfficeRegistry, () => "stored@example.com"));

            Assert.Equal("stored@example.com (OfficeRegistry)", resolver.Resolve().ToString());
        }

        [Fact]
        public void NothingYieldsUnknown()
        {
            var resolver = new OfficeIdentityResolver(
                new DelegateProbe(OfficeIdentitySource.OutlookProfile, () => throw new InvalidOperationException()),
                new DelegateProbe(OfficeIdentitySource.WindowsUpn, () => "user@host"));

            Assert.Same(OfficeIdentity.Unknown, resolver.Resolve());
            Assert.Same(OfficeIdentity.Unknown, new OfficeIdentityResolver((IIdentityProbe[])null).Resolve());
        }
    }
}
