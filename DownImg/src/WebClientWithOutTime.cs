/*
 * Subclasses WebClient so every request it creates gets a 10-second timeout and a 20-second
 * read/write timeout.
 */
using System;
using System.Net;

namespace DownImg
{
    class WebClientWithOutTime : WebClient
    {
        protected override WebRequest GetWebRequest(Uri address)
        {
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address);
            request.Timeout = 10000;
            request.ReadWriteTimeout = 20000;
            return request;
        }
    }
}
