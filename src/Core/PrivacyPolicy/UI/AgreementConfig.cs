namespace Core.PrivacyPolicy.UI
{
    /// <summary>
    /// What the privacy policy view renders: the agreement text and the link to the full policy.
    /// </summary>
    public class AgreementConfig
    {
        public string Text;
        public string PolicyUrl;
    }
}
