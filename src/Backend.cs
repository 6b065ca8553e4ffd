/*
 * Static entry point for the game's backend. It creates one persistent "_Backend" object and
 * attaches the service components to it. It then authenticates the device with GameSparks and, if
 * the social provider reports a login, connects Facebook as well. Each nested service wraps its
 * component behind static methods and reports results through its own bus. The authentication
 * chain ends in UserInfoService.LoadItems, which fills the shared userInfo and moves CurrentState
 * from Loading to Ready or Error. Init must run first, because every InitService reads
 * GameObjectInstance.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Responses;
using System.Linq;
using GameSparks.Api.Requests;
using UnityEngine;
using UnityEngine.Purchasing;

public static class Backend
{
    /// <summary>
    /// Wraps the component that creates PlayerPrefsDataset; the service counts as ready only once
    /// both the component and the dataset exist.
    /// </summary>
    public class PlayerPrefsService
    {
        static PlayerPrefsServiceComponent Instance { get; set; }

        public static PlayerPrefsDataset PlayerPrefsDataset { get; set; }
        
        public static void InitService()
        {
            Debug.Log("[PlayerPrefsService] - Initializing service...");
            // Failures are logged and swallowed so the services after this one still initialize,
            // so callers should check IsServiceReady rather than rely on this method returning
            // normally.
            try
            {
                // Takes the component already on the backend object if there is one, otherwise
                // adds a new one.
                Instance = GameObjectInstance.GetComponent<PlayerPrefsServiceComponent>() ?? GameObjectInstance.AddComponent<PlayerPrefsServiceComponent>();
                Instance.Initialize();
            }
            catch (Exception exc)
            {
                Debug.LogError("[PlayerPrefsService] - Initializing service... error: " + exc.Message);
                return;
            }
            Debug.Log("[PlayerPrefsService] - Initializing service... done!");
        }
        
        public static bool IsServiceReady()
        {
            return Instance != null && PlayerPrefsDataset != null;
        }
        
    }
    
    public class ItemsShopService
    {
        /// <summary>
        /// Reasons passed to BuyDeck's onFail and to OnBuyDeckFails listeners.
        /// </summary>
        public enum ErrorType
        {
            AlreadyBought,
            NotEnoughDiamonds,
            UnableToSaveUserInfo,
            DeckPriceEntryNotLoaded,
            ServiceNotInitialized
        }

        static ItemShopServiceComponent Instance { get; set; }
        
        public static void InitService()
        {
            Debug.Log("[ItemsShopService] - Initializing service...");
            try
            {
                Instance = GameObjectInstance.GetComponent<ItemShopServiceComponent>() ?? GameObjectInstance.AddComponent<ItemShopServiceComponent>();
                Instance.Initialize();
            }
            catch (Exception exc)
            {
                Debug.LogError("[ItemsShopService] - Initializing service... error: " + exc.Message);
                return;
            }
            Debug.Log("[ItemsShopService] - Initializing service... done!");
        }

        /// <summary>
        /// Missing callbacks are replaced with no-op lambdas, because the component invokes
        /// onSuccess and onFail without null checks. Every outcome reaches both the callbacks and
        /// ItemsShopServiceBus.
        /// </summary>
        public static void BuyDeck(int deckId, Action<int> onSuccess = null, Action<int, string, ErrorType> onFail = null)
        {
            if (onSuccess == null) { onSuccess = (int id) => { }; }
            if (onFail == null) { onFail = (int id, string errorMessage, ErrorType errorType) => { }; }
            // Before InitService has run there is no component, so the failure is reported here
            // through both channels.
            if (Instance == null)
            {
                onFail(deckId, "The services wasn't initialized yet!", ErrorType.ServiceNotInitialized);
                ItemsShopServiceBus.Broadcast(ItemsShopServiceBus.Events.OnBuyDeckFails, deckId, "The services wasn't initialized yet!", ErrorType.ServiceNotInitialized);
                return;
            }
            Instance.BuyDeck(deckId, onSuccess, onFail);
        }
        
        /// <summary>
        /// Reads the price from the loaded deck price database, so InitService must have run and
        /// the database must have finished loading.
        /// </summary>
        public static int GetDeckPrice(int deckId)
        {
            return Instance.GetDeckPrice(deckId);
        }
        
        /// <summary>
        /// Ready means the component exists and its asset load operation has finished.
        /// </summary>
        public static bool IsServiceReady()
        {
            return Instance != null && Instance.IsReady();
        }
                
    }
    
    public static class PurchaseService
    {
        /// <summary>
        /// Reasons passed to BuyProduct's onFail together with Unity's PurchaseFailureReason.
        /// </summary>
        public enum ErrorType
        {
            UnableToSaveUserInfo,
            PurchaseFailedToBeCompleted,
            ProductNotFoundOrNotAvailable,
            UnityPurchasingNotInialized
        }

        static PurchaseServiceComponent Instance { get; set; }
        
        /// <summary>
        /// There is no try/catch here, so an exception from Initialize propagates out of
        /// InitializeServices and the services after this one are not initialized.
        /// </summary>
        public static void InitService()
        {
            Debug.Log("[PurchaseService] - Initializing service...");
            Instance = GameObjectInstance.GetComponent<PurchaseServiceComponent>() ?? GameObjectInstance.AddComponent<PurchaseServiceComponent>();
            Instance.Initialize();
            Debug.Log("[PurchaseService] - Initializing service... done!");
        }

        public static bool IsServiceReady()
        {
            return Instance != null && Instance.IsInitialized();
        }
        
        /// <summary>
        /// Forwards the callbacks unchanged, so default null values reach the component as null.
        /// </summary>
        public static void BuyProduct(string productId, Action<Product> onSuccess = null, Action<Product, string, ErrorType, PurchaseFailureReason> onFail = null)
        {
            Instance.BuyProductID(productId, onSuccess, onFail);
        }

        public static Product[] GetProducts()
        {
            return Instance.GetProducts();
        }

        /// <summary>
        /// Returns the component's own list, so changes made by the caller also affect the service.
        /// </summary>
        public static List<PurchasableProduct> GetPurchasableProducts()
        {
            return Instance.purchasableProductDatabase.products;
        }

        /// <summary>
        /// First throws InvalidOperationException when no product has the given id, rather than
        /// returning null.
        /// </summary>
        public static Product GetProductById(string id)
        {
            return GetProducts().First(product => product.definition.id == id);
        }
        
        /// <summary>
        /// Same lookup against the purchasable product database, with the same exception when the
        /// id is missing.
        /// </summary>
        public static PurchasableProduct GetPurchasableProductById(string id)
        {
            return GetPurchasableProducts().First(product => product.productId == id);
        }
    }

    /// <summary>
    /// Holds the signed-in player's data fetched from GameSparks. Initialized only sets a flag,
    /// while ready becomes true after the first successful LoadItems.
    /// </summary>
    internal class UserInfoService
    {
        /// <summary>
        /// Null until LoadItems first succeeds. ItemShopServiceComponent changes it directly,
        /// appending bought decks and subtracting spent diamonds.
        /// </summary>
        public static UserInfo userInfo { get; private set; }
        
        static bool s_ServiceReady;
        static bool s_ServiceInitialized;
        
        public static void InitService()
        {
            Debug.Log("[DBTableService] - Initializing service...");
            s_ServiceInitialized = true;
            Debug.Log("[DBTableService] - Initializing service... done!");
        }

        public static bool IsServiceReady()
        {
            return s_ServiceReady;
        }
        
        public static bool IsServiceInitialized()
        {
            return s_ServiceInitialized;
        }

        /// <summary>
        /// Fetches account details and rebuilds the deck list from the owned virtual good keys. An
        /// existing userInfo object is reused on reload, so held references see the new values. On
        /// error only onFail runs, with the raw response JSON, and both userInfo and the ready flag
        /// stay as they were.
        /// </summary>
        public static void LoadItems(Action onSuccess = null, Action<string> onFail = null)
        {
            new AccountDetailsRequest().Send((response) =>
            {
                if (response.HasErrors)
                {
                    if (onFail != null)
                    {
                        onFail(response.JSONString);
                    }
                }
                else
                {
                    // Each key has its prefix removed and the rest is parsed as a deck id; for
                    // example "melvevia_deck_3" becomes 3. A key in any other form makes
                    // Convert.ToInt32 throw.
                    var decks = Array.ConvertAll(response.VirtualGoods.BaseData.Keys.ToArray(), (input) => Convert.ToInt32(input.Replace("melvevia_deck_", string.Empty))).ToList();
                    decks.Add(0);//hack for free deck
                    
                    userInfo = userInfo ?? new UserInfo();
                    userInfo.accountId = response.UserId; 
                    userInfo.firstName = response.DisplayName; 
                    // Currency1 is stored as the diamond count, which matches currency type 1 that
                    // deck purchases spend; a null balance counts as 0.
                    userInfo.numDiamonds = (int)(response.Currency1 ?? 0); 
                    userInfo.decks = decks; 
                    userInfo.photoUrl = "profile_photo.png";
                    
                    // Set before the broadcast, so OnServiceReady handlers already see
                    // IsServiceReady return true.
                    s_ServiceReady = true;
                    
                    UserInfoServiceBus.Broadcast(UserInfoServiceBus.Events.OnServiceReady);
                    
                    if (onSuccess != null) onSuccess();
                }
            });
        }
        
        /// <summary>
        /// Requires a loaded userInfo. The local balance changes before the server replies, so
        /// readers see the new amount at once; for example, 50 diamonds plus 10 shows 60
        /// immediately and falls back to 50 if the request fails.
        /// </summary>
        public static void AddCurrency(int quantity, Action onSuccess, Action<string> onFail)
        {
            userInfo.numDiamonds += quantity;
            new LogEventRequest().SetEventKey("MelveviaAddCurrency").SetEventAttribute("quantity", quantity).Send((response) =>
            {
                if (response.HasErrors)
                {
                    // The server did not record the change, so the local balance is taken back.
                    userInfo.numDiamonds -= quantity;
                    if (onFail != null)
                    {
                        onFail(response.Errors.JSON);
                    }
                }
                else
                {
                    if (onSuccess != null)
                    {
                        onSuccess();
                    }
                    // Reloads the account after success, which replaces the local balance with the
                    // server's value and broadcasts OnServiceReady again.
                    LoadItems();
                }
            });
        }
    }

    /// <summary>
    /// Only Backend assigns CurrentState, because its setter is private.
    /// </summary>
    public enum State
    {
        None,
        Initializing,
        Loading,
        Ready,
        Error,
        Disconnected,
        Unknown
    };

    /// <summary>
    /// Every assignment broadcasts OnStateChange with the previous and the new value, even when the
    /// two are equal.
    /// </summary>
    public static State CurrentState
    {
        get { return s_CurrentState; }
        private set
        {
            State lastState = s_CurrentState;
            s_CurrentState = value;
            BackendBus.Broadcast(BackendBus.Events.OnStateChange, lastState, s_CurrentState);
        }
    }

    /// <summary>
    /// The persistent "_Backend" object that holds every service component; Init sets it.
    /// </summary>
    static GameObject GameObjectInstance { get; set; }

    static State s_CurrentState = State.None;

    /// <summary>
    /// Finds or creates the backend object and keeps it across scene loads, then initializes the
    /// services and starts authentication. A second call reuses the existing object.
    /// </summary>
    public static void Init()
    {
        GameObjectInstance = GameObject.Find("_Backend") ?? new GameObject("_Backend");
        GameObject.DontDestroyOnLoad(GameObjectInstance);
        
        // From here IsInitialized returns true; Authenticate switches the state to Loading
        // straight after.
        CurrentState = State.Disconnected;

        InitializeServices();

        Authenticate();

    }

    private static void InitializeServices()
    {
        PlayerPrefsService.InitService();

        PurchaseService.InitService();

        ItemsShopService.InitService();

        UserInfoService.InitService();
    }

    /// <summary>
    /// True for Disconnected, Loading, Ready and Error.
    /// </summary>
    public static bool IsInitialized()
    {
        return (CurrentState != State.None) && (CurrentState != State.Initializing) && (CurrentState != State.Unknown);
    }

    /// <summary>
    /// Starts the chain of device authentication, an optional Facebook connect and then the user
    /// info load; the state stays Loading until the load ends it.
    /// </summary>
    public static void Authenticate()
    {
        if (CurrentState == State.Initializing)
        {
            Debug.LogError("[Backend] You should not call Backend.Reload() when the Backend's state is 'Initializing'.");
            return;
        }

        CurrentState = State.Loading;
        new DeviceAuthenticationRequest().Send(OnAuthenticationResponse);
    }

    /// <summary>
    /// A device login error ends the chain in Error. Otherwise the social provider is asked through
    /// its bus whether it is logged in and, if it is, for an access token used to connect Facebook
    /// before user data is loaded.
    /// </summary>
    private static void OnAuthenticationResponse(AuthenticationResponse response)
    {
        if (response.HasErrors)
        {
            Debug.LogError("[Backend] Failed to device authenticate with error: " + response.Errors.JSON);
            CurrentState = State.Error;
            return;
        }

        bool socialIsLoggedIn;
        SocialIdProviderRequestBus.BroadcastResult(out socialIsLoggedIn, SocialIdProviderRequestBus.Events.IsSocialIdProviderLoggedIn);
        if (socialIsLoggedIn)
        {
            string accessToken;

            SocialIdProviderRequestBus.BroadcastResult(out accessToken, SocialIdProviderRequestBus.Events.GetAccessToken);

            new FacebookConnectRequest().SetAccessToken(accessToken)
                .Send(OnFacebookAuthenticationResponse);
        }
        else
        {
            OnAuthenticationComplete();
        }
    }

    private static void OnFacebookAuthenticationResponse(AuthenticationResponse facebookResponse)
    {
        if (facebookResponse.HasErrors)
        {
            Debug.LogError("[Backend] Failed to facebook authenticate with error: " + facebookResponse.Errors.JSON);
            CurrentState = State.Error;
            return;
        }
        OnAuthenticationComplete();
    }
    
    /// <summary>
    /// The state changes only while it is Loading, so a reload after AddFacebookLogin or
    /// RemoveFacebookLogin leaves Ready unchanged on success or failure. LoadUserInfo is broadcast
    /// after every successful load, whatever the state.
    /// </summary>
    private static void OnAuthenticationComplete()
    {
        UserInfoService.LoadItems(() =>
        {
            if (CurrentState == State.Loading)
            {
                CurrentState = State.Ready;
            }

            SocialIdProviderRequestBus.Broadcast(SocialIdProviderRequestBus.Events.LoadUserInfo);
        },
            (a) =>
            {
                if (CurrentState == State.Loading)
                {
                    CurrentState = State.Error;
                }
            });
    }

    /// <summary>
    /// Connects Facebook without moving to Loading. A connect error still sets Error, while success
    /// reloads user info and leaves the state as it was.
    /// </summary>
    public static void AddFacebookLogin(string accessToken)
    {
        new FacebookConnectRequest().SetAccessToken(accessToken)
            .Send(OnFacebookAuthenticationResponse);
    }

    /// <summary>
    /// Re-authenticates with the device alone, without setting Loading. OnAuthenticationResponse
    /// asks the social provider again, so if it still reports a login, Facebook is connected again.
    /// </summary>
    public static void RemoveFacebookLogin()
    {
        new DeviceAuthenticationRequest()
            .Send(OnAuthenticationResponse);
    }
}
