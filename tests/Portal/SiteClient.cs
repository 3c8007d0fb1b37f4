/*
 * Each request goes through one HttpClient whose handler keeps a cookie container, so a signed-in
 * session carries over between requests. Read records the final address after redirects, and the
 * body, as Url and Html. PostBack rebuilds the form from the hidden inputs in the last Html,
 * overlays the caller's fields and posts to the last Url, so every postback acts on the page most
 * recently read by Get or PostBack. GetResponse leaves that state unchanged.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace BackEnd.Tests.Portal
{
    // A browser for a served WebForms site: keeps cookies, follows redirects and posts a page's form
    // back with its hidden fields (__VIEWSTATE, __EVENTVALIDATION, ...).
    public class SiteClient : IDisposable
    {
        private readonly HttpClient __http;

        public Uri Url { get; private set; }
        public string Html { get; private set; }

        public SiteClient(string baseUrl)
        {
            // Blocks until the site answers before any request is made.
            WaitUntilUp(baseUrl);
            __http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() });
            __http.BaseAddress = new Uri(baseUrl);
        }

        public string Get(string path)
        {
            return Read(__http.GetAsync(path).Result);
        }

        // The response itself, for what is no page (a picture, a download).
        public HttpResponseMessage GetResponse(string path)
        {
            return __http.GetAsync(path).Result;
        }

        public string PostBack(IDictionary<string, string> fields)
        {
            // The fields go as application/x-www-form-urlencoded, to the address of the page last
            // read.
            return Read(__http.PostAsync(Url, new FormUrlEncodedContent(Form(fields))).Result);
        }

        // The same as multipart/form-data, with a file in the file input fileField.
        public string PostBack(IDictionary<string, string> fields, string fileField, string fileName, byte[] content)
        {
            MultipartFormDataContent body = new MultipartFormDataContent();
            foreach (KeyValuePair<string, string> f in Form(fields)) { body.Add(new StringContent(f.Value), f.Key); }
            // The file part follows the fields and carries fileName as its file name.
            body.Add(new ByteArrayContent(content), fileField, fileName);
            return Read(__http.PostAsync(Url, body).Result);
        }

        private Dictionary<string, string> Form(IDictionary<string, string> fields)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            // The pattern expects the attribute order type, name, id, value; hidden inputs written
            // otherwise are not collected. Values are HTML-decoded because the page writes them
            // encoded.
            foreach (Match m in Regex.Matches(Html, "<input type=\"hidden\" name=\"([^\"]*)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            {
                form[m.Groups[1].Value] = WebUtility.HtmlDecode(m.Groups[2].Value);
            }
            // The caller's fields overwrite hidden fields of the same name.
            foreach (KeyValuePair<string, string> f in fields) { form[f.Key] = f.Value; }
            return form;
        }

        private string Read(HttpResponseMessage response)
        {
            // After redirects, the response's request message is the last request made, so Url is
            // where the chain ended.
            Url = response.RequestMessage.RequestUri;
            // The body is decoded as UTF-8 whatever charset the response names.
            Html = Encoding.UTF8.GetString(response.Content.ReadAsByteArrayAsync().Result);
            return Html;
        }

        // The site answers once fastcgi-mono-server4 is up behind nginx (502 before).
        private static void WaitUntilUp(string baseUrl)
        {
            using (HttpClient http = new HttpClient())
            {
                // Tries up to 120 times, 500 ms apart, about a minute in all. Any status below 500
                // counts as up, and connection failures, which .Result raises as
                // AggregateException, are retried. If every try fails the method returns anyway,
                // and the client's first request fails instead.
                for (int i = 0; i < 120; i++)
                {
                    try
                    {
                        if ((int)http.GetAsync(baseUrl + "QLogin.aspx").Result.StatusCode < 500) { return; }
                    }
                    catch (AggregateException) { }
                    Thread.Sleep(500);
                }
            }
        }

        public void Dispose()
        {
            __http.Dispose();
        }
    }
}
