/*
 * A view that shows an agreement config and takes a callback to run on agreement.
 */
using System;

namespace Core.PrivacyPolicy.UI
{
    public interface IPrivacyPolicyView
    {
        void Show(AgreementConfig config);
        void OnAgree(Action agreeCallback);
    }
}
