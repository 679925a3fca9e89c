/*
 * Byte-backed outcome where Error is 0, so a zeroed value reads as Error.
 */
namespace GALMEZA.Billing.Verification
{
    public enum VerificationResult : byte
    {
        Error,    
        TryAgain, 
        Success,  
    }
}
