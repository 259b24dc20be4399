namespace FenteNo.Identity
{
    /// <summary>
    /// The single roaming-SSO gate, shared by both hosts.
    /// 
    /// This is the rule that closes the reported gap: "Outlook add-in opens, Sign in with
    /// your work account is clickable, login.microsoftonline.com withholds consent". The
    /// sign-in is attempted only when it can actually succeed, and every conclusion is an
    /// explicit value so a skipped attempt is diagnosable from the client log instead of
    /// being indistinguishable from a network failure.
    /// 
    /// Two gates, evaluated in order, both pure:
    /// 
    ///   Preflight  - needs only local facts: is there already a session, did the policy
    ///                switch observe true, did the user sign out on purpose, did this
    ///                process already try and fail, is there a local identity?
    ///   After      - needs the credential-free company options: the mailbox host may be
    ///                one Syravio tenant among several, so a company with no SAML provider
    ///                must not bounce the user through a blank page either.
    /// </summary>
    public static class AutoSsoDecision
    {
        /// <summary>
        /// Pure and side-effect free: the same inputs always yield the same reason, so both hosts
        /// can call it at any time without coordinating.
        /// </summary>
        public static AutoSsoReason Preflight(
            bool alreadySignedIn,
            bool switchEnabled,
            bool signedOutByUser,
            bool alreadyFailedThisSession,
            OfficeIdentity identity)
        {
            // Order decides which reason gets logged when several hold: a live session wins over
            // everything, and a deliberate sign-out outranks the policy switch, so a user who
            // signed out is never reported as "switch off".
            if (alreadySignedIn) return AutoSsoReason.AlreadySignedIn;
            if (signedOutByUser) return AutoSsoReason.SignedOutByUser;
            if (!switchEnabled) return AutoSsoReason.SwitchOff;
            if (alreadyFailedThisSession) return AutoSsoReason.AlreadyFailedThisSession;
            // A null identity is treated the same as an unresolved one, so a host that skipped
            // resolution still gets a named reason rather than an exception.
            if (identity == null || !identity.IsKnown) return AutoSsoReason.NoLocalIdentity;
            return AutoSsoReason.Attempt;
        }

        /// <summary>
        /// Evaluated once the public options are known. A null company means the address
        /// resolved to no company, so there is no provider to redirect to.
        /// </summary>
        public static AutoSsoReason AfterOptions(int? companyId, bool companyHasSaml)
        {
            // Checked before SAML so that "no company" is never misreported as a company lacking a
            // provider.
            if (!companyId.HasValue) return AutoSsoReason.NoCompanyForAddress;
            if (!companyHasSaml) return AutoSsoReason.CompanyHasNoSaml;
            return AutoSsoReason.Attempt;
        }

        /// <summary>
        /// Whether the reason permits opening the browser. One predicate, so a new reason
        /// cannot accidentally make the two hosts disagree about the gate.
        /// </summary>
        public static bool ShouldAttempt(this AutoSsoReason reason)
        {
            // Every value other than Attempt, including any future one, means "do not open the
            // browser".
            return reason == AutoSsoReason.Attempt;
        }

        /// <summary>Human-readable rationale for the client log.</summary>
        public static string Describe(this AutoSsoReason reason)
        {
            switch (reason)
            {
                case AutoSsoReason.Attempt: return "attempting office-identity sign-in";
                case AutoSsoReason.AlreadySignedIn: return "already signed in";
                case AutoSsoReason.SwitchOff: return "SsoUseOfficeIdentity off or not yet cached";
                case AutoSsoReason.SignedOutByUser: return "user signed out explicitly this session";
                case AutoSsoReason.NoLocalIdentity: return "no local Office/Windows address could be resolved";
                case AutoSsoReason.AlreadyFailedThisSession: return "an earlier attempt failed in this process";
                case AutoSsoReason.NoCompanyForAddress: return "backend resolved no company for the address";
                case AutoSsoReason.CompanyHasNoSaml: return "company has no SAML provider enabled";
                // Reached only by a value outside the declared members, for example a cast
                // integer.
                default: return "unknown";
            }
        }
    }
}
