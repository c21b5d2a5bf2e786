/*
 * Server settings: the container holds a version string, a market link and an extras object. The
 * extras list proxy, guest auth, scc, game, cdn, billing gateway and https server addresses, plus
 * the terms URL.
 */
using UnityEngine;

namespace Zenletia.Model
{
    public class LineAppInfoExtras
    {
        public string proxyServerIP { get; set; }

        public string guestAuthServerIP { get; set; }

        public string sccServerIP { get; set; }

        public string termsURL { get; set; }

        public string gameServerIP { get; set; }

        public string cdnServerIP { get; set; }

        public string billingGWServerIP { get; set; }

        public string httpsServerIP { get; set; }
    }

    public class LineAppInfoResultContainer
    {
        public string version { get; set; }

        public string marketAppLink { get; set; }

        public LineAppInfoExtras extras { get; set; }
    }
}
