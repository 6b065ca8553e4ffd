// Stand-in for GameSparks.Api.Requests: the requests the game sends, each handled by the in-process
// service (GSService) on the device account.
using System.Collections.Generic;
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base(data => new AuthenticationResponse(data)) { }

        /// <summary>
        /// Always succeeds on the device account, while the real request is sent to the GameSparks
        /// server, which authenticates the device.
        /// </summary>
        internal override Dictionary<string, object> Handle(GSAccount account) { return GSService.Authenticated(account); }
    }

    public class FacebookConnectRequest : GSTypedRequest<FacebookConnectRequest, AuthenticationResponse>
    {
        string m_AccessToken;

        public FacebookConnectRequest() : base(data => new AuthenticationResponse(data)) { }

        public FacebookConnectRequest SetAccessToken(string accessToken) { m_AccessToken = accessToken; return this; }

        internal override Dictionary<string, object> Handle(GSAccount account)
        {
            // Any non-empty token is accepted; the real service checks the token with Facebook
            // before it connects the player.
            return string.IsNullOrEmpty(m_AccessToken) ? GSService.Error("accessToken", "REQUIRED") : GSService.Authenticated(account);
        }
    }

    public class AccountDetailsRequest : GSTypedRequest<AccountDetailsRequest, AccountDetailsResponse>
    {
        public AccountDetailsRequest() : base(data => new AccountDetailsResponse(data)) { }

        internal override Dictionary<string, object> Handle(GSAccount account)
        {
            var goods = new Dictionary<string, object>();
            foreach (string shortCode in account.virtualGoods) goods[shortCode] = 1L;
            return new Dictionary<string, object>
            {
                ["userId"] = account.userId, ["displayName"] = account.displayName,
                ["currency1"] = account.currency1, ["virtualGoods"] = goods
            };
        }
    }

    public class LogEventRequest : GSTypedRequest<LogEventRequest, LogEventResponse>
    {
        string m_EventKey;
        readonly Dictionary<string, long> m_Attributes = new Dictionary<string, long>();

        public LogEventRequest() : base(data => new LogEventResponse(data)) { }

        public LogEventRequest SetEventKey(string eventKey) { m_EventKey = eventKey; return this; }
        public LogEventRequest SetEventAttribute(string key, long value) { m_Attributes[key] = value; return this; }

        internal override Dictionary<string, object> Handle(GSAccount account)
        {
            // Only this one event key and its quantity attribute are handled; the real service
            // runs the event's Cloud Code on the server.
            if (m_EventKey != "MelveviaAddCurrency") return GSService.Error("eventKey", "INVALID");
            if (!m_Attributes.TryGetValue("quantity", out long quantity)) return GSService.Error("quantity", "REQUIRED");
            account.currency1 += quantity;
            return new Dictionary<string, object> { ["scriptData"] = new Dictionary<string, object> { ["currency1"] = account.currency1 } };
        }
    }

    public class BuyVirtualGoodsRequest : GSTypedRequest<BuyVirtualGoodsRequest, BuyVirtualGoodResponse>
    {
        long m_CurrencyType;
        long m_Quantity;
        string m_ShortCode;

        public BuyVirtualGoodsRequest() : base(data => new BuyVirtualGoodResponse(data)) { }

        public BuyVirtualGoodsRequest SetCurrencyType(long currencyType) { m_CurrencyType = currencyType; return this; }
        public BuyVirtualGoodsRequest SetQuantity(long quantity) { m_Quantity = quantity; return this; }
        public BuyVirtualGoodsRequest SetShortCode(string shortCode) { m_ShortCode = shortCode; return this; }

        // Goods are owned at most once; the price is paid in currency1, the only currency.
        internal override Dictionary<string, object> Handle(GSAccount account)
        {
            if (m_ShortCode == null || !GSService.Settings.virtualGoods.TryGetValue(m_ShortCode, out long price)) return GSService.Error("shortCode", "INVALID");
            // The real request can take other currency types; here any type but 1 fails as
            // INVALID.
            if (m_CurrencyType != 1) return GSService.Error("currencyType", "INVALID");
            if (account.virtualGoods.Contains(m_ShortCode) || m_Quantity != 1) return GSService.Error("quantity", "EXCEEDS_MAX_QUANTITY");
            if (account.currency1 < price) return GSService.Error("currency1", "INSUFFICIENT_FUNDS");
            account.currency1 -= price;
            account.virtualGoods.Add(m_ShortCode);
            return new Dictionary<string, object> { ["currencyConsumed"] = price, ["currencyType"] = m_CurrencyType, ["boughtItems"] = new List<object> { m_ShortCode } };
        }
    }
}
