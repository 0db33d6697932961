// Stand-in for Unity 5's UnityWebRequest and WWWForm, sent through .NET's HttpClient, which honours
// the http_proxy setting.
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// The body part carries no Content-Type header here, while Unity's AddBinaryData labels it
    /// application/octet-stream when no MIME type is given.
    /// </summary>
    public class WWWForm
    {
        internal MultipartFormDataContent content = new MultipartFormDataContent();

        public void AddField(string fieldName, string value) { content.Add(new StringContent(value), fieldName); }

        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { content.Add(new ByteArrayContent(contents), fieldName, fileName); }
    }
}

namespace UnityEngine.Experimental.Networking
{
    public class DownloadHandler
    {
        public byte[] data;

        public string text { get { return data == null ? null : Encoding.UTF8.GetString(data); } }
    }

    public class UnityWebRequest : IDisposable
    {
        private static HttpClient sClient = new HttpClient();
        private HttpRequestMessage mRequest;
        public string error;
        public DownloadHandler downloadHandler = new DownloadHandler();

        private UnityWebRequest(HttpMethod method, string url) { mRequest = new HttpRequestMessage(method, url); }

        // As in Unity 5, only a failure to get an answer is an error; an HTTP status is not.
        public bool isError { get { return error != null; } }

        public static UnityWebRequest Get(string url) { return new UnityWebRequest(HttpMethod.Get, url); }

        public static UnityWebRequest Post(string url, WWWForm form)
        {
            UnityWebRequest www = new UnityWebRequest(HttpMethod.Post, url);
            www.mRequest.Content = form.content;
            return www;
        }

        public AsyncOperation Send()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.task = Task.Run(async delegate ()
            {
                try
                {
                    HttpResponseMessage response = await sClient.SendAsync(mRequest);
                    downloadHandler.data = await response.Content.ReadAsByteArrayAsync();
                }
                catch (Exception e)
                {
                    error = e.Message;
                }
            });
            return operation;
        }

        public void Dispose() { mRequest.Dispose(); }
    }
}
