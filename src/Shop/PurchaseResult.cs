/*
 * Immutable outcome of one purchase. The product, result and redirect are fixed in the constructor
 * and exposed read-only to callbacks such as OnPurchaseHandler.
 */
using Core;

using Shop.Data;

namespace Shop
{
    public class PurchaseResult : IPurchaseResult
    {
        private IProductModel _product;
        private PurchaseRedirect _redirect;
        private ResultType _result;

        public PurchaseResult(IProductModel model, ResultType result, PurchaseRedirect redirect)
        {
            _product = model;
            _result = result;
            _redirect = redirect;
        }

        public IProductModel model
        {
            get
            {
                return _product;
            }
        }

        public PurchaseRedirect Redirect
        {
            get
            {
                return _redirect;
            }
        }

        public ResultType Result
        {
            get
            {
                return _result;
            }
        }
    }
}
