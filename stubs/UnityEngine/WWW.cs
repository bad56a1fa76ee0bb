// Stand-in for the Unity engine's WWW download and WWWForm: real HTTP in the background.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> _fields = new List<KeyValuePair<string, string>>();
        public WWWForm() { }
        public void AddField(string fieldName, string value) => _fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));
        public byte[] data
        {
            get
            {
                var sb = new StringBuilder();
                foreach (var f in _fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient _client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(60) };

        readonly string _url;
        readonly CancellationTokenSource _cts = new CancellationTokenSource();
        readonly Task _task;
        volatile bool _done;
        byte[] _bytes = new byte[0];
        string _error;

        public WWW(string url) : this(url, (byte[])null) { }
        public WWW(string url, WWWForm form) : this(url, form?.data ?? new byte[0]) { }
        public WWW(string url, byte[] postData)
        {
            _url = url;
            _task = Task.Run(() => Download(postData));
        }

        async Task Download(byte[] postData)
        {
            try
            {
                HttpResponseMessage resp;
                // Requests go through HttpClient, which accepts only http and https, so a file URL
                // ends with an exception message in error, unlike Unity's WWW, which can read
                // local files.
                if (postData == null)
                    resp = await _client.GetAsync(_url, _cts.Token).ConfigureAwait(false);
                else
                {
                    var content = new ByteArrayContent(postData);
                    content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    resp = await _client.PostAsync(_url, content, _cts.Token).ConfigureAwait(false);
                }
                using (resp)
                {
                    _bytes = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if ((int)resp.StatusCode >= 400) _error = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (OperationCanceledException) when (_cts.IsCancellationRequested) { _error = "Aborted"; }
            catch (Exception e) { _error = e is HttpRequestException && e.InnerException != null ? e.InnerException.Message : e.Message; }
            finally { _done = true; }
        }

        // Blocks the calling thread until the download ends or the time runs out (the engine's own use).
        internal void WaitDone(TimeSpan timeout)
        {
            try { _task.Wait(timeout); } catch (AggregateException) { }
        }

        public bool isDone => _done;
        public string error => _done ? _error : null;
        public string text
        {
            get
            {
                if (!_done) return "";
                var b = _bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }
        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (tex == null) return;
            if (!_done) { Debug.LogError("WWW is not finished downloading yet"); return; }
            if (!tex.LoadImage(_bytes)) tex.MakeErrorImage();
        }
        public void Dispose()
        {
            if (!_done) _cts.Cancel();
        }
    }
}
