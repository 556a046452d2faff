/*
 * Drives the game's menu layer. It opens and closes the overlay panels held in Screens, lets play
 * start only when tries remain or the unlock flags in GlobalVars allow it, and feeds purchases and
 * interstitial ads back into those counters. OnEnable picks the first panel to show (results, free
 * tries or the main menu). Each button handler then activates a panel, moves controller focus on
 * Fire TV, toggles the main banner and reports to analytics. DOAnimIN and DOAnimOUT slide the menu
 * elements in and out with DOTween and raise the UnityEvents once both slide groups finish, while
 * static methods reach the instance through self to update the in-game score label.
 */
using DG.Tweening;
using EasyMobile;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Events;

using TalroDor.ShapeSwipe;

namespace TalroDor.UI
{
    public class UIController : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. The static methods SetScore, SetUIBestScore, SetUILastScore and
        /// DOAnimOutScore dereference it, so they can only run after this component has woken.
        /// </summary>
        private static UIController self;

        /// <summary>
        /// Chooses which store link URL_STORE returns.
        /// </summary>
        public bool isAmazon = false;
        public string iD_iOS = "YOUR_IOS_APP_ID";
        public string bundleIdAndroid = "YOUR_ANDROID_BUNDLE_ID";
        public string amazonID = "YOUR_AMAZON_APP_ID";

        /// <summary>
        /// Only appears in the warning messages logged by OnClickedVerySimpleShare.
        /// </summary>
        public string VerySimpleAdsURL = "https://assetstore.example/very-simple-share";
        /*
         * Property 
         */
        public string url_ios
        {
            get
            {
                // The ID is appended directly to the path, so with iD_iOS "12345" the link ends in
                // "/app/12345".
                return "https://itunes.apple.com/us/app/" + iD_iOS;
            }
        }

        public string url_android
        {
            get
            {
                return "https://play.google.com/store/apps/details?id=" + bundleIdAndroid;
            }
        }

        public string url_amazon
        {
            get
            {
                return "https://www.amazon.fr/dp/" + amazonID;
            }
        }

        public string URL_STORE
        {
            get
            {
                // Defaults to the Play Store link. isAmazon switches it to the Amazon link, and
                // url_ios is not consulted here.
                string urlStore = url_android;

                if (isAmazon)
                {
                    urlStore = url_amazon;
                }

                return urlStore;
            }
        }
        #region Very Simple Share
        public void HideVerySimpleShare()
        {

        }

        /// <summary>
        /// Logs where the share plugin can be found, then shrinks the share button away with the
        /// same animation DOAnimOUT uses.
        /// </summary>
        public void OnClickedVerySimpleShare()
        {
            Debug.LogWarning("To take and share screenshots, you need Very Simple Share: " + VerySimpleAdsURL);

            Debug.LogWarning("Very Simple Share: " + VerySimpleAdsURL);
            Debug.LogWarning("Very Simple Share is ready to use in the game template: " + VerySimpleAdsURL);

            AnimVerySimpleShare(false);
        }

        public void DOTakeScreenshotWithVerySimpleShare()
        {
            
        }

        /// <summary>
        /// Animating in snaps the button to scale zero first so it always grows from nothing over
        /// 0.3 s. Animating out tweens from whatever scale it currently has down to zero. Without
        /// an assigned button both directions do nothing.
        /// </summary>
        private void AnimVerySimpleShare(bool animIn)
        {
            if (buttonVerySimpleShare == null) return;

            if (animIn)
            {
                buttonVerySimpleShare.localScale = Vector2.zero;
                buttonVerySimpleShare.DOScale(Vector2.one, .3f);
            }
            else
            {
                buttonVerySimpleShare.DOScale(Vector2.zero, .3f);
            }

        }
        #endregion

        /// <summary>
        /// Focus is moved only on Fire TV, where navigation is by remote. On other platforms this
        /// call does nothing.
        /// </summary>
        private void ButtonSelect(Button targetButton)
        {
            if (GlobalVars.Instance.FIRETV)
                StartCoroutine(SelectButtonLater(targetButton));
        }

        private void OnEnable()
        {
            // Cached for ChangeBGColor, which tints this first camera found.
            cam = FindObjectOfType<Camera>();

            // Results take priority over the free-tries offer, which takes priority over the plain
            // main menu. Only one of the three panels is opened on each enable.
            if (Util.ShowResults)
            {
                ShowResults();
            }
            else if (GlobalVars.Instance.CanGetFreeLives())
            {
                // Shows how many tries are being granted. CanGetFreeLives decides whether the
                // offer applies.
                FreeLivesText.text = "You are out of tries.\n\nBut here is an extra " + GlobalVars.Instance.freeLives + " tries on us!";
                if (GlobalVars.Instance.gameUnlocked == 0)
                {
                    TriesText.text = "TRIES\n" + GlobalVars.Instance.Lives;
                }
                Screens[(int)ScreenType.FreeLives].SetActive(true);
                ButtonSelect(FreeLivesCloseButton);
                GoogleAnalyticsController.reportFreeLivesScreen();
            }
            else
            {
                ButtonSelect(StartButton);
                ShowMainBanner();
            }

            // Cleared after use, so the next enable goes to the menu instead of showing the same
            // results again.
            Util.ShowResults = false;
            SetLangText();
            // SoundX is the marker shown while sound is off, so it is active exactly when soundsOn
            // is false.
            SoundX.SetActive(!GlobalVars.Instance.soundsOn);

            VersionText.text = "v" + Application.version;

            if (GlobalVars.Instance.gameUnlocked == 0)
            {
                TriesText.text = "TRIES\n" + GlobalVars.Instance.Lives;
            }

            // Unlocked players get the extreme button and the extreme best score in place of the
            // last-score text.
            if (GlobalVars.Instance.gameUnlocked == 1)
            {
                textLast.gameObject.SetActive(false);
                textExtremeBest.gameObject.SetActive(true);
                ExtremeButton.gameObject.SetActive(true);
            }

            NotificationsController.Instance.Initialize();

            // Paired with the unsubscribe in OnDisable, so repeated enable and disable cycles
            // never leave more than one handler attached and rewards are not granted twice.
            Advertising.InterstitialAdCompleted += InterstitialAdCompletedHandler;

            // After a server error the banner and more-games entry points stay hidden for this
            // enable.
            if (GlobalVars.Instance.ServerError)
            {
                MoreGamesButton.gameObject.SetActive(false);
                ResultsBannerButton.gameObject.SetActive(false);
                MainBannerButton.SetActive(false);
            }
        }

        private void OnDisable()
        {
            Advertising.InterstitialAdCompleted -= InterstitialAdCompletedHandler;
        }

        /// <summary>
        /// Entering normal mode clears ExtremeOn and ExtremeMode, costs one try through
        /// SubtractLives and starts music track 0. Players with no tries see the promo panel when
        /// SaleOn is 1, or otherwise the unlock panel. The banner is hidden and the play event
        /// reported in every branch.
        /// </summary>
        public void OnClickPlay()
        {
            GlobalVars.Instance.ExtremeOn = false;
            if (GlobalVars.Instance.Lives > 0 || GlobalVars.Instance.gameUnlocked == 1)
            {
                GlobalVars.Instance.ExtremeMode = false;
                GlobalVars.Instance.SubtractLives();
                AudioManager.Instance.PlayMusic(0);
                DOAnimOUT();
            }
            else if (GlobalVars.Instance.SaleOn == 1)
            {
                Screens[(int)ScreenType.Promo].SetActive(true);
                ButtonSelect(PromoBuyButton);
                GoogleAnalyticsController.reportPromoScreen();
            }
            else
            {
                Screens[(int)ScreenType.Unlock].SetActive(true);
                ButtonSelect(BuyButton);

                // The ad button text follows interstitial readiness at the moment the panel opens.
                // It is not refreshed later if an ad loads while the panel is showing.
                bool availableAd = Advertising.IsInterstitialAdReady();
                if (!availableAd)
                {
                    WatchAdText.text = "Ad Currently Not Available\nPlease Try Again Later";
                }
                else
                {
                    WatchAdText.text = "Watch an Ad for " + GlobalVars.Instance.LivesPerAd + " more tries";
                }
                GoogleAnalyticsController.reportOutOfLivesScreen();
            }
            HideMainBanner();
            GoogleAnalyticsController.reportPlayButtonEvent();
        }

        /// <summary>
        /// Extreme mode spends no try. It counts a play in TotalPlays and saves at once, then
        /// starts music track 1 and turns the background black. Without the extreme unlock, the
        /// extreme promo panel opens when ExtremeSaleOn is 1, and the regular extreme unlock panel
        /// otherwise.
        /// </summary>
        public void OnClickExtreme()
        {
            if (GlobalVars.Instance.extremeUnlocked == 1)
            {
                GlobalVars.Instance.TotalPlays++;
                GlobalVars.Instance.ExtremeMode = true;
                GlobalVars.Instance.SaveData();
                GoogleAnalyticsController.reportGameplayExtremeScreen();
                AudioManager.Instance.PlayMusic(1);
                DOAnimOUT();
                ChangeBGColor();
            }
            else if (GlobalVars.Instance.ExtremeSaleOn == 1)
            {
                Screens[(int)ScreenType.ExtremePromoUnlock].SetActive(true);
                ButtonSelect(ExtremePromoBuyButton);
                GoogleAnalyticsController.reportExtremeUnlockScreen();
            }
            else
            {
                Screens[(int)ScreenType.ExtremeUnlock].SetActive(true);
                ButtonSelect(ExtremeBuyButton);
                GoogleAnalyticsController.reportExtremeUnlockScreen();
            }
            HideMainBanner();
            GoogleAnalyticsController.reportPlayButtonEvent();
        }

        /// <summary>
        /// Only ever sets black. Nothing in this class restores another colour when normal mode
        /// resumes.
        /// </summary>
        public void ChangeBGColor()
        {
            if (GlobalVars.Instance.ExtremeMode)
            {
                cam.backgroundColor = Color.black;
            }
        }

        /// <summary>
        /// The best score is read from the table that matches the mode just played, so an extreme
        /// run is compared with the extreme best.
        /// </summary>
        private void ShowResults()
        {
            int last = Util.GetLastScore();
            int best = 0;
            if (GlobalVars.Instance.ExtremeMode)
            {
                best = Util.GetExtremeBestScore();
            }
            else
            {
                best = Util.GetBestScore();
            }
            ScoreText.text = "Score: " + last;
            BestText.text = "Best: " + best;
            // A tie counts as a new score. With last 12 and best 12 the new-score badge shows,
            // while with last 11 and best 12 it is hidden.
            if (last >= best)
            {
                NewScoreText.SetActive(true);
            }
            else
            {
                NewScoreText.SetActive(false);
            }
            Screens[(int)ScreenType.Results].SetActive(true);
            ButtonSelect(ResultsPlayButton);
            // The banner images are handed over before rotateAd so the rotation can fill both the
            // results and main banners.
            BannerController.Instance.ResultsBanner = ResultsBannerImage;
            BannerController.Instance.MainBanner = MainBannerImage;
            BannerController.Instance.rotateAd();
            GoogleAnalyticsController.reportResultsScreen();
            GoogleAnalyticsController.reportGameOver();

            // An interstitial is due only if AdCounter has reached PlaysPerAd, tries remain, no ad
            // is already playing and ads have not been bought off. With PlaysPerAd 3, the third
            // counted play triggers it and AdCounter restarts at 0.
            if (GlobalVars.Instance.AdCounter >= GlobalVars.Instance.PlaysPerAd && GlobalVars.Instance.Lives > 0 && !GlobalVars.Instance.AdPlaying && GlobalVars.Instance.adsUnlocked == 0)
            {
                bool availableAd = Advertising.IsInterstitialAdReady();
                if (availableAd)
                {
                    GlobalVars.Instance.AdCounter = 0;
                    // A reward still pending from an earlier watch-ad request is paid here, before
                    // the ad starts. RewardAd is then cleared, so the completion handler does not
                    // pay it a second time.
                    if (GlobalVars.Instance.RewardAd)
                    {
                        GlobalVars.Instance.Lives += GlobalVars.Instance.LivesPerAd;
                        TriesText.text = "TRIES\n" + GlobalVars.Instance.Lives;
                        GlobalVars.Instance.SaveData();
                        GlobalVars.Instance.RewardAd = false;
                    }
                    GlobalVars.Instance.AdPlaying = true;
                    Advertising.ShowInterstitialAd();
                }
            }
        }

        /// <summary>
        /// Waits one frame before selecting. Clearing the selection first makes the target receive
        /// a fresh select even if it was already the selected object.
        /// </summary>
        private IEnumerator SelectButtonLater(Button targetButton)
        {
            yield return null;
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(targetButton.gameObject);
        }
        /// <summary>
        /// Each panel has an open and close pair. Opening activates the panel, focuses its main
        /// button and hides the banner, and closing deactivates it, refocuses StartButton and shows
        /// the banner again.
        /// </summary>
        public void OnClickHelp()
        {
            Screens[(int)ScreenType.HelpScreen].SetActive(true);
            ButtonSelect(HelpCloseButton);
            HideMainBanner();
            GoogleAnalyticsController.reportHelpScreen();
            GoogleAnalyticsController.reportHelpButtonEvent();
        }

        public void OnClickHelpClose()
        {
            Screens[(int)ScreenType.HelpScreen].SetActive(false);
            ButtonSelect(StartButton);
            ShowMainBanner();
            GoogleAnalyticsController.reportMainMenuScreen();
        }

        public void OnClickMoreGames()
        {
            Screens[(int)ScreenType.MoreGames].SetActive(true);
            ButtonSelect(MoreGamesCloseButton);
            HideMainBanner();
            GoogleAnalyticsController.reportMoreGamesScreen();
            GoogleAnalyticsController.reportMoreGamesButtonEvent();
        }

        public void OnClickMoreGamesClose()
        {
            Screens[(int)ScreenType.MoreGames].SetActive(false);
            ButtonSelect(StartButton);
            ShowMainBanner();
            GoogleAnalyticsController.reportMainMenuScreen();
        }

        /// <summary>
        /// Opened from the settings panel, which it replaces. Closing returns to the main menu, not
        /// to settings.
        /// </summary>
        public void OnClickCodeEntry()
        {
            Screens[(int)ScreenType.CodeEntry].SetActive(true);
            Screens[(int)ScreenType.Settings].SetActive(false);
            ButtonSelect(CodeEntryButton);
            HideMainBanner();
            GoogleAnalyticsController.reportCodeEntryScreen();
            GoogleAnalyticsController.reportCodeEntryButtonEvent();
        }

        public void OnClickCodeEntryClose()
        {
            Screens[(int)ScreenType.CodeEntry].SetActive(false);
            ButtonSelect(StartButton);
            ShowMainBanner();
            GoogleAnalyticsController.reportMainMenuScreen();
        }

        public void OnClickFacebook()
        {
            Application.OpenURL("https://www.facebook.com/ExampleGamePage/");
            GoogleAnalyticsController.reportFacebookButtonEvent();
        }

        public void OnClickSettings()
        {
            Screens[(int)ScreenType.Settings].SetActive(true);
            ButtonSelect(SettingsCloseButton);
            HideMainBanner();
            GoogleAnalyticsController.reportSettingsScreen();
            GoogleAnalyticsController.reportSettingsButtonEvent();
        }

        public void OnClickSettingsClose()
        {
            Screens[(int)ScreenType.Settings].SetActive(false);
            ButtonSelect(StartButton);
            ShowMainBanner();
            GoogleAnalyticsController.reportMainMenuScreen();
        }

        /// <summary>
        /// Same gating as OnClickPlay, except the mode of the last run is kept. Extreme replays use
        /// track 1 and the black background, and normal replays use track 0. Both cost a try.
        /// </summary>
        public void OnClickResultsPlay()
        {
            Screens[(int)ScreenType.Results].SetActive(false);
            if (GlobalVars.Instance.Lives > 0 || GlobalVars.Instance.gameUnlocked == 1)
            {
                GlobalVars.Instance.SubtractLives();
                if (GlobalVars.Instance.ExtremeMode)
                {
                    AudioManager.Instance.PlayMusic(1);
                    ChangeBGColor();
                }
                else
                {
                    AudioManager.Instance.PlayMusic(0);
                }

                DOAnimOUT();
            }
            else if (GlobalVars.Instance.SaleOn == 1)
            {
                Screens[(int)ScreenType.Promo].SetActive(true);
                ButtonSelect(PromoBuyButton);
                GoogleAnalyticsController.reportPromoScreen();
            }
            else
            {
                Screens[(int)ScreenType.Unlock].SetActive(true);
                ButtonSelect(BuyButton);

                bool availableAd = Advertising.IsInterstitialAdReady();
                if (!availableAd)
                {
                    WatchAdText.text = "Ad Currently Not Available\nPlease Try Again Later";
                }
                else
                {
                    WatchAdText.text = "Watch an Ad for " + GlobalVars.Instance.LivesPerAd + " more tries";
                }
                GoogleAnalyticsController.reportOutOfLivesScreen();
            }

            HideMainBanner();
            GoogleAnalyticsController.reportReplayButtonEvent();
        }

        public void OnClickResultsClose()
        {
            Screens[(int)ScreenType.Results].SetActive(false);
            ButtonSelect(StartButton);
            ShowMainBanner();
            GoogleAnalyticsController.reportMainMenuScreen();
        }

        /// <summary>
        /// Only offered when no tries remain, no ad is running and ads are not bought off. Setting
        /// RewardAd makes InterstitialAdCompletedHandler grant LivesPerAd once the ad closes.
        /// </summary>
        public void OnClickWatchAd()
        {
            if (GlobalVars.Instance.Lives == 0 && !GlobalVars.Instance.AdPlaying && GlobalVars.Instance.adsUnlocked == 0)
            {
                bool availableAd = Advertising.IsInterstitialAdReady();
                if (availableAd)
                {
                    GlobalVars.Instance.RewardAd = true;
                    GlobalVars.Instance.AdCounter = 0;
                    GlobalVars.Instance.AdPlaying = true;
                    EasyMobile.Advertising.ShowInterstitialAd();
                }
            }
        }

        /// <summary>
        /// Buys the tries product. The store reports back through MyTriesCallBack, while
        /// OnClickUnlockBuy buys the full unlock through MyCallBack.
        /// </summary>
        public void OnClickTriesBuy()
        {
            BraneDexIAPStore.Instance.MakePurchase(GlobalVars.Instance.TriesSku, MyTriesCallBack);
            GoogleAnalyticsController.reportBuyTriesEvent(GlobalVars.Instance.TriesSku);
        }

        public void OnClickUnlockBuy()
        {
            BraneDexIAPStore.Instance.MakePurchase(GlobalVars.Instance.LivesSku, MyCallBack);
            GoogleAnalyticsController.reportBuyUnlockEvent(GlobalVars.Instance.LivesSku);
        }

        /// <summary>
        /// A failed purchase changes nothing. Success sets the game, extreme and ad unlock flags
        /// together and saves them, then switches the menu to its unlocked layout, closes the
        /// purchase panels and removes ads.
        /// </summary>
        public void MyCallBack(string sku, bool success, string error)
        {
            if (success)
            {
                GlobalVars.Instance.gameUnlocked = 1;
                GlobalVars.Instance.extremeUnlocked = 1;
                TriesText.gameObject.SetActive(false);
                GlobalVars.Instance.adsUnlocked = 1;
                GlobalVars.Instance.SaveData();
                ShowMainBanner();
                textLast.gameObject.SetActive(false);
                textExtremeBest.gameObject.SetActive(true);
                SetLastText(Util.GetLastScore());
                ExtremeButton.gameObject.SetActive(true);
                Screens[(int)ScreenType.Unlock].SetActive(false);
                Screens[(int)ScreenType.Promo].SetActive(false);

                ButtonSelect(StartButton);
                Advertising.RemoveAds();
                GoogleAnalyticsController.reportBuyUnlockSuccessEvent();
            }
        }

        /// <summary>
        /// A fixed 50 tries are added per purchase, so 3 tries become 53. This purchase also counts
        /// as buying off ads, so interstitials stop.
        /// </summary>
        public void MyTriesCallBack(string sku, bool success, string error)
        {
            if (success)
            {
                GlobalVars.Instance.Lives += 50;
                TriesText.text = "TRIES\n" + GlobalVars.Instance.Lives;
                GlobalVars.Instance.adsUnlocked = 1;
                GlobalVars.Instance.SaveData();
                ShowMainBanner();
                Screens[(int)ScreenType.Unlock].SetActive(false);
                Screens[(int)ScreenType.Promo].SetActive(false);

                ButtonSelect(StartButton);
                Advertising.RemoveAds();
                GoogleAnalyticsController.reportBuyTriesSuccessEvent();
            }
        }

        /// <summary>
        /// Both exits from the purchase panels lead to the thanks panel. This handler and
        /// OnClickUnlockXClose differ only in the analytics event they report.
        /// </summary>
        public void OnClickUnlockClose()
        {
            Screens[(int)ScreenType.Unlock].SetActive(false);
            Screens[(int)ScreenType.Promo].SetActive(false);
            Screens[(int)ScreenType.Thanks].SetActive(true);
            ButtonSelect(ThanksBannerButton);
            GoogleAnalyticsController.reportThanksForPlayingScreen();
            GoogleAnalyticsController.reportBuyExitButtonEvent();
        }

        public void OnClickUnlockXClose()
        {
            Screens[(int)ScreenType.Unlock].SetActive(false);
            Screens[(int)ScreenType.Promo].SetActive(false);
            Screens[(int)ScreenType.Thanks].SetActive(true);
            ButtonSelect(ThanksBannerButton);
            GoogleAnalyticsController.reportThanksForPlayingScreen();
            GoogleAnalyticsController.reportBuyExitXButtonEvent();
        }

        /// <summary>
        /// The banner is rotated again before returning to the main menu.
        /// </summary>
        public void OnClickThanksClose()
        {
            Screens[(int)ScreenType.Thanks].SetActive(false);
            ButtonSelect(StartButton);
            BannerController.Instance.rotateAd();
            ShowMainBanner();
            GoogleAnalyticsController.reportMainMenuScreen();
        }

        public void OnClickFreeLivesClose()
        {
            Screens[(int)ScreenType.FreeLives].SetActive(false);
            ButtonSelect(StartButton);
            ShowMainBanner();
            GoogleAnalyticsController.reportMainMenuScreen();
        }

        /// <summary>
        /// Acts only for unlocked players; for locked players the banner and help image are left as
        /// they are. After a server error the banner stays hidden, as OnEnable left it.
        /// </summary>
        public void ShowMainBanner()
        {
            if (GlobalVars.Instance.gameUnlocked == 1)
            {
                MainBannerButton.SetActive(!GlobalVars.Instance.ServerError);
                HelpImage.SetActive(false);
                return;
            }
        }

        /// <summary>
        /// Like ShowMainBanner, this acts only for unlocked players. For locked players the banner
        /// is left unchanged.
        /// </summary>
        public void HideMainBanner()
        {
            if (GlobalVars.Instance.gameUnlocked == 1)
            {
                MainBannerButton.SetActive(false);
                return;
            }
        }

        /// <summary>
        /// Passes the clicked banner's index straight to BannerController.
        /// </summary>
        public void MoreGamesBannerClick(int index)
        {
            BannerController.Instance.OnBannerClicked(index);
        }

        /// <summary>
        /// Each language handler switches Util's strings, refreshes every translated label and the
        /// selected-language marker, and reports the choice.
        /// </summary>
        public void LanguageENGLISHClicked()
        {
            Util.SetText(Util.LanguageType.ENGLISH);
            SetLangText();
            GoogleAnalyticsController.reportLanguageClickEvent("ENGLISH");
        }

        public void LanguageFRENCHClicked()
        {
            Util.SetText(Util.LanguageType.FRENCH);
            SetLangText();
            GoogleAnalyticsController.reportLanguageClickEvent("FRENCH");
        }

        public void LanguageSPANISHClicked()
        {
            Util.SetText(Util.LanguageType.SPANISH);
            SetLangText();
            GoogleAnalyticsController.reportLanguageClickEvent("SPANISH");
        }

        public void LanguageGERMANClicked()
        {
            Util.SetText(Util.LanguageType.GERMAN);
            SetLangText();
            GoogleAnalyticsController.reportLanguageClickEvent("GERMAN");
        }

        public void LanguagePORTClicked()
        {
            Util.SetText(Util.LanguageType.PORT);
            SetLangText();
            GoogleAnalyticsController.reportLanguageClickEvent("PORT");
        }

        /// <summary>
        /// Flips the flag and the off marker together, so the marker stays in step with soundsOn.
        /// </summary>
        public void OnSoundClicked()
        {
            GlobalVars.Instance.soundsOn = !GlobalVars.Instance.soundsOn;
            SoundX.SetActive(!GlobalVars.Instance.soundsOn);
            GoogleAnalyticsController.reportSoundToggleEvent(GlobalVars.Instance.soundsOn);
        }

        /// <summary>
        /// Indexed by the integer value of Util.Language, so the list needs one marker per
        /// language, in the enum's order.
        /// </summary>
        public List<GameObject> LanguageMarkers;

        /// <summary>
        /// Call again after every language change, because labels are plain assignments and do not
        /// follow Util by themselves.
        /// </summary>
        public void SetLangText()
        {
            HelpText.text = Util.HelpText;
            HelpImageText.text = Util.HelpText;
            UnlockText.text = Util.UnlockText;
            ThanksText.text = Util.ThanksText;

            // The button shows the localized buy word above the price, for example "Buy" on the
            // first line and the unlock price on the second.
            BuyButtonText.text = Util.BuyText + "\n" + GlobalVars.Instance.PriceUnlock;
            TriesButtonText.text = Util.BuyText + "\n" + GlobalVars.Instance.PriceTries;

            PromoUnlockText.text = Util.UnlockText;
            CancelButtonText.text = Util.CancelText;
            SetLangMarkers();
        }

        /// <summary>
        /// All markers are hidden first so that only the current language's marker stays lit.
        /// </summary>
        void SetLangMarkers()
        {
            for (int i = 0; i < LanguageMarkers.Count; i++)
            {
                LanguageMarkers[i].SetActive(false);
            }
            LanguageMarkers[(int)Util.Language].SetActive(true);
        }

        #region DeclaredThreeRewardMethods
        /// <summary>
        /// Runs for every completed interstitial, forced or requested. It always clears AdPlaying,
        /// and it grants LivesPerAd only when the ad was a watch-ad request.
        /// </summary>
        void InterstitialAdCompletedHandler(InterstitialAdNetwork network, AdLocation location)
        {
            GlobalVars.Instance.AdPlaying = false;
            if (GlobalVars.Instance.RewardAd)
            {
                GlobalVars.Instance.Lives += GlobalVars.Instance.LivesPerAd;
                TriesText.text = "TRIES\n" + GlobalVars.Instance.Lives;
                GlobalVars.Instance.SaveData();
                GlobalVars.Instance.RewardAd = false;
                // After a rewarded ad the player is moved from the unlock panel to the thanks
                // panel.
                OnClickUnlockClose();
            }
            Debug.Log("Interstitial ad has been closed.");
            GoogleAnalyticsController.reportInterstitialAdComplete();
        }
        #endregion

        /// <summary>
        /// Indexed by ScreenType. The list needs one entry per ScreenType, and reordering it
        /// changes which panel every handler opens.
        /// </summary>
        public List<GameObject> Screens;

        /// <summary>
        /// The Screens index of each panel, so this enum and the list order have to be kept in
        /// step by hand.
        /// </summary>
        public enum ScreenType
        {
            /// <summary>
            /// HelpScreen is value 0 and ExtremePromoUnlock is value 10, so Screens needs at least
            /// 11 entries with the help panel first.
            /// </summary>
            HelpScreen,
            MoreGames,
            Settings,
            Results,
            Unlock,
            Thanks,
            Promo,
            FreeLives,
            CodeEntry,
			ExtremeUnlock,
			ExtremePromoUnlock
        }

        #region UI RectTransform
        /// <summary>
        /// Optional. AnimVerySimpleShare skips the animation when this is unassigned.
        /// </summary>
        public RectTransform buttonVerySimpleShare;

        /// <summary>
        /// The four events are invoked without a null check, so each must stay serialized on the
        /// component.
        /// </summary>
        [SerializeField]
        public OnUIAnimInStartHandler OnUIAnimInStart;

        [SerializeField]
        public OnUIAnimInEndHandler OnUIAnimInEnd;

        [SerializeField]
        public OnUIAnimOUTStartHandler OnUIAnimOutStart;

        [SerializeField]
        public OnUIAnimOUTEndHandler OnUIAnimOutEnd;
        #endregion

        public Button StartButton;
        public Button ExtremeButton;
        public Text VersionText;
        public Text TriesText;
        public Text FreeLivesText;
        public Button FreeLivesCloseButton;
        public Button FacebookButton;
        /// <summary>
        /// Found in OnEnable rather than assigned in the inspector.
        /// </summary>
        private Camera cam;
        public Button MoreGamesButton;
        public Button ResultsBannerButton;
        public Text ScoreText;
        public Text BestText;
        public Button ResultsPlayButton;
        public GameObject NewScoreText;
        public Button HelpCloseButton;
        public Button MoreGamesCloseButton;
        public Button CodeEntryButton;
        public Button SettingsCloseButton;
        public Button BuyButton;
        public Button PromoBuyButton;
        public Text WatchAdText;
        public Button ExtremeBuyButton;
        public Button ExtremePromoBuyButton;
        public Button ThanksBannerButton;
        public Image ResultsBannerImage;
        public Image MainBannerImage;
        /// <summary>
        /// Shown or hidden only through ShowMainBanner and HideMainBanner, apart from the
        /// server-error case in OnEnable.
        /// </summary>
        public GameObject MainBannerButton;
        public GameObject HelpImage;
        public GameObject SoundX;

        public Text HelpText;
        public Text HelpImageText;
        public Text UnlockText;
        public Text ThanksText;
        public Text BuyButtonText;
        public Text TriesButtonText;
        public Text PromoUnlockText;
        public Text PromoButtonSaleText;
        public Text PromoButtonPriceText;
        public Text CancelButtonText;

        public Image scoreIngamebg;
        public Text scoreIngame;

        /// <summary>
        /// When false, the menu stays where the scene placed it until DOAnimIN is called elsewhere.
        /// </summary>
        public bool doAnimInAtStart = true;

        /// <summary>
        /// Layout components listed here are disabled before every slide-in so the layout system
        /// does not reposition the elements the tweens move.
        /// </summary>
        public LayoutGroup[] layoutGroupToDesactivateAtStart;
        public ContentSizeFitter[] contentSizeFitterToDesactivateAtStart;
        public LayoutElement[] layoutElementToDesactivate;
        /// <summary>
        /// Elements that drop in from above and rise out of view. They must all be non-null,
        /// because the loops read each element's components without a check.
        /// </summary>
        public RectTransform[] toAnimateFromTop;
        /// <summary>
        /// Alternating elements enter and leave on opposite sides. Even indices use the left and
        /// odd indices the right.
        /// </summary>
        public RectTransform[] toAnimateHorizontaly;


        /// <summary>
        /// textLast is shown to locked players, while unlocked players get textExtremeBest in its
        /// place.
        /// </summary>
        public Text textLast;
        public Text textBest;
        public Text textExtremeBest;

        /// <summary>
        /// The fixed step is set to 1/60 s and the longest allowed frame step to three times that,
        /// about 0.05 s. self and the hidden score label are set up here, before any Start or
        /// static call relies on them.
        /// </summary>
        private void Awake()
        {
            System.GC.Collect();
            Time.fixedDeltaTime = 1f / 60f;
            Time.maximumDeltaTime = 3 * Time.fixedDeltaTime;
            DesactivateUIFitter();
            self = this;
            // Parks the in-game score off screen so it can slide in when a round begins.
            SetInGameScoreOut();
        }

        // Use this for initialization
        void Start()
        {
            if (doAnimInAtStart)
            {
                DOAnimIN();
            }
            // English is applied through its click handler so the labels are filled at launch. The
            // handler also reports a language click to analytics.
            if (Util.Language == Util.LanguageType.ENGLISH)
            {
                LanguageENGLISHClicked();
            }
            // In first-run debug mode the stored scores are wiped at every start.
            if (GlobalVars.Instance.FIRSTRUNDEBUG)
            {
                Util.ResetScores();
            }
        }

        /// <summary>
        /// The two slide groups run in parallel and share two local flags through their callbacks.
        /// Whichever group finishes second raises OnUIAnimInEnd, so the event fires once per call.
        /// If either array is empty or null, its callback never runs and the end event is not
        /// raised.
        /// </summary>
        public void DOAnimIN()
        {
            AnimVerySimpleShare(true);

            DesactivateUIFitter();
            OnUIAnimInStart.Invoke();

            var animFromTopFinished = false;
            var animHorizontallyFinished = false;

            AnimateINFromTop(() =>
            {
                animFromTopFinished = true;
                if (animFromTopFinished && animHorizontallyFinished)
                {
                    animFromTopFinished = animHorizontallyFinished = false;
                    OnUIAnimInEnd.Invoke();
                }
            });

            AnimateINHorizontaly(() =>
            {
                animHorizontallyFinished = true;
                if (animFromTopFinished && animHorizontallyFinished)
                {
                    animFromTopFinished = animHorizontallyFinished = false;
                    OnUIAnimInEnd.Invoke();
                }
            });
        }

        /// <summary>
        /// Each element is lifted to twice the screen height, made transparent and dropped to y 0
        /// over 0.5 s. Starts are staggered by 0.1 s, so with three elements the last starts at 0.7
        /// s and lands at 1.2 s. The callback runs when the count reaches the array length.
        /// </summary>
        private void AnimateINFromTop(Action callback)
        {
            DesactivateUIFitter();
            var countCompleted = 0;
            if (toAnimateFromTop == null || toAnimateFromTop.Length == 0)
            {
                return;
            }

            for (var i = 0; i < toAnimateFromTop.Length; i++)
            {
                var rectTransform = toAnimateFromTop[i];
                var localPosition = rectTransform.localPosition;
                // At a screen height of 1080 this places the element at y 2160, well above the
                // visible area.
                localPosition.y = Screen.height * 2;
                rectTransform.localPosition = localPosition;

                var cg = rectTransform.GetComponent<CanvasGroup>();
                if (cg != null)
                {
                    cg.alpha = 0;
                }

                // The fade is started in OnStart, so the element stays invisible through its delay
                // and appears only as it begins to move.
                rectTransform.DOLocalMoveY(0, .5f, false)
                    .SetDelay(.5f + (i * .1f))
                    .OnStart(() =>
                    {
                        if (cg != null)
                        {
                            cg.DOFade(1f, .2f);
                        }
                    })
                    .OnComplete(() =>
                    {
                        countCompleted++;
                        if (countCompleted >= toAnimateFromTop.Length && callback != null)
                        {
                            callback();
                        }
                    });
            }
        }

        /// <summary>
        /// Even indices start at minus twice the screen width and odd indices at plus twice, then
        /// both move to x 0 with the same staggered delays as the vertical group.
        /// </summary>
        private void AnimateINHorizontaly(Action callback)
        {
            var countCompleted = 0;
            if (toAnimateHorizontaly == null || toAnimateHorizontaly.Length == 0)
            {
                return;
            }

            for (var i = 0; i < toAnimateHorizontaly.Length; i++)
            {
                var rectTransform = toAnimateHorizontaly[i];
                if (i % 2 == 0)
                {
                    //Gauche
                    if (rectTransform != null)
                        rectTransform.localPosition = new Vector2(-Screen.width * 2, rectTransform.localPosition.y);
                }
                else
                {
                    //Droite
                    if (rectTransform != null)
                        rectTransform.localPosition = new Vector2(Screen.width * 2, rectTransform.localPosition.y);
                }

                if (rectTransform != null)
                {
                    var cg = rectTransform.GetComponent<CanvasGroup>();
                    if (cg != null)
                    {
                        cg.alpha = 0;
                    }

                    rectTransform.DOLocalMoveX(0, .5f, false)
                        .SetDelay(.5f + (i * .1f))
                        .OnStart(() =>
                        {
                            if (cg != null)
                            {
                                cg.DOFade(1f, .5f);
                            }
                        })
                        .OnComplete(() =>
                        {
                            countCompleted++;
                            if (countCompleted >= toAnimateHorizontaly.Length && callback != null)
                            {
                                callback();
                            }
                        });
                }
                else
                {
                    // A null entry counts as finished at once, so the callback still fires when
                    // every non-null element has landed.
                    countCompleted++;
                    if (countCompleted >= toAnimateHorizontaly.Length && callback != null)
                    {
                        callback();
                    }
                }
            }
        }

        /// <summary>
        /// Static entry point that lets other code move the in-game score away without holding a
        /// reference to this component.
        /// </summary>
        public static void DOAnimOutScore()
        {
            self.DOAnimOutScoreInGame();
        }

        public void DOAnimOutScoreInGame()
        {
            scoreIngame.DOKill(false);
            scoreIngamebg.DOKill(false);

            var r = scoreIngame.GetComponent<RectTransform>();
            var rbg = scoreIngamebg.GetComponent<RectTransform>();

            // SetTarget ties the tweens to the Text and Image, so the DOKill calls on those
            // objects at the top of the score methods can stop them.
            r.DOLocalMoveY(Screen.height * 2, .5f, false)
                .SetDelay(.5f)
                .SetTarget(scoreIngame);

            rbg.DOLocalMoveY(Screen.height * 2, .5f, false)
                .SetDelay(.5f)
                .SetTarget(scoreIngamebg);
        }

        /// <summary>
        /// Starts the in-game score sliding in while the menu leaves. OnUIAnimOutEnd fires once,
        /// when the later of the two exit groups completes.
        /// </summary>
        public void DOAnimOUT()
        {
            AnimVerySimpleShare(false);

            DOAnimInScoreInGame();
            OnUIAnimOutStart.Invoke();

            var animFromTopFinished = false;
            var animHorizontallyFinished = false;
            AnimateOUTFromTop(() =>
            {
                animFromTopFinished = true;
                if (animFromTopFinished && animHorizontallyFinished)
                {
                    animFromTopFinished = animHorizontallyFinished = false;
                    OnUIAnimOutEnd.Invoke();
                }
            });

            AnimateOUTHorizontaly(() =>
            {
                animHorizontallyFinished = true;
                if (animFromTopFinished && animHorizontallyFinished)
                {
                    animFromTopFinished = animHorizontallyFinished = false;
                    OnUIAnimOutEnd.Invoke();
                }
            });
        }

        /// <summary>
        /// Exit starts sooner and is tighter than entry, with a delay of 0.1 s plus 0.03 s per
        /// element, so the fifth element (i = 4) leaves after 0.22 s. Opacity is reset to 1 first
        /// so the fade runs from fully visible.
        /// </summary>
        private void AnimateOUTFromTop(Action callback)
        {
            var countCompleted = 0;
            if (toAnimateFromTop == null || toAnimateFromTop.Length == 0)
            {
                return;
            }

            for (var i = 0; i < toAnimateFromTop.Length; i++)
            {
                var rectTransform = toAnimateFromTop[i];

                var cg = rectTransform.GetComponent<CanvasGroup>();
                if (cg != null)
                {
                    cg.alpha = 1;
                }

                rectTransform.DOLocalMoveY(Screen.height * 2, .5f, false)
                    .SetDelay(.1f + (i * .03f))
                    .OnStart(() =>
                    {
                        if (cg != null)
                        {
                            cg.DOFade(0, .5f);
                        }
                    })
                    .OnComplete(() =>
                    {
                        countCompleted++;
                        if (countCompleted >= toAnimateFromTop.Length && callback != null)
                        {
                            callback();
                        }
                    });
            }
        }

        private void AnimateOUTHorizontaly(Action callback)
        {
            var countCompleted = 0;
            if (toAnimateHorizontaly == null || toAnimateHorizontaly.Length == 0)
            {
                return;
            }

            for (var i = 0; i < toAnimateHorizontaly.Length; i++)
            {
                var rectTransform = toAnimateHorizontaly[i];

                var side = 1;

                // Even indices leave to the left and odd ones to the right. Index 3 goes to plus
                // four screen widths after a 0.19 s delay.
                if (i % 2 == 0)
                {
                    side = -1;
                }

                var cg = rectTransform.GetComponent<CanvasGroup>();
                if (cg != null)
                {
                    cg.alpha = 1;
                }

                // The exit targets four screen widths, further than the two widths used on entry.
                // DOAnimIN therefore restarts from two widths rather than from where the element
                // was left.
                rectTransform.DOLocalMoveX(side * Screen.width * 4, .5f, false)
                    .SetDelay(.1f + (i * .03f))
                    .OnStart(() =>
                    {
                        if (cg != null)
                        {
                            cg.DOFade(0, .5f);
                        }
                    })
                    .OnComplete(() =>
                    {
                        countCompleted++;
                        if (countCompleted >= toAnimateHorizontaly.Length && callback != null)
                        {
                            callback();
                        }
                    });
            }
        }

        /// <summary>
        /// Snaps both score objects to twice the screen height with no tween, after killing any
        /// running move so it cannot undo the snap.
        /// </summary>
        private void SetInGameScoreOut()
        {
            scoreIngame.DOKill(false);
            scoreIngamebg.DOKill(false);

            var r = scoreIngame.GetComponent<RectTransform>();
            var rbg = scoreIngamebg.GetComponent<RectTransform>();

            var localPosition = r.localPosition;
            localPosition.y = Screen.height * 2;
            r.localPosition = localPosition;

            var localPositionBg = rbg.localPosition;
            localPositionBg.y = Screen.height * 2;
            rbg.localPosition = localPositionBg;
        }

        public void DOAnimInScoreInGame()
        {
            scoreIngame.DOKill(false);
            scoreIngamebg.DOKill(false);

            // Resetting to the parked position first means the slide always starts from above,
            // even if the label was mid-tween or already on screen.
            SetInGameScoreOut();
            var r = scoreIngame.GetComponent<RectTransform>();
            var rbg = scoreIngamebg.GetComponent<RectTransform>();

            r.DOLocalMoveY(0, .5f, false)
                .SetDelay(.5f)
                .SetTarget(scoreIngame);

            rbg.DOLocalMoveY(0, .5f, false)
                .SetDelay(.5f)
                .SetTarget(scoreIngamebg);
        }

        /// <summary>
        /// Tweens here target the RectTransforms, so they are killed through the RectTransforms,
        /// separately from the slide tweens bound to the Text and Image.
        /// </summary>
        public static void SetScore(int score)
        {
            var t = self.scoreIngame;
            var imgBgt = self.scoreIngamebg;
            t.text = "" + score;

            // Earlier pulses are killed and the scale reset so rapid score changes never leave the
            // label or its background stuck enlarged.
            t.rectTransform.DOKill(false);
            imgBgt.rectTransform.DOKill(false);

            t.transform.localScale = Vector3.one;
            imgBgt.transform.localScale = Vector3.one;

            // A zero score, as at the start of a round, updates the text without a pulse.
            if (score == 0)
            {
                return;
            }

            // Scales to 1.5 with an InBack ease over 0.3 s, then yoyos back, so the pulse ends at
            // normal size after 0.6 s.
            t.rectTransform.DOScale(Vector2.one * 1.5f, .3f)
                .SetEase(Ease.InBack)
                .SetLoops(2, LoopType.Yoyo);

            imgBgt.rectTransform.DOScale(Vector2.one * 1.5f, .3f)
                .SetEase(Ease.InBack)
                .SetLoops(2, LoopType.Yoyo);
        }

        public static void SetUIBestScore(int point)
        {
            self.SetBestText(point);
        }

        public static void SetUILastScore(int point)
        {
            self.SetLastText(point);
        }

        /// <summary>
        /// Each array is optional. Null or empty arrays are skipped, but every listed entry must be
        /// assigned.
        /// </summary>
        private void DesactivateUIFitter()
        {
            if (layoutGroupToDesactivateAtStart != null && layoutGroupToDesactivateAtStart.Length > 0)
            {
                foreach (var lg in layoutGroupToDesactivateAtStart)
                {
                    lg.enabled = false;
                }
            }

            if (contentSizeFitterToDesactivateAtStart != null && contentSizeFitterToDesactivateAtStart.Length > 0)
            {
                foreach (var csf in contentSizeFitterToDesactivateAtStart)
                {
                    csf.enabled = false;
                }
            }

            if (layoutElementToDesactivate != null && layoutElementToDesactivate.Length > 0)
            {
                foreach (var le in layoutElementToDesactivate)
                {
                    le.enabled = false;
                }
            }
        }

        public void SetBestText(int point)
        {
            textBest.text = "Best\n " + point;
        }

        public void SetExtremeBestText(int point)
        {
            textExtremeBest.text = "Best\n " + point;
        }
        

        /// <summary>
        /// For unlocked players the tries label is reused to show the last score, since their tries
        /// no longer matter.
        /// </summary>
        public void SetLastText(int point)
        {
            textLast.text = "Last\n " + point;

            if (GlobalVars.Instance.gameUnlocked == 1)
            {
                TriesText.text = "Last\n " + point;
            }
        }

        #region UI animation event
        /// <summary>
        /// Concrete, serializable UnityEvent types, so the four animation events can be wired in
        /// the inspector.
        /// </summary>
        [Serializable]
        public class OnUIAnimInStartHandler : UnityEvent { }

        [Serializable]
        public class OnUIAnimInEndHandler : UnityEvent { }

        [Serializable]
        public class OnUIAnimOUTStartHandler : UnityEvent { }

        [Serializable]
        public class OnUIAnimOUTEndHandler : UnityEvent { }
        #endregion
    }
}
