using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Net;

namespace Zverejnovanie.Entity.JsonRPC
{
    /// <summary>
    /// Generic JSON-RPC request.
    /// </summary>
    public class Request
    {
        /// <summary>
        /// Builds a request without parameters, so "params" is left out of the serialized JSON
        /// rather than written as null.
        /// </summary>
        internal Request(int id, string method) : this(id, method, null)
        { }

        internal Request(int id, string method, JToken parameters)
        {
            Id = id;
            Method = method;
            Parameters = parameters;
        }

        /// <summary>
        /// Version of the JSON-RPC protocol.
        /// </summary>
        [JsonProperty("jsonrpc", Required = Required.Always)]
        public string JsonRPC
        {
            // Getter only, so every serialized request carries "jsonrpc": "2.0"; there is no
            // setter for a reader to fill.
            get { return "2.0"; }
        }

        /// <summary>
        /// Request id.
        /// </summary>
        [JsonProperty("id", Required = Required.Always)]
        public int Id
        {
            get;
            private set;
        }

        /// <summary>
        /// Name of the method to be invoked.
        /// </summary>
        [JsonProperty("method", Required = Required.Always)]
        public string Method
        {
            get;
            private set;
        }

        /// <summary>
        /// Parameter values to be used during the invocation of the method.
        /// </summary>
        [JsonProperty("params")]
        public JToken Parameters
        {
            get;
            private set;
        }

        /// <summary>
        /// Newtonsoft.Json finds this by the ShouldSerialize + property name convention; renaming
        /// Parameters without renaming this method brings "params": null back into requests.
        /// </summary>
        public bool ShouldSerializeParameters()
        {
            return Parameters != null;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    } // Request

    /// <summary>
    /// Base class for Response and Error.
    /// </summary>
    public abstract class Response
    {
        /// <summary>
        /// Версия протокола.
        /// </summary>
        [JsonProperty("jsonrpc", Required = Required.Always)]
        public string Version;

        /// <summary>
        /// Идентификатор запроса.
        /// </summary>
        [JsonProperty("id", Required = Required.Always)]
        public int Id;

        /// <summary>
        /// Объект ошибки.
        /// </summary>
        [JsonProperty("error", Required = Required.Default)]
        public Error Error;

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }

        /// <summary>
        /// "jsonrpc" and "id" are Required.Always, so reading a reply that lacks either throws
        /// JsonSerializationException; "error" is dropped on write when null.
        /// </summary>
        public bool ShouldSerializeError()
        {
            return Error != null;
        }

    } // Response

    /// <summary>
    /// Generic JSON-RPC response.
    /// </summary>
    public class GenericResponse : Response
    {
        /// <summary>
        /// Result value. Request specific.
        /// </summary>
        [JsonProperty("result", Required = Required.Default)]
        public JToken Result;

        /// <summary>
        /// Omits "result" when null, so a serialized error reply carries only "error".
        /// </summary>
        public bool ShouldSerializeResult()
        {
            return Result != null;
        }
    } // GenericResponse

    /// <summary>
    /// JSON-RPC Error.
    /// </summary>
    public class Error
    {
        /// <summary>
        /// Error code. Negative values are reserved for pre-defined errors (see official specification for more details: http://groups.google.com/group/json-rpc/web/json-rpc-1-2-proposal ).
        /// </summary>
        [JsonProperty("code", Required = Required.Always)]
        public int Code;

        /// <summary>
        /// Error message.
        /// </summary>
        [JsonProperty("message", Required = Required.Always)]
        public string Message;

        /// <summary>
        /// Additional error data.
        /// </summary>
        [JsonProperty("data")]
        public JToken Data;

        /// <summary>
        /// Omits "data" when null; "code" and "message" are Required.Always and must be present
        /// when a reply is read.
        /// </summary>
        public bool ShouldSerializeData()
        {
            return Data != null;
        }

        public override string ToString()
        {
            return JsonConvert.SerializeObject(this, Formatting.Indented);
        }
    } // Error

    /// <summary>
    /// Base of the JSON-RPC clients. One SessionWebClient, sending JSON, serves every call, so the
    /// session cookies carry over between them.
    /// </summary>
    internal abstract class Client
    {
        protected readonly SessionWebClient webClient;
        protected readonly string url;

        /// <summary>
        /// timeout is in milliseconds; zero keeps the request's default.
        /// </summary>
        protected Client(string url, int timeout)
        {
            this.url = url;
            webClient = new SessionWebClient { Timeout = timeout };
            webClient.Headers["Content-Type"] = "application/json";
        }

        /// <summary>
        /// Sends the request to url and reads the reply as TResponse.
        /// </summary>
        public abstract TResponse Rpc<TResponse>(Request request);
    }

    /// <summary>
    /// Класс специального WebClient с поддержкой cookieContainer (сохранение между запросами).
    /// </summary>
    internal class SessionWebClient : WebClient
    {
        /// <summary>
        /// One container per client instance, so cookies carry over between requests made through
        /// the same SessionWebClient but never between instances.
        /// </summary>
        private readonly CookieContainer cookieContainer;

        /// <summary>
        /// Milliseconds, as HttpWebRequest.Timeout takes them; zero or negative keeps the request's
        /// default of 100 000 ms.
        /// </summary>
        public int Timeout { get; set; }

        public SessionWebClient()
        {
            cookieContainer = new CookieContainer();
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            var response = base.GetWebResponse(request);
            GetCookies(response);
            return response;
        }

        /// <summary>
        /// Overridden alongside the synchronous overload so that async calls also store the cookies
        /// they receive.
        /// </summary>
        protected override WebResponse GetWebResponse(WebRequest request, IAsyncResult result)
        {
            var response = base.GetWebResponse(request, result);
            GetCookies(response);
            return response;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var webRequest = base.GetWebRequest(address);
            var request = webRequest as HttpWebRequest;

            // Only HTTP requests accept a cookie container and timeout; requests for other URI
            // schemes go out unchanged.
            if (request != null)
            {
                request.CookieContainer = cookieContainer;
                if (Timeout > 0)
                {
                    request.Timeout = Timeout;
                }
            }

            return webRequest;
        }

        private void GetCookies(WebResponse response)
        {
            var webResponse = response as HttpWebResponse;
            // Non-HTTP responses have no cookie collection to copy.
            if (webResponse == null)
                return;

            // session cookies workaround
            cookieContainer.Add(webResponse.Cookies);
        }
    }
} // JsonRpc

namespace Zverejnovanie.Entity
{
    /// <summary>
    /// Typed JSON-RPC response.
    /// </summary>
    /// <typeparam name="TType">Result type.</typeparam>
    public class TypedResponse<TType> : JsonRPC.Response where TType : class
    {
        /// <summary>
        /// Result value. Request specific.
        /// </summary>
        [JsonProperty("result", Required = Required.Default)]
        public TType Result;

        /// <summary>
        /// The class constraint on TType lets Result be null, so "result" is omitted on write when
        /// it is null and stays null when a reply lacks it.
        /// </summary>
        public bool ShouldSerializeResult()
        {
            return Result != null;
        }
    } // TypedResponse<TType>
}
