/*
 * Buys the unlock and tries through the menu, then calls the store directly. A purchase changes
 * nothing until StandInStore.AnswerPaid; after that a purchase succeeds or fails depending on the
 * known SKUs. The caller's callback is answered before the store's listener. Products and prices
 * come from the dictionary handed in, restores are checked per platform, and a bypass flag lets
 * the store initialize by itself.
 */
using System.Collections.Generic;
using TalroDor.UI;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

/// <summary>Buying the unlock and tries, and the store's own rules.</summary>
public class StoreTests : GameTest
{
    [Fact]
    public void UnpaidPurchasesLeaveAllAsItWas()
    {
        Start();

        // An empty report means that no screen changed.
        Assert.Equal("", Session.Run("OnClickUnlockBuy"));
        Assert.Equal("", Session.Run("OnClickTriesBuy"));
        Assert.Equal(10, Vars.Lives);
        Assert.Equal(0, Vars.gameUnlocked + Vars.extremeUnlocked + Vars.adsUnlocked);
        // Nothing was bought, so interstitials stay ready.
        Assert.True(EasyMobile.Advertising.IsInterstitialAdReady());
    }

    [Fact]
    public void PaidUnlockGivesUnlimitedTriesExtremeAndNoAds()
    {
        Start();
        // Zero tries plus Play brings up Unlock, which a paid purchase must then close.
        Vars.Lives = 0;
        Run("OnClickPlay");
        StandInStore.AnswerPaid();

        Run("OnClickUnlockBuy");

        Assert.Equal(1, Vars.gameUnlocked);
        Assert.Equal(1, Vars.extremeUnlocked);
        Assert.Equal(1, PlayerPrefs.GetInt("adsUnlocked"));
        Assert.False(Shown(UIController.ScreenType.Unlock));
        Assert.True(Menu.ExtremeButton.gameObject.activeSelf);
        // Unlocked players see no tries count, and playing at zero tries still starts a round
        // without spending anything.
        Assert.False(Menu.TriesText.gameObject.activeSelf);
        Assert.False(EasyMobile.Advertising.IsInterstitialAdReady());
        Run("OnClickPlay");
        Assert.Equal(0, Vars.Lives);
        Assert.True(AudioManager.Instance.IsMusicPlaying(0));

        // A fresh start keeps the extreme unlock.
        Start();
        Assert.Equal(1, Vars.extremeUnlocked);
        Assert.True(Menu.ExtremeButton.gameObject.activeSelf);
    }

    [Fact]
    public void PaidTriesAddFifty()
    {
        Start();
        StandInStore.AnswerPaid();

        Run("OnClickTriesBuy");

        // Fifty tries on top of the default ten make 60, and buying tries also turns ads off.
        Assert.Equal(60, Vars.Lives);
        Assert.Equal("TRIES\n60", Menu.TriesText.text);
        Assert.Equal(1, Vars.adsUnlocked);
        Assert.Contains(Session.Find<GoogleAnalyticsV4>().events, e => e.GetEventCategory() == "Buy Tries Success");
    }

    [Fact]
    public void PurchaseCallbacksAnswerTheCallerThenTheListener()
    {
        Start();
        var store = BraneDexIAPStore.Instance;
        var calls = new List<string>();
        store.OnChipsPurchase = (sku, success, error) => calls.Add("listener " + sku + " " + success);

        string tries = Vars.TriesSku;
        // Before AnswerPaid the purchase gets no answer, so neither callback runs.
        store.MakePurchase(tries, (sku, success, error) => calls.Add("caller " + sku + " " + success));
        Assert.Empty(calls);

        StandInStore.AnswerPaid();
        // With the SKU removed from the known list, the answered purchase fails: first the caller,
        // then the listener, and an unlock failure is reported.
        Vars.GoogleSkus.Remove(tries);
        store.MakePurchase(tries, (sku, success, error) => calls.Add("caller " + sku + " " + success));
        Assert.Equal(new[] { "caller " + tries + " False", "listener " + tries + " False" }, calls);
        Assert.Contains(GoogleAnalyticsController.GoogleReports, r => r.Category == "Buy Unlock Failed");

        // A CarrierStore purchase of the same SKU reaches the listener with success as the fourth
        // call.
        store.myIAP = new CarrierStore();
        store.MakePurchase(tries, (sku, success, error) => calls.Add("caller " + sku + " " + success));
        Assert.Equal("listener " + tries + " True", calls[3]);
    }

    [Fact]
    public void ProductsAndPricesComeFromTheProductsHandedIn()
    {
        Start();
        var store = BraneDexIAPStore.Instance;
        store.BraneDexProducts = new Dictionary<string, BraneDexIAPStore.BraneDexProduct>
        {
            { "pack", new BraneDexIAPStore.BraneDexProduct { sku = "pack", price = "$4.99" } }
        };

        // Lookup is by SKU; an unknown SKU gives null.
        Assert.Equal("pack", store.GetProduct("pack").sku);
        Assert.Null(store.GetProduct("other"));
        Assert.Equal("$4.99", store.GetProductPrice("pack"));
    }

    [Fact]
    public void RestoringPurchasesAsksTheStoreOnApplePlatformsOnly()
    {
        Start();
        // The store logs through Trace, so a listener captures its messages.
        var log = new System.IO.StringWriter();
        var listener = new System.Diagnostics.TextWriterTraceListener(log);
        System.Diagnostics.Trace.Listeners.Add(listener);
        var iap = new GoogleIAPController();

        iap.RestorePurchases();
        // The default platform is LinuxPlayer, which refuses to restore; an iPhone player
        // continues.
        Application.platform = RuntimePlatform.IPhonePlayer;
        iap.RestorePurchases();

        System.Diagnostics.Trace.Listeners.Remove(listener);
        listener.Flush();
        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = LinuxPlayer", log.ToString());
        Assert.Contains("RestorePurchases continuing: True.", log.ToString());
    }

    [Fact]
    public void BypassInitializesWithoutTheStore()
    {
        // Boots the engine without Start, so this store is the only one there.
        Engine.Boot();
        var store = new GameObject("BraneDexIAPStore").AddComponent<BraneDexIAPStore>();
        store.IAPBYPASS = true;
        Engine.Frame();
        // One frame with IAPBYPASS set does not initialize the store; the explicit Initialize call
        // does, without the store behind it, while a new controller stays uninitialized.
        Assert.False(store.IsInitialized());

        store.Initialize();

        Assert.True(store.IsInitialized());
        Assert.False(new GoogleIAPController().IsInitialized());
    }
}
