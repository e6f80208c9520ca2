// Stand-in of the Unity engine's WWW and WWWForm over .NET's HttpClient. The request is finished
// before the next frame; the standard http_proxy setting (or HttpClient.DefaultProxy) decides where
// it goes.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
    }

    public class WWW
    {
        public bool isDone { get; private set; }
        public string text { get; private set; } = "";
        /// <summary>Set on a failure or an answer outside 2xx.</summary>
        public string error { get; private set; }

        public WWW(string url) : this(url, null) { }

        /// <summary>A POST of the form's fields, or a GET without a form.</summary>
        public WWW(string url, WWWForm form)
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) })
                {
                    var response = form == null ? client.GetAsync(url).Result : client.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result;
                    text = response.Content.ReadAsStringAsync().Result;
                    if (!response.IsSuccessStatusCode) error = string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (AggregateException e)
            {
                error = e.GetBaseException().Message;
            }
            isDone = true;
        }
    }
}
