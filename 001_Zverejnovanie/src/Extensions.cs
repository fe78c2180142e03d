/*
 * Turns any object into a UTF-8 application/json StringContent, ready to send as an HttpClient
 * body.
 */
using Newtonsoft.Json;
using System.Net.Http;
using System.Text;

namespace Zverejnovanie
{
    public static class Extensions
    {
        public static StringContent AsJson(this object o)
            => new StringContent(JsonConvert.SerializeObject(o), Encoding.UTF8, "application/json");
    }
}
