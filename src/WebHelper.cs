/*
 * Sends HTTP GET and POST requests with a fixed content type and returns each response body as a
 * string. One cookie container is shared by every request made through an instance, so cookies
 * from one response go out with later requests. Callers should reuse one instance when a session
 * must persist across calls. Neither method catches errors, so a failed connection or error status
 * reaches the caller as an exception from GetResponse.
 */
using Newtonsoft.Json;
using System;
using System.Net;
using System.Text;
using System.IO;

namespace AxLDD2
{
    class WebHelper
    {
        private string contentType = null;
        /// <summary>
        /// Belongs to this instance alone, so separate WebHelper objects do not share cookies.
        /// </summary>
        private CookieContainer cookieContainer = new CookieContainer();

        public WebHelper(string contentType)
        {
            //ssl protocol
            this.contentType = contentType;
            // SecurityProtocol is a static ServicePointManager setting, so creating any WebHelper
            // changes the allowed TLS versions for the whole process.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
        }

        public string PostRequest(Uri url, string value)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // The body is always encoded as UTF-8, whatever charset the content type names.
            byte[] charsToPost = Encoding.UTF8.GetBytes(value);
            // Each request is tagged with a user agent built from "LDD2/" and the version returned
            // by LDD2.getAppVersion.
            request.UserAgent = "LDD2/" + LDD2.getAppVersion();
            request.ContentType = this.contentType;
            request.Method = "POST";
            request.CookieContainer = this.cookieContainer;
            // The request stream is closed before GetResponse, which sends the finished body.
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(charsToPost, 0, charsToPost.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                // Cookies from the response are stored so the next request made through this
                // instance sends them.
                this.cookieContainer.Add(response.Cookies);
                return new StreamReader(response.GetResponseStream()).ReadToEnd();
            }
        }

        public string GetRequest(Uri url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            request.UserAgent = "LDD2/" + LDD2.getAppVersion();
            request.ContentType = this.contentType;
            request.Method = "GET";
            request.CookieContainer = this.cookieContainer;
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            {
                // The body is read inside the using block, because disposing the response closes
                // its stream.
                string result = new StreamReader(response.GetResponseStream()).ReadToEnd();
                this.cookieContainer.Add(response.Cookies);
                return result;
            }
        }

        /// <summary>
        /// Writes every field of each cookie in the collection to the console.
        /// </summary>
        private void printCookie(CookieCollection cookieCollection)
        {
            foreach (Cookie cookie in cookieCollection)
            {
                Console.WriteLine("Cookie:");
                Console.WriteLine(cookie.Name + " = " + cookie.Value);
                Console.WriteLine("Domain: " + cookie.Domain);
                Console.WriteLine("Path: " + cookie.Path);
                Console.WriteLine("Port: " + cookie.Port);
                Console.WriteLine(String.Format("Secure: {0}", cookie.Secure));

                Console.WriteLine(String.Format("When issued: {0}", cookie.TimeStamp));
                Console.WriteLine(String.Format("Expires: {0} (expired? {1})",
                    cookie.Expires, cookie.Expired));
                Console.WriteLine(String.Format("Don't save: {0}", cookie.Discard));
                Console.WriteLine("Comment: " + cookie.Comment);
                Console.WriteLine(String.Format("Uri for comments: {0}", cookie.CommentUri));
                // Prints "2109" when the cookie version is 1 and "2965" for any other version.
                Console.WriteLine(String.Format("Version: RFC {0}", (cookie.Version == 1) ? "2109" : "2965"));

                // Show the string representation of the cookie.
                Console.WriteLine(String.Format("String: {0}", cookie.ToString()));
            }
        }
    }
}
