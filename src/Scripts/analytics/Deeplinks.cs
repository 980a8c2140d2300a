/*
 * Carries out short text commands, called deeplinks, by acting on objects in the current scene.
 * ProcessSavedDeeplink consumes the pending static savedDeeplink: it passes it to Process and
 * clears it. It then holds onComplete back, through a coroutine on the registered instance, until
 * deeplinkPopupOpen is false. Process recognizes two patterned forms, "iap-<product>-<amount>",
 * which buys through DeeplinkPurchasing and grants coins on completion, and "grantCoins-<amount>"
 * with an optional second part that is opened as a URL. Any other text is matched against a fixed
 * list of command names. The first Deeplinks to wake becomes the static instance, and several
 * paths need it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using UnityEngine;
using QuameVio.Lannodex;

namespace Sony
{
    public class Deeplinks : MonoBehaviour
    {
        /// <summary>
        /// Holds a link until ProcessSavedDeeplink consumes it; an empty string means nothing is
        /// pending and matches no command in Process.
        /// </summary>
        public static string savedDeeplink = string.Empty;
        /// <summary>
        /// Set true only by ProcessSavedDeeplink, for the shop and settings commands;
        /// WaitForDeeplinkDismissal waits until other code sets it back to false.
        /// </summary>
        public static bool deeplinkPopupOpen = false;

        [SerializeField]
        private DeeplinkPurchasing purchaseService;

        private static Deeplinks instance;
         

        /// <summary>
        /// The first caller becomes the instance; later calls, including from other Deeplinks
        /// objects, leave it unchanged.
        /// </summary>
        public void Init()
        {
            if (instance == null)
            {
                instance = this;
            }
        }

        // The publisher layer's start-up called Init; nothing in the game does, so the scene's Deeplinks starts itself.
        void Awake() { Init(); }

        public static void ProcessSavedDeeplink(Action onComplete)
        {
            // Set before Process opens the popup, so the wait below sees it as open from the
            // start.
            deeplinkPopupOpen = (savedDeeplink == "showShop" || savedDeeplink == "showSettings");

            Process(savedDeeplink);
            // Clearing here keeps a later call from running the same link twice.
            savedDeeplink = string.Empty; // processed once: a later visit of the collection must not grant it again

            if (instance != null)
            {
                instance.StartCoroutine(instance.WaitForDeeplinkDismissal(onComplete));
            }
            else
            {
                // Without a registered instance there is no object to run the wait on, so the
                // callback runs at once.
                if (onComplete != null) onComplete();
            }
        }

        public static void Process(string link)
        {
            // Every link triggers these scene-wide lookups; each branch below uses only the
            // objects it needs.
            CollectionHudManager colHud = FindObjectOfType<CollectionHudManager>();
            CollectionController colController = FindObjectOfType<CollectionController>();
            LannodexActualGame lannodexActualGame = FindObjectOfType<LannodexActualGame>();
            MivilinInventory inventory = FindObjectOfType<MivilinInventory>();

            // Contains rather than a prefix test, so the marker matches anywhere in the link.
            // Example: "iap-combo1-500" becomes "combo1-500", splits into "combo1" and "500", and
            // buys combo1 with a 500-coin reward.
            if (link.Contains("iap-"))
            {
                int rewardAmount;
                string linkwithrewardamount = link.Replace("iap-", string.Empty);
                Debug.Log(linkwithrewardamount);
                string[] decodedLink = linkwithrewardamount.Split('-');

                if (int.TryParse(decodedLink[1].ToString(), out rewardAmount))
                {
                    // Coins are added and saved only when DeeplinkPurchasing calls this back,
                    // after verification passes or its wait runs out.
                    System.Action onComplete = () =>
                    {
                        colHud.OpenPurchaseSuccessPopup(rewardAmount);
                        inventory.AddCoins(rewardAmount, CoinEffector.BUYCOINS);
                        inventory.GetComponent<LannodexSaveService>().Save();
                    };

                    instance.purchaseService.Purchase(decodedLink[0], onComplete, rewardAmount);
                }
                else
                {
                    Debug.Log("CANNOT PARSE IAM REWARD AMOUNT.");
                }
            }
            else if (link.Contains("grantCoins-"))
            {
                int rewardAmount = 0;
                link = link.Replace("grantCoins-", string.Empty);
                // "grantCoins-250" splits into one part and grants 250 coins; a URL is opened only
                // when the split gives exactly two parts, so a URL with a hyphen in it is not
                // opened.
                string[] decodedLink = link.Split('-');

                // A failed parse grants nothing, but the URL step below still runs.
                if (int.TryParse(decodedLink[0], out rewardAmount))
                {
                    colHud.OpenPurchaseSuccessPopup(rewardAmount);
                    inventory.AddCoins(rewardAmount, CoinEffector.BUYCOINS);
                    inventory.GetComponent<LannodexSaveService>().Save();
                }
                else
                {
                    Debug.Log("CANNOT PARSE IAM REWARD AMOUNT");
                }

                if (decodedLink.Length == 2)
                {
                    Application.OpenURL(decodedLink[1]);
                }
            }
            else
            {
                // The remaining names must match exactly; any other text does nothing.
                switch (link)
                {
                    // Email Support
                    case "emailSupport":
                        instance.EmailSupport();
                        break;

                    // Coin Shop
                    case "showShop":
                        // The shop opens through whichever controller belongs to the active scene;
                        // in other scenes nothing happens.
                        Scene activeScene = SceneManager.GetActiveScene();
                        if (activeScene.name == "Collection")
                        {
                            colHud.HandleCoinShopRequested();
                        }
                        else if (activeScene.name == "LannodexGameplay")
                        {
                            lannodexActualGame.OpenCoinStoreFromDeeplink();
                        }
                        break;

                    // Settings
                    case "showSettings":
                        Scene whatScene = SceneManager.GetActiveScene();
                        if (whatScene.name == "Collection")
                        {
                            colController.OpenSettingsPopup();
                        }
                        break;

                    // App Store
                    case "showAppStore":
                        Application.OpenURL("https://play.google.com/store/apps/details?id=com.telbetra.smurfslostvillage");
                        break;

                    // More Games
                    case "showMoreGames":
                        Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
                        break;

                    // Push Notifications Permission
                    case "requestPushPermission":
                        SonyGames.RegisterForPushNotificationsIos();
                        break;

                    // Bonus Mission
                    case "showBonusMission":
                        // The bonus mission HUD is looked up only here, and only in the Collection
                        // scene.
                        Scene unicorn = SceneManager.GetActiveScene();
                        if (unicorn.name == "Collection")
                        {
                            BonusMissionHud bmHud = FindObjectOfType<BonusMissionHud>();
                            bmHud.AnnounceBonusMissionHudClicked();
                        }
                        break;

                    // --Facebook--
                    // Connect
                    case "connectFacebook":
                        string[] permissions = new string[] { "public_profile", "email", "user_friends" };
                        FbService.instance.Login(permissions);
                        break;
                }
            }
        }

        /// <summary>
        /// Checks once per frame, so onComplete runs on the first frame after the flag is cleared.
        /// </summary>
        private IEnumerator WaitForDeeplinkDismissal(Action onComplete)
        {
            while (deeplinkPopupOpen == true)
            {
                yield return null;
            }

            if (onComplete != null) onComplete();
        }

        private void EmailSupport()
        {
            LannodexSaveService saveService = FindObjectOfType<LannodexSaveService>();

            // EscapeURL encodes spaces as '+', which a mail client would show as-is in a mailto
            // URL, so they are changed to %20.
            string subject = WWW.EscapeURL("Lannodex");
            subject = subject.Replace("+", "%20");

            string fbId = string.Empty;
            if (Facebook.Unity.AccessToken.CurrentAccessToken != null)
                fbId = Facebook.Unity.AccessToken.CurrentAccessToken.UserId;

            // The login check overrides the token lookup above: a logged-out user is reported as
            // "(Not Logged In)" even when a token exists.
            if (Facebook.Unity.FB.IsLoggedIn)
            {
                fbId = Facebook.Unity.AccessToken.CurrentAccessToken.UserId + " (Logged In)";
            }
            else
            {
                fbId = "(Not Logged In)";
            }

            // The body gathers the device, save-file and social ids and the version details, then
            // gets the same escaping as the subject.
            string bodyContents = "Add any additional details of the issue here\n\nDevice ID: " +
                              SystemInfo.deviceUniqueIdentifier +
                              "\nUser ID: " +
                              saveService.userId +
                              "\nFacebook ID: " +
                              fbId +
                              "\nDevice Version: " +
                              SystemInfo.deviceModel +
                              "\nClient Version: " +
                              CurrentBundleVersion.version +
                              "\nOS: " +
                              SystemInfo.operatingSystem;

            bodyContents = WWW.EscapeURL(bodyContents);
            bodyContents = bodyContents.Replace("+", "%20");

            string email = "gamesupport@support.example";

            string encodedURL = "mailto:" + email + "?subject=" + subject
                    + "&body=" + bodyContents;

            Application.OpenURL(encodedURL);
        }
    }
}
