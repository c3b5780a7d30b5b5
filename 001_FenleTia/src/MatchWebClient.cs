/*
 * Pairs a WebClient with the row name it downloads for, so DownloadList can find and remove it
 * from wcList by NAME_ID.
 */
using System.Net;

namespace FenleTia
{
    public class MatchWebClient
    {
        public WebClient WEB_CLIENT { set; get; }
        public string NAME_ID { set; get; }
        public MatchWebClient(WebClient webclient, string id)
        {
            this.WEB_CLIENT = webclient;
            this.NAME_ID = id;
        }
        public MatchWebClient(string id)
        {
            this.NAME_ID = id;
        }
    }
}
