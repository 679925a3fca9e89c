/*
 * Credits gold for successful in-app purchases. With verification on, Google purchase tokens go to
 * a billing verificator that is set up once from loaded server config, and gold is added only on a
 * Success result. With verification off, gold is added as soon as the purchase finishes.
 */
using System;
using GALMEZA.Billing.Verification;
using SA.Common.Pattern;
using System.Linq;
using UnityEngine;

public class InAppListener : SingletonMonoBehaviour<InAppListener>
{
    private const byte APPLICATION_NUMBER = 2;
    private const byte APPLICATION_NUMBER_PRO = 6;
    public bool VERIFY_PAYMENTS_ENABLE = true;
    private bool _isVerificatorSetup;
    private GALMEZA.Billing.Verification.IVerificator _verificator;


    protected override void OnAwake()
    {
        base.OnAwake();

        // Reuses a verificator already in the scene, or adds one to this object.
        _verificator = FindObjectOfType<BillingVerificator>() ?? gameObject.AddComponent<BillingVerificator>();
    }

    private void Start()
    {
        // Covers config that loaded before this listener subscribed; later loads arrive through
        // Verify.OnJsonLoaded.
        OnJsonLoadedHandler(Verify.Instance.JsonLoaded);
    }


    private void OnEnable()
    {
        if (_verificator == null)   // a second listener (back in the menu), destroyed by the singleton before its setup
        {
            return;
        }

        UM_InAppPurchaseManager.Client.OnPurchaseFinished += OnPurchaseFinishedHandler;
        Verify.OnJsonLoaded += OnJsonLoadedHandler;
        _verificator.OnVerificationResult += OnVerificationResult;
    }

    private void OnVerificationResult(VerificationResult result, IPurchaseData data)
    {
        if (result != VerificationResult.Success)
        {
            return;
        }

        // Failures, such as GetValue throwing on an id without digits, are logged and no gold is
        // added.
        try
        {
            var product = UM_InAppPurchaseManager.GetProductById(data.ProductID);
            var val = GetValue(product);
            Wallet.Instance.AddGold(val);
        }
        catch (Exception ex)
        {
            Debug.Log("OnVerificationResult in InAppListener failed :( " + ex.Message);
            return;
        }
    }

    private void OnDisable()
    {
        if (_verificator == null)
        {
            return;
        }

        UM_InAppPurchaseManager.Client.OnPurchaseFinished -= OnPurchaseFinishedHandler;
        Verify.OnJsonLoaded -= OnJsonLoadedHandler;
        _verificator.OnVerificationResult -= OnVerificationResult;

    }

    /// <summary>
    /// Builds the timers and the primary server's address from the loaded config and sets up the
    /// verificator. Nothing happens until the config has loaded, and the flag makes any later call
    /// do nothing.
    /// </summary>
    private void OnJsonLoadedHandler(bool isJsonLoaded)
    {
        if (!isJsonLoaded)
        {
            return;
        }

        if (_isVerificatorSetup)
        {
            return;
        }

Debug.Log("OnJsonLoadedHandler");
        
        var timers = Verify.Instance.Timers;
        VerificationTimers verifyTimers = new VerificationTimers(timers.VerifyPaymentTime,
            timers.VerifyDelayPaymentTime,
            timers.FirstMinuteVerifyTime);

        ConnectionInfo connectionInfo = new ConnectionInfo(Verify.Instance.PrimaryBillingServer.IPAdress,
            Verify.Instance.PrimaryBillingServer.Port);

        _verificator.Setup(APPLICATION_NUMBER, verifyTimers, connectionInfo);

        _isVerificatorSetup = true;
    }


    private void OnPurchaseFinishedHandler(UM_PurchaseResult result)
    {
        if (!result.isSuccess)
        {
            return;
        }

        if (VERIFY_PAYMENTS_ENABLE)
        {
            var product = result.product;
            Debug.Log("###### [InAppListener] -> OnPurchaseFinished " + result.product.id + result.isSuccess +
                      UM_InAppPurchaseManager.Client.IsProductPurchased(result.product));

            // Only purchases that carry Google purchase info are passed on for verification.
            if (result.Google_PurchaseInfo != null)
            {
                // Ids containing "subscription" are sent as subscriptions; other products are sent
                // as consumable or non-consumable according to IsConsumable. The account falls
                // back to an empty string.
                var isSubscription = product.id.Contains("subscription");
                var vData = new VerificationData(product.id,
                    result.Google_PurchaseInfo.Token,
                    GooglePlayManager.Instance.currentAccount ?? string.Empty,
                    result.isSuccess,
                    isSubscription ? PurchaseType.Subscription : result.product.IsConsumable ? PurchaseType.Consumable : PurchaseType.NonConsumable);

                // Makes sure the verificator is set up before the purchase data is written.
                OnJsonLoadedHandler(Verify.Instance.JsonLoaded);
                _verificator.WritePurchaseData(vData);
            }
        }
        else
        {
            var product = result.product;
            var val = GetValue(product);
            Wallet.Instance.AddGold(val);
        }
    }

    /// <summary>
    /// Takes the digits of the id's first dot-separated part, so coins100.pack gives 100; int.Parse
    /// throws if there are none. A title with digits overrides this, so 500 Coins gives 500. When
    /// the title contains %, its last two digits are dropped first, so 1200 +20% gives 120020 and
    /// then 1200.
    /// </summary>
    public static int GetValue(UM_InAppProduct product)
    {
        var q = product.id.Split('.');
        var s = q[0];
        var num = int.Parse(new string((from c in s where char.IsDigit(c) select c).ToArray()));

        if (!string.IsNullOrEmpty(product.Title))
        {
            var str = product.Title;

            if (str.Contains("%"))
            {
                str = new string((from c in str where char.IsDigit(c) select c).ToArray());
                str = str.Substring(0, str.Length - 2);
            }

            int titleNum;
            if (int.TryParse(new string((from c in str where char.IsDigit(c) select c).ToArray()), out titleNum))
                num = titleNum;
        }

        return num;
    }
}
