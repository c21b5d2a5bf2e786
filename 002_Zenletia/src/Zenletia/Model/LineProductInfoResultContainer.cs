/*
 * Shape of a product info response: status, transaction and service ids, and RstMsg mapping string
 * keys to IosIapProduct entries.
 */
using Zenletia.Model;
using System.Collections.Generic;

namespace Zenletia.Model
{
    public class LineProductInfoResultContainer
    {
        public LineProductInfoResultContainer() { }

        public int status { get; set; }
        public string transactionID { get; set; }
        public Dictionary<string, IosIapProduct> RstMsg { get; set; }
        public int serviceID { get; set; }
    }
}
