using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace DavinciConnector
{
    /// <summary>
    /// Filled from another thread; Done is set last, once the other fields hold their values.
    /// </summary>
    public class HttpResponse
    {
        private volatile bool done;

        public bool Done { get { return done; } internal set { done = value; } }

        /// <summary>
        /// True when the transport failed and no answer came; Status and Body are then unset.
        /// </summary>
        public bool Error { get; internal set; }

        public string ErrorMessage { get; internal set; }

        public int Status { get; internal set; }

        public string Body { get; internal set; }
    }

    /// <summary>
    /// Posts over HTTP in the background so the frame never waits for the network.
    /// </summary>
    public class HttpExecutor
    {
        private static readonly HttpClient client = new HttpClient();

        public HttpResponse Request(string url, string body, Dictionary<string, string> headers)
        {
            HttpResponse response = new HttpResponse();
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, url);
            string contentType = "application/json";
            foreach (KeyValuePair<string, string> header in headers)
            {
                if (header.Value == null)
                {
                    continue;
                }
                if (header.Key.Equals("Content-Type", StringComparison.OrdinalIgnoreCase))
                {
                    contentType = header.Value;
                }
                else
                {
                    message.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            message.Content = new StringContent(body ?? string.Empty, Encoding.UTF8, contentType);
            Task.Run(() => Send(message, response));
            return response;
        }

        private static async Task Send(HttpRequestMessage message, HttpResponse response)
        {
            try
            {
                using (HttpResponseMessage answer = await client.SendAsync(message))
                {
                    response.Body = await answer.Content.ReadAsStringAsync();
                    response.Status = (int)answer.StatusCode;
                }
            }
            catch (Exception exception)
            {
                response.Error = true;
                response.ErrorMessage = exception.Message;
            }
            finally
            {
                message.Dispose();
                response.Done = true;
            }
        }
    }
}
