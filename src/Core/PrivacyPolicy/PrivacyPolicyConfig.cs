using Core.PrivacyPolicy.UI;

namespace Core.PrivacyPolicy
{
    /// <summary>
    /// The privacy policy part of the server config: its version (a newer one is asked again) and the agreement to show.
    /// </summary>
    public class PrivacyPolicyConfig
    {
        public int Version;
        public AgreementConfig Agreement;
    }
}
