/*
 * Byte-sized purchase outcome codes, and a result carrying product, outcome and redirect.
 */
namespace Core
{
    public enum ResultType : byte
    {
        Success = 0,
        Error = 1,
        NotEnoughMoney = 2,
        NotEnoughRewardedVideo = 3,
    }

    public interface IPurchaseResult
    {
        IProductModel model { get; }
        ResultType Result { get; }

        PurchaseRedirect Redirect { get; }
    }
}
