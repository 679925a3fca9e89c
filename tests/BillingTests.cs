using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GALMEZA.Billing.Verification;
using UnityEngine;
using Xunit;

// Purchase verification (InAppListener, BillingVerificator) against the billing server of the servers stand-in, started
// in-process on free ports; the store is paid and the server switched from Error (not paid) only here.
public class BillingTests : IDisposable
{
    readonly StringWriter _output = new StringWriter();
    readonly List<string> _serverLog = new List<string>();
    readonly List<string> _exceptions = new List<string>();
    readonly List<string> _gameLog = new List<string>();
    Servers _servers;

    public void Dispose()
    {
        if (_servers != null) _servers.Dispose();
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", null);   // the other tests run offline
    }

    // The servers stand-in and the game's menu booted against it (offline when online is false).
    void Boot(bool online = true)
    {
        if (online) StartServers();
        _exceptions.AddRange(StartTests.Boot());
        Listen(false);
        if (online) RunUntil(() => Verify.Instance.JsonLoaded);
    }

    void StartServers()
    {
        _servers = Servers.Start(true);
        _servers.Log = line => { lock (_serverLog) _serverLog.Add(line); };
        Environment.SetEnvironmentVariable("GAME_HOST_MAP", _servers.HostMap);
    }

    // The game's log, and its exceptions after a restart (StartTests.Boot collects them on the first start).
    void Listen(bool exceptions)
    {
        Application.logMessageReceived += (text, stack, type) =>
        {
            lock (_gameLog) _gameLog.Add(text);
            if (exceptions && type == LogType.Exception) _exceptions.Add(text);
        };
    }

    // A restart of the game on the same data folder.
    void Restart()
    {
        EngineHost.Reset();
        StartTests.DropDeadHandlers();
        Listen(true);
        GameHost.Boot();
        if (_servers != null) RunUntil(() => Verify.Instance.JsonLoaded);
    }

    // A store purchase that the store answers paid; gives its purchase token.
    static string PayFor(string productId)
    {
        string token = null;
        Action<UM_PurchaseResult> listener = r => token = r.Google_PurchaseInfo.Token;
        UM_InAppPurchaseManager.Client.Payment = id => true;
        UM_InAppPurchaseManager.Client.OnPurchaseFinished += listener;
        try { UM_InAppPurchaseManager.Client.Purchase(productId); }
        finally
        {
            UM_InAppPurchaseManager.Client.Payment = null;
            UM_InAppPurchaseManager.Client.OnPurchaseFinished -= listener;
        }
        return token;
    }

    // The payment id that the server gave the purchase it registered.
    string Payment(string product, string tokenAndRest)
    {
        string line = ServerLog("token " + tokenAndRest + " -> payment").First();
        Assert.StartsWith("billing register " + product + " of '", line);
        return line.Substring(line.LastIndexOf(' ') + 1);
    }

    List<string> ServerLog(string part)
    {
        lock (_serverLog) return _serverLog.Where(l => l.Contains(part)).ToList();
    }

    // Frames until the condition holds (at most n), each after a pause: the server answers in real time, and the
    // verificator's reconnect timer closes a socket that has no answer after 5 s of frames.
    void Run(int n, Func<bool> done = null)
    {
        for (int i = 0; i < n && (done == null || !done()); i++)
        {
            GameHost.Execute("frames 1", _output);
            Thread.Sleep(1);
        }
    }

    void RunUntil(Func<bool> done)
    {
        Run(5000, done);
        Assert.True(done());
    }

    [Fact]
    public void AStorePurchaseIsRegisteredAndVerifiedAndOnlyAPaidVerificationGivesItsGoldOnce()
    {
        Boot();

        string token = PayFor("gold_2500");
        RunUntil(() => ServerLog("billing verify payment 1 -> Error").Count == 1);
        Assert.Contains("billing TLS session Tls12", ServerLog("TLS")[0]);
        Assert.Contains("client certificate CN=billing client", ServerLog("TLS")[0]);
        Assert.Contains(ServerLog("billing register gold_2500"), l => l.Contains("token " + token + ", application 2, consumable 1 -> payment 1"));
        Assert.Equal(0, Wallet.Instance.Gold);

        _servers.BillingStatus = 2;
        PayFor("gold_2500");
        RunUntil(() => Wallet.Instance.Gold > 0);
        Run(700);   // past the delayed re-verify and the queue timer
        Assert.Equal(2500, Wallet.Instance.Gold);   // the title has no digits: the count of the product id
        Assert.Empty(ServerLog("-> payment 3"));
        Assert.DoesNotContain("gold_2500", PlayerPrefs.GetString("BillingMessageQueue"));
        Assert.Empty(_exceptions);
    }

    [Fact]
    public void TryAgainPutsThePaymentOnTheDelayedListAndItIsVerifiedAgain()
    {
        Boot();
        _servers.BillingStatus = 1;

        PayFor("gold_2500");
        RunUntil(() => ServerLog("-> TryAgain").Count == 1);
        _servers.BillingStatus = 2;
        RunUntil(() => Wallet.Instance.Gold > 0);

        Assert.Equal(2500, Wallet.Instance.Gold);
        Assert.NotEmpty(ServerLog("billing verify payment 1 -> Success"));
        Assert.Empty(ServerLog("-> payment 2"));
        Assert.Empty(_exceptions);
    }

    [Fact]
    public void PendingPurchasesAreRestoredAfterARestartWithTheirProductAndTokenAndVerified()
    {
        Boot(online: false);
        string gold = PayFor("gold_2500"), vip = PayFor("subscription_vip");   // no server config: both wait
        Run(100);

        StartServers();
        _servers.BillingStatus = 1;
        Restart();   // not registered yet: registered with what was saved, each under its own payment
        RunUntil(() => ServerLog("billing verify payment").Count > 0 && ServerLog("billing verify subscription").Count > 0);
        string goldPayment = Payment("gold_2500", gold + ", application 2, consumable 1");
        string vipPayment = Payment("subscription subscription_vip", vip + ", application 2, consumable 0");
        Assert.Contains("billing verify payment " + goldPayment + " -> TryAgain", ServerLog(""));
        Assert.Contains("billing verify subscription payment " + vipPayment + " -> TryAgain", ServerLog(""));

        _servers.BillingStatus = 2;
        int registered = ServerLog("billing register").Count;
        Restart();   // registered: verified again by their payment ids
        RunUntil(() => Wallet.Instance.Gold > 0 && ServerLog("subscription payment " + vipPayment + " -> Success").Count > 0);
        Assert.Equal(2500, Wallet.Instance.Gold);
        Assert.Equal(registered, ServerLog("billing register").Count);
        Assert.Empty(_exceptions);
    }

    [Fact]
    public void ATokenIsQueuedOnceAndPurchasesAreSentWholeInTheirOrder()
    {
        Boot();
        var verificator = UnityEngine.Object.FindObjectOfType<BillingVerificator>();
        string token = new string('t', 300);

        verificator.WritePurchaseData(new VerificationData("gold_2500", token, "player@example.com", true, PurchaseType.Consumable));
        verificator.WritePurchaseData(new VerificationData("gold_2500", token, "player@example.com", true, PurchaseType.Consumable));
        verificator.WritePurchaseData(new VerificationData("gold_2500", "second", "player@example.com", true, PurchaseType.Consumable));
        Assert.Equal(2, PlayerPrefs.GetString("BillingMessageQueue").Split("<Token>").Length - 1);
        RunUntil(() => ServerLog("billing verify").Count == 2);

        Assert.Equal("billing register gold_2500 of 'player@example.com', token " + token + ", application 2, consumable 1 -> payment 1",
            ServerLog("billing register")[0]);
        Assert.Empty(ServerLog("unknown command"));
        List<string> log = ServerLog("billing ");
        Assert.True(log.FindLastIndex(l => l.Contains("token second")) < log.FindIndex(l => l.Contains("verify")));   // sent as queued
        Assert.Empty(_exceptions);
    }

    [Fact]
    public void ASubscriptionIsRegisteredAndVerifiedAgainAsASubscription()
    {
        Boot();
        _servers.BillingStatus = 1;

        PayFor("subscription_vip");
        RunUntil(() => ServerLog("billing verify").Count > 0);
        Run(600);   // past the delayed re-verify

        Assert.All(ServerLog("billing register"), l => Assert.Contains("register subscription subscription_vip", l));
        Assert.True(ServerLog("billing verify subscription payment 1 -> TryAgain").Count >= 2);
        Assert.Empty(ServerLog("billing verify payment"));
        Assert.Empty(_exceptions);
    }

    [Fact]
    public void WithTheBillingServerDownAPaidPurchaseWaitsInTheQueueAndTheGameRunsOn()
    {
        Boot();
        _servers.Dispose();

        string token = PayFor("gold_2500");
        Run(300);   // refused, then tried again after the reconnect time

        Assert.Contains(_gameLog, l => l.StartsWith("Socket connection error"));
        Assert.Contains("<Token>" + token + "</Token>", PlayerPrefs.GetString("BillingMessageQueue"));
        Assert.Equal(0, Wallet.Instance.Gold);
        Assert.Empty(_exceptions);
    }
}
