using System.Collections.Generic;

namespace Valrinor.SDK.Internal
{
    /// <summary>
    /// State the SDK shares between its parts: the configuration, and whether requests are
    /// answered by the simulation.
    /// </summary>
    internal class NZSharedData
    {
        public static NZSharedData instance { get; private set; }

        public NZConfiguration configuration { get; private set; }

        /// <summary>
        /// Always true here: no native plugin is built in, so the simulation answers.
        /// </summary>
        public bool useSimulation { get; private set; }

        /// <summary>
        /// Creates the shared data; an existing one is kept unless reload is set.
        /// </summary>
        public static void LoadSharedData(bool reload)
        {
            if (instance != null && !reload) return;
            instance = new NZSharedData
            {
                configuration = new NZConfiguration(new Dictionary<string, object>()),
                useSimulation = true
            };
        }
    }
}
