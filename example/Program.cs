using System;

namespace FenteNo.Identity
{
    /// <summary>
    /// Does a host's part and no more, as the Outlook add-in's ribbon does at its start:
    /// resolve the local identity, pass the preflight gate, then the company options gate.
    /// Arguments: [outlook-address] [company-id] [has-saml].
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            var address = args.Length > 0 ? args[0] : null;
            // The add-in puts the address of its Outlook profile first; without one, the defaults.
            var resolver = string.IsNullOrEmpty(address)
                ? OfficeIdentityResolver.CreateDefault()
                : new OfficeIdentityResolver(
                    new DelegateProbe(OfficeIdentitySource.OutlookProfile, () => address),
                    new WindowsUpnProbe(),
                    new OfficeRegistryIdentityProbe());
            var identity = resolver.Resolve();
            Console.WriteLine("identity: " + identity);

            // At the add-in's start: not signed in, switch on, not signed out, no earlier failure.
            var reason = AutoSsoDecision.Preflight(false, true, false, false, identity);
            Print("preflight", reason);
            if (reason.ShouldAttempt())
            {
                // What the backend's public company options answer; no number means no company.
                int? companyId = args.Length > 1 && int.TryParse(args[1], out var id) ? id : (int?)null;
                var hasSaml = args.Length > 2 && bool.TryParse(args[2], out var saml) && saml;
                reason = AutoSsoDecision.AfterOptions(companyId, hasSaml);
                Print("options", reason);
            }

            Console.WriteLine("browser opens: " + reason.ShouldAttempt());
        }

        private static void Print(string gate, AutoSsoReason reason)
        {
            Console.WriteLine(gate + ": " + reason + " (" + reason.Describe() + ")");
        }
    }
}
