using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing.Security;

using DeltaDNA;
using QuameVio.Lannodex;

using com.adjust.sdk;
using com.adjust.sdk.purchase;

namespace Sony
{
	public class Analytics : MonoBehaviour
	{
		[SerializeField]
		private bool debugLogging;

                [SerializeField]
                private bool fireEventsInEditor;

                private static Analytics instance;

                private static LannodexSaveService m_saveService;

                private static LannodexSaveService SaveService
                {
                    get
                    {
                        if (m_saveService == null)
                        {
                            m_saveService = FindObjectOfType<LannodexSaveService>();
                        }
                        return m_saveService;
                    }
                }

                [SerializeField]
                private MivilinDatabase m_mivilinDatabase;

                public static Action<PurchaseVerificationState> onVerificationCompleted;

                public void Init()
                {
                    if (instance != null) return;
                    instance = this;

                    if (DDNA.Instance == null)
                    {
                        LogIt.Error("Analytics", "Init has a null DDNA.Instance");
                        return;
                    }

                    DDNA.Instance.SetLoggingLevel(DeltaDNA.Logger.Level.ERROR);

                    DDNA.Instance.ClientVersion = CurrentBundleVersion.version;

                    DDNA.Instance.StartSDK(SonyGames.DDNA_ENV_KEY,
                                            "https://collect-placeholder.deltadna.net/collect/api",   // Collect URL
                                        "https://engage-placeholder.deltadna.net",                // Engage URL
                                        SystemInfo.deviceUniqueIdentifier);
                }

                // The publisher layer's start-up called Init; nothing in the game does, so the scene's Analytics starts itself.
                void Awake() { Init(); }

                void Start()
                {
                    DDNA_Custom_Event("userStats");
                }

                static void RecordEvent(GameEvent ge)
                {
                    try
                    {
                        if (ge == null)
                        {
                            LogIt.Error("Analytics", "null ge");
                            return;
                        }
                        ge.AddParam("clientVersion", CurrentBundleVersion.version);

                        if (SaveService != null && SaveService.playerData != null)
                        {
                            ge.AddParam("userLives", SaveService.playerData.hearts);
                            ge.AddParam("userCoins", SaveService.playerData.coins);
                            ge.AddParam("levelNumber", SaveService.playerData.lastLevelCompleted + 1);
                        }

                        if (instance.debugLogging)
                        {
                            string s = "> Analytics event logged. Schema: " + ge.Name;

                            Dictionary<string, object> eventParams = ((Dictionary<string, object>)ge.AsDictionary()["eventParams"]);
                            if (eventParams != null)
                            {
                                foreach (KeyValuePair<string, object> item in eventParams)
                                {
                                    s += "\n    " + item.Key + " : " + item.Value;
                                }
                                s += "\n\n";

                                Debug.Log(s);
                            }
                        }

                        bool enableLogging = false;
                        if (DDNA.Instance == null)
                        {
                            LogIt.Error("Analytics", "null DDNA.Instance");
                            return;
                        }
                        else
                        {
#if UNITY_EDITOR
                            enableLogging = instance.fireEventsInEditor;
#else
                        enableLogging = true;
#endif
                            if (enableLogging) DDNA.Instance.RecordEvent(ge);
                        }
                    }
                    catch (Exception e)
                    {
                        LogIt.Error("Analytics", "RecordEvent got " + e + ": " + e.Message);
                    }
                }

                static void RecordEvent(Transaction t)
                {
                    t.AddParam("clientVersion", CurrentBundleVersion.version);
                    t.AddParam("userLives", SaveService.playerData.hearts);
                    t.AddParam("userCoins", SaveService.playerData.coins);
                    t.AddParam("levelNumber", SaveService.playerData.lastLevelCompleted + 1);

                    if (instance.debugLogging)
                    {
                        string s = "> Analytics event logged. Schema: " + t.Name;

                        Dictionary<string, object> eventParams = ((Dictionary<string, object>)t.AsDictionary()["eventParams"]);
                        foreach (KeyValuePair<string, object> item in eventParams)
                        {
                            s += "\n    " + item.Key + " : " + item.Value;
                        }
                        s += "\n\n";

                        Debug.Log(s);
                    }

                    DDNA.Instance.RecordEvent(t);
                }

                public static void DDNA_Basic_Event(string buttonName)
                {
                    GameEvent ge = new GameEvent("basicEvent");
                    ge.AddParam("elementName", buttonName);

                    RecordEvent(ge);
                }

                // payload is a list of key/value pairs, they will be added into a Dictionary.
                public static void DDNA_Custom_Event(string eventName, Dictionary<string, object> payload = null)
                {
                    GameEvent ge = new GameEvent(eventName);

                    if (payload != null)
                    {
                        foreach (KeyValuePair<string, object> pair in payload)
                        {
                            ge.AddParam(pair.Key, pair.Value);
                        }
                    }

                    RecordEvent(ge);

                    if (eventName == "levelComplete")
                    {
                        DDNA_Custom_Event("userStats", new Dictionary<string, object>() {
                                { "userLevel", SaveService.playerData.lastLevelCompleted + 1 }
                            });
                    }
                }

                public static void DDNA_MivilinUnlocked_Event(string mivilinName)
                {
                    if (instance.m_mivilinDatabase == null)
                    {
                        LogIt.Error("Analytics", "null m_mivilinDatabase");
                        return;
                    }

                    int levelIndex = SaveService.playerData.highestLevelCompletedIndex + 1;
                    int npcCount = instance.m_mivilinDatabase.GetCollectedNpcCount(levelIndex);

                    DDNA_Custom_Event("mivilinUnlocked", new Dictionary<string, object>() {
                            { "mivilin", mivilinName },
                            { "amount", npcCount }
                        });
                }

                public static void DDNA_BonusMission_Event(string missionId, BonusMissionEffector effector, int progress, int goal)
                {
                    DDNA_Custom_Event("bonusMission", new Dictionary<string, object>() {
                            { "missionID", missionId },
                            { "missionEffector", effector.ToString() },
                            { "missionProgress", progress },
                            { "missionGoal", goal },
                            { "retryAmount", PlayerPrefs.GetInt(missionId + "_retryAmount", 0) }
                        });
                }

                public static void DDNA_Coins_Event(CoinEffector effector, int amount)
                {
                    GameEvent ge = new GameEvent("coinsEvent");
                    ge.AddParam("coinsEffector", effector.ToString());
                    ge.AddParam("amount", amount);

                    RecordEvent(ge);
                }

                public static void DDNA_Lives_Event(LifeEffector effector)
                {
                    GameEvent ge = new GameEvent("livesEvent");
                    ge.AddParam("lifeEffector", effector.ToString());

                    RecordEvent(ge);

                    // Also perform a custom event of user lost all lives, just in case
                    if (SaveService.playerData.hearts == 0)
                    {
                        GameEvent geLose = new GameEvent("livesEvent");
                        geLose.AddParam("lifeEffector", effector.ToString());

                        RecordEvent(geLose);
                    }
                }

                public static void DDNA_Tutorial_Event(string name)
                {
                    GameEvent ge = new GameEvent("tutorial");
                    ge.AddParam("tutorialName", name);

                    TimeSpan ts = DateTimeOffset.Now - SaveService.playerData.timeOfInstall;
                    ge.AddParam("timeSinceFirstLaunch", (int)ts.TotalMinutes);
                    RecordEvent(ge);
                }

                public static void DDNA_VirtualPurchase_Event(string productName, int productPrice, int levelNumber = -1)
                {
                    Transaction tPrem = new Transaction(productName, // Transaction Name
                        "PURCHASE", // Product Type - PURCHASE or REFUND
                        new Product().AddItem(productName, // Product
                                    "ITEM", // Item Type
                                    1),
                        new Product().AddVirtualCurrency("coins", "PREMIUM", productPrice)); // Virtual Currency)
                    RecordEvent(tPrem);

                    UserLevelStats.currencySpentSoft += productPrice;
                }

                public static void DDNA_Iap_Event(string productId, string productPrice, string currency, string rewardName, int rewardAmount, string receipt = "", string transactionId = "")
                {
                    SaveService.playerData.iapPurchaseHistory.Add(new IapPurchaseInfo(DateTime.UtcNow, productId, float.Parse(productPrice), rewardAmount));
                    SaveService.Save();

                    SonyGames.FireInAppMessageTrigger("iam.shop.purchaseMade", new Dictionary<string,string>() {
                        { "amount", SaveService.playerData.iapPurchaseHistory.Count.ToString() }
                    });

                    // data for adjust revenue sdk
                    adjustTransactionId = transactionId;
                    adjustProductId = productId;
                    adjustProductPrice = Convert.ToInt32(productPrice) / 100f;
                    adjustCurrency = currency;

                    Transaction tt = new Transaction(productId, // Transaction Name
                        "PURCHASE", // Product Type - PURCHASE or REFUND
                        new Product().AddVirtualCurrency(rewardName, "PREMIUM", rewardAmount),
                        new Product().SetRealCurrency(currency, Convert.ToInt32(productPrice.Replace(".", string.Empty)))); // Real Currency Value in "pence/cents" not dollars/pounds!

                    tt.SetProductId(productId);
                    tt.SetServer("GOOGLE");
                    tt.AddParam("transactionReceipt", receipt);
                    tt.AddParam("transactionReceiptSignature", transactionId);

                    Adjust_IAP_Event(receipt);
                    RecordEvent(tt);

                    UserLevelStats.currencySpentHard += adjustProductPrice;
                }

                public static void Adjust_IAP_Event(string purchaseData)
                {
                    Debug.Log("\n\n\nAdjust will now verify IAP transaction...\n\n");
                    Hashtable json = (MiniJSON.jsonDecode(purchaseData) as Hashtable);

                    string receipt = json["purchaseToken"].ToString();

                    AdjustPurchase.VerifyPurchaseAndroid(adjustProductId, receipt, "completedPurchase", OnAdjustRevenueVerified, "AdjustPurchase");
                }

                private static void OnAdjustRevenueVerified(ADJPVerificationInfo verificationInfo)
                {
                    Debug.Log("\n\n\nAdjust Revenue Verification came back as: " + verificationInfo.VerificationState + "\n\n");
                    if (verificationInfo.VerificationState == ADJPVerificationState.ADJPVerificationStatePassed)
                    {
                        // This event is for tracking revenue events (such as in-app purchases).
                        AdjustEvent adjustEvent = new AdjustEvent("cmidbw");
                        adjustEvent.setRevenue(adjustProductPrice, adjustCurrency);
                        Adjust.trackEvent(adjustEvent);

                        if (onVerificationCompleted != null) onVerificationCompleted(PurchaseVerificationState.PASSED);
                    }
                    else if (verificationInfo.VerificationState == ADJPVerificationState.ADJPVerificationStateFailed)
                    {
                        // This event is for tracking revenue events (such as in-app purchases).
                        AdjustEvent adjustEvent = new AdjustEvent("lmzik4");
                        Adjust.trackEvent(adjustEvent);

                        if (onVerificationCompleted != null) onVerificationCompleted(PurchaseVerificationState.FAILED);
                    }
                    else if (verificationInfo.VerificationState == ADJPVerificationState.ADJPVerificationStateUnknown)
                    {
                        // This event is for tracking revenue events (such as in-app purchases).
                        AdjustEvent adjustEvent = new AdjustEvent("gnkdeu");
                        Adjust.trackEvent(adjustEvent);
                    }
                    else if (verificationInfo.VerificationState == ADJPVerificationState.ADJPVerificationStateNotVerified)
                    {
                        // This event is for tracking revenue events (such as in-app purchases).
                        AdjustEvent adjustEvent = new AdjustEvent("176t4b");
                        Adjust.trackEvent(adjustEvent);
                    }

                    if (SaveService.playerData.iapPurchaseHistory.Count == 1)
                    {
                        // track firstIAPMade
                        AdjustEvent adjustEvent = new AdjustEvent("1nt7z0");
                        Adjust.trackEvent(adjustEvent);
                    }
                }

                private static string adjustTransactionId;
                private static string adjustProductId;
                private static float adjustProductPrice;
                private static string adjustCurrency;
            }
}
