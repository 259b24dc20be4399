/*
 * Pins how From turns raw strings into an identity. Normalize trims, strips a display name or SMTP
 * prefix and lowercases, and it returns an empty string for anything but one plain address. From
 * then hands back the shared Unknown.
 */
using Xunit;

namespace FenteNo.Identity
{
    public class OfficeIdentityTests
    {
        [Theory]
        [InlineData("  Work User <Work.User@Example.COM> ")]
        [InlineData("SMTP: Work.User@Example.com")]
        [InlineData("work.user@example.com")]
        public void FromNormalizesTheFormsOfficeHandsBack(string raw)
        {
            var identity = OfficeIdentity.From(raw, OfficeIdentitySource.OfficeRegistry);

            Assert.True(identity.IsKnown);
            Assert.Equal("work.user@example.com", identity.Email);
            Assert.Equal("work.user@example.com (OfficeRegistry)", identity.ToString());
        }

        /// <summary>
        /// Rejected: empty after stripping, no at sign, a domain without a dot or with an empty
        /// label, doubled or missing parts, and inner spaces.
        /// </summary>
        [Theory]
        [InlineData(null)]
        [InlineData("<>")]
        [InlineData("smtp:")]
        [InlineData(@"CORP\name")]
        [InlineData("user@host")]
        [InlineData("@host.com")]
        [InlineData("user@@host.com")]
        [InlineData("user@")]
        [InlineData("user@.com")]
        [InlineData("user@host.")]
        [InlineData("us er@host.com")]
        public void FromRejectsWhatIsNotOnePlainAddress(string raw)
        {
            Assert.Equal(string.Empty, OfficeIdentity.Normalize(raw));
            Assert.Same(OfficeIdentity.Unknown, OfficeIdentity.From(raw, OfficeIdentitySource.WindowsUpn));
        }

        [Fact]
        public void FromWithoutASourceIsUnknown()
        {
            // The address alone is not enough; ToString falls back to plain unknown with no source
            // suffix.
            var identity = OfficeIdentity.From("user@example.com", OfficeIdentitySource.None);

            Assert.False(identity.IsKnown);
            Assert.Equal("unknown", identity.ToString());
        }
    }
}
