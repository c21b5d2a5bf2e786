/*
 * Holds two response shapes for system info that differ in where language and country arrive. The
 * Android form keeps RstMsg as a plain string and adds a separate lineSystemInfo object. The iOS
 * form puts the LineSystemInfoResultMessage directly in RstMsg.
 */
using Zenletia.Model;

namespace Zenletia.Model
{
    public class LineSystemInfoResultContainerForAndroid
    {
        public LineSystemInfoResultContainerForAndroid() { }

        public int status { get; set; }
        public string transactionID { get; set; }
        public string RstMsg { get; set; }
        public LineSystemInfoResultMessage lineSystemInfo { get; set; }
        public int serviceID { get; set; }
    }

    public class LineSystemInfoResultContainerForIos
    {
        public LineSystemInfoResultContainerForIos() { }

        public int status { get; set; }
        public string transactionID { get; set; }
        public LineSystemInfoResultMessage RstMsg { get; set; }
        public int serviceID { get; set; }
    }

    /// <summary>
    /// Language and country strings shared by both containers.
    /// </summary>
    public class LineSystemInfoResultMessage
    {
        public LineSystemInfoResultMessage() { }

        public string language { get; set; }
        public string country { get; set; }
    }
}
