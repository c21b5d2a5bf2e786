using System;
using System.Collections.Generic;

namespace Valrinor.SDK
{
    /// <summary>
    /// The SDK's configuration values, read from a dictionary (the build's configuration list).
    /// </summary>
    public class NZConfiguration
    {
        public enum NZDebugLevel { Verbose, Debug, Error, None }

        private readonly Dictionary<string, object> values;

        public NZConfiguration(Dictionary<string, object> values)
        {
            this.values = values ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// The "debugLevel" value by name (Verbose, Debug, Error, None); Error when missing.
        /// </summary>
        public NZDebugLevel debugLevel
        {
            get
            {
                object level;
                if (this.values.TryGetValue("debugLevel", out level) && level != null)
                    return (NZDebugLevel)Enum.Parse(typeof(NZDebugLevel), level.ToString(), true);
                return NZDebugLevel.Error;
            }
        }
    }
}
