/*
 * Callbacks for a verification outcome paired with its purchase data, and for a finished timer.
 */
namespace GALMEZA.Billing.Verification
{
    public delegate void VerificationResultDelegate(VerificationResult result, IPurchaseData data);

    public delegate void OnTimerCompleteCallback(Timer timer);
}
