// Stand-in for GameSparks.Api.Responses: typed views over the service's answer (GSData).
using GameSparks.Core;

namespace GameSparks.Api.Responses
{
    public class AuthenticationResponse : GSTypedResponse
    {
        internal AuthenticationResponse(GSData data) : base(data) { }
    }

    public class AccountDetailsResponse : GSTypedResponse
    {
        internal AccountDetailsResponse(GSData data) : base(data) { }

        /// <summary>
        /// Only these four fields are exposed; the real response carries more, such as the other
        /// currencies and the location.
        /// </summary>
        public string UserId { get { return response.Get("userId") as string; } }
        public string DisplayName { get { return response.Get("displayName") as string; } }
        public long? Currency1 { get { return response.Get("currency1") as long?; } }
        public GSData VirtualGoods { get { return response.GetData("virtualGoods"); } }
    }

    public class LogEventResponse : GSTypedResponse
    {
        internal LogEventResponse(GSData data) : base(data) { }
    }

    public class BuyVirtualGoodResponse : GSTypedResponse
    {
        internal BuyVirtualGoodResponse(GSData data) : base(data) { }

        public long? CurrencyConsumed { get { return response.Get("currencyConsumed") as long?; } }
    }
}
