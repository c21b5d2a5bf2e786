namespace Valrinor.SDK.Editor
{
    /// <summary>
    /// The SDK configuration values that the build writes into the Android configuration list.
    /// </summary>
    public class ValrinorConfigurationBase
    {
        public string appId { get; set; }
        public string appSecret { get; set; }
        public string appVersion { get; set; }
        public string market { get; set; }
        public string debugLevel { get; set; }
        public string serverType { get; set; }
        public bool useTermsUI { get; set; }
        public bool useGameFramework { get; set; }
        public int httpTimeOutSec { get; set; }
    }
}
