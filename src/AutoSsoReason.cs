namespace FenteNo.Identity
{
    /// <summary>
    /// Why a roaming-SSO attempt was or was not carried forward.
    /// 
    /// Every skipped attempt carries a named reason, so the client log separates
    /// "never tried because we had no local identity" from "tried and the authority
    /// withheld consent".
    /// 
    /// ORDER
    /// -----
    /// <see cref="AlreadySignedIn"/> through <see cref="AlreadyFailedThisSession"/> come from
    /// <see cref="AutoSsoDecision.Preflight"/>, which needs only local facts.
    /// <see cref="NoCompanyForAddress"/> and <see cref="CompanyHasNoSaml"/> need the public
    /// company options and come from <see cref="AutoSsoDecision.AfterOptions"/>. Keep the
    /// names stable: the ribbon logs them.
    /// </summary>
    public enum AutoSsoReason
    {
        /// <summary>Proceed with auto-SSO. Only used by <see cref="AutoSsoDecision"/>.</summary>
        Attempt,

        /// <summary>A session already exists, nothing to attempt.</summary>
        AlreadySignedIn,

        /// <summary>SsoUseOfficeIdentity is off, or publicsettings has not been cached yet.</summary>
        SwitchOff,

        /// <summary>User or admin explicitly signed out this session.</summary>
        SignedOutByUser,

        /// <summary>No local Office or Windows identity could be determined from any probe.</summary>
        NoLocalIdentity,

        /// <summary>An earlier attempt this process failed, so the browser is not reopened.</summary>
        AlreadyFailedThisSession,

        /// <summary>
        /// The backend resolved no company for the user's address. A mailbox host may host
        /// several Syravio tenants, so this is a normal state, not an error.
        /// </summary>
        NoCompanyForAddress,

        /// <summary>The resolved company has no SAML provider enabled, so there is nothing to redirect to.</summary>
        CompanyHasNoSaml,
    }
}
