using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Zverejnovanie.Entity.JsonRPC;

     
namespace Zverejnovanie.Entity
{
    /// <summary>
    /// JSON-RPC client that stores the session token from responses and sends it as X-Token on
    /// later calls. Calls share one webClient and take a lock on it, so headers set for one call
    /// don't leak into another.
    /// </summary>
    class KerioJsonClient: Client
    {
        public KerioJsonClient(string baseUrl): base(baseUrl, 0)
        {
        }

        public string Token { get; private set;  }

        /*
         * This will send a post request to the endpoint (defined in the constructor as base url)
         * Adds the X-Token header, if there is a token
         * If response has a token, it is saved to call future call
         */
        public override TResponse Rpc<TResponse>(Request request)
        {
            var requestString = JsonConvert.SerializeObject(request);
            byte[] requestData = Encoding.UTF8.GetBytes(requestString);

            byte[] response;
            /*
                * Locking on webclient, because there is a minor race condition possibility, if multiple threads use this client.
                * If there is a token, we want to reset the header
                */
            lock (webClient)
            {
                if (!string.IsNullOrWhiteSpace(Token))
                {
                    webClient.Headers["X-Token"] = Token;
                }
                else
                {
                    // Once the token is blank, a header left over from an earlier call is removed,
                    // so no stale token is sent.
                    webClient.Headers.Remove("X-Token");
                }
                response = webClient.UploadData(url, "POST", requestData);
            }
            var valueResponse = JsonConvert.DeserializeObject<TResponse>(Encoding.UTF8.GetString(response));

            // Only a GenericResponse whose result is an object is inspected, so other TResponse
            // types and array or plain results never update Token. Any later response that
            // carries a token replaces the stored one.
            if (valueResponse is GenericResponse r && r.Result is JObject && r.Result.Value<string>("token") != null)
            {
                /*
                 * Update token, if we got a token. It usually
                 * only happens on login request, fetch the token
                 * from the response of login
                 */
                this.Token = r.Result.Value<string>("token");
            }
            return valueResponse;
        }




        /// <summary>
        /// Posts raw bytes to the base url plus the given path, using the given Content-Type for
        /// this call only.
        /// </summary>
        public GenericResponse Upload(string url, string type, byte[] data)
        {
            
            byte[] response;
            /*
                * Locking on webclient, because there is a minor race condition possibility, if multiple threads use this client.
                * If there is a token, we want to reset the header
                */
            lock (webClient)
            {
                if (!string.IsNullOrWhiteSpace(Token))
                {
                    webClient.Headers["X-Token"] = Token;
                }
                else
                {
                    webClient.Headers.Remove("X-Token");
                }

                var oldType = webClient.Headers["Content-Type"];
                webClient.Headers["Content-Type"] = type;
                try
                {
                    response = webClient.UploadData(this.url + url, "POST", data);
                }
                finally
                {
                    // Puts back the previous content type, even when the upload fails, so later
                    // Rpc calls are unaffected.
                    webClient.Headers["Content-Type"] = oldType;
                }
            }
            var valueResponse = JsonConvert.DeserializeObject<GenericResponse>(Encoding.UTF8.GetString(response));


            if (valueResponse != null && valueResponse.Result is JObject && valueResponse.Result.Value<string>("token") != null)
            {
                /*
                 * Update token, if we got a token. It usually
                 * only happens on login request, fetch the token
                 * from the response of login
                 */
                this.Token = valueResponse.Result.Value<string>("token");
            }
            return valueResponse;
        }
    }



}
