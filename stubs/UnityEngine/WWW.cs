// Stand-in for the Unity engine (no registry serves it): WWW and WWWForm, which really send their
// GET or POST over HTTP; a coroutine that yields a WWW waits until it is done.
using System;
using System.Collections.Generic;
using System.Net.Http;

namespace UnityEngine
{
    public class WWWForm
    {
        internal Dictionary<string, string> fields = new Dictionary<string, string>();

        public void AddField(string fieldName, string value)
        {
            fields[fieldName] = value;
        }
    }

    public class WWW
    {
        private static HttpClient http = new HttpClient();
        public string text;
        public string error;
        public volatile bool isDone;

        public WWW(string url) : this(url, null)
        {
        }

        public WWW(string url, WWWForm form)
        {
            send(url, form);
        }

        private async void send(string url, WWWForm form)
        {
            try
            {
                HttpResponseMessage response = form == null ? await http.GetAsync(url) : await http.PostAsync(url, new FormUrlEncodedContent(form.fields));
                text = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                    error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = e.Message;
            }
            isDone = true;
        }

        public void Dispose()
        {
        }
    }
}
