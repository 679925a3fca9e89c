/*
 * A verifier configured by Setup with an application ID, timers and connection info. It takes
 * purchase data through WritePurchaseData and reports through OnVerificationResult.
 */
namespace GALMEZA.Billing.Verification
{
    public interface IVerificator
    {
        event VerificationResultDelegate OnVerificationResult;

        void WritePurchaseData(IPurchaseData data);
        void Setup(byte applicationID, VerificationTimers timersConfig, ConnectionInfo info);
    }
}
