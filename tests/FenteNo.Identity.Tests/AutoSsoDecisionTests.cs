/*
 * Pins the two gates a host runs before opening the browser. Preflight weighs local facts and the
 * resolved identity, and AfterOptions weighs the company lookup. Only the Attempt reason lets a
 * gate through. The log texts are checked as a whole set, so every enum member needs a text of its
 * own.
 */
using System;
using System.Linq;
using Xunit;

namespace FenteNo.Identity
{
    public class AutoSsoDecisionTests
    {
        /// <summary>
        /// A valid address from a real source, so From gives a known identity for the one passing
        /// case.
        /// </summary>
        private static readonly OfficeIdentity Known = OfficeIdentity.From("user@example.com", OfficeIdentitySource.WindowsUpn);

        [Fact]
        public void PreflightAttemptsOnlyWhenEveryLocalFactAllows()
        {
            Assert.Equal(AutoSsoReason.Attempt, AutoSsoDecision.Preflight(false, true, false, false, Known));
            Assert.Equal(AutoSsoReason.NoLocalIdentity, AutoSsoDecision.Preflight(false, true, false, false, null));
            // Unknown counts the same as null: a missing identity blocks even when every flag
            // allows.
            Assert.Equal(AutoSsoReason.NoLocalIdentity, AutoSsoDecision.Preflight(false, true, false, false, OfficeIdentity.Unknown));
        }

        [Fact]
        public void PreflightLogsTheHighestReasonWhenSeveralHold()
        {
            // Each case drops the top reason that still holds, which shows the order
            // AlreadySignedIn, SignedOutByUser, SwitchOff, AlreadyFailedThisSession.
            // NoLocalIdentity ranks below all four, since the null identity here never surfaces.
            Assert.Equal(AutoSsoReason.AlreadySignedIn, AutoSsoDecision.Preflight(true, false, true, true, null));
            // A deliberate sign-out is never reported as "switch off".
            Assert.Equal(AutoSsoReason.SignedOutByUser, AutoSsoDecision.Preflight(false, false, true, true, null));
            Assert.Equal(AutoSsoReason.SwitchOff, AutoSsoDecision.Preflight(false, false, false, true, null));
            Assert.Equal(AutoSsoReason.AlreadyFailedThisSession, AutoSsoDecision.Preflight(false, true, false, true, null));
        }

        [Fact]
        public void AfterOptionsNeedsACompanyThenSaml()
        {
            Assert.Equal(AutoSsoReason.Attempt, AutoSsoDecision.AfterOptions(42, true));
            Assert.Equal(AutoSsoReason.CompanyHasNoSaml, AutoSsoDecision.AfterOptions(42, false));
            // "No company" is never misreported as a company lacking a provider.
            Assert.Equal(AutoSsoReason.NoCompanyForAddress, AutoSsoDecision.AfterOptions(null, false));
        }

        [Fact]
        public void OnlyAttemptOpensTheBrowserAndEveryReasonHasItsOwnLogText()
        {
            // Runs over every enum member, so a new member without a distinct Describe text fails
            // here.
            var reasons = Enum.GetValues(typeof(AutoSsoReason)).Cast<AutoSsoReason>().ToList();
            Assert.Equal(AutoSsoReason.Attempt, Assert.Single(reasons, r => r.ShouldAttempt()));
            var texts = reasons.Select(r => r.Describe()).ToList();
            Assert.DoesNotContain("unknown", texts);
            Assert.Equal(texts.Count, texts.Distinct().Count());
            Assert.Equal("company has no SAML provider enabled", AutoSsoReason.CompanyHasNoSaml.Describe());

            // No member describes itself as unknown, so 99 names no member; this checks the
            // fallback for stray casts.
            var outside = (AutoSsoReason)99;
            Assert.False(outside.ShouldAttempt());
            Assert.Equal("unknown", outside.Describe());
        }
    }
}
