/*
 * Maps registration records from snake_case JSON keys onto properties. It also gives
 * RegistrationCyvatro an ordering by id_skol, so lists of them can be sorted.
 */
using Zverejnovanie.Entity;

using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using Newtonsoft.Json.Linq;
using System.Net.NetworkInformation;

namespace Zverejnovanie.Entity
{
    public class RegistrationList
    {
        public List<Registration> Registrations { get; set; }
    }


    public class Registration
    {

        [JsonProperty(PropertyName = "id")]
        public int Id { get; set; }
        [JsonProperty(PropertyName = "event")]
        public int Event { get; set; }
        [JsonProperty(PropertyName = "registration_time")]
        public string Registration_time { get; set; }
        [JsonProperty(PropertyName = "participants_name")]
        public string Participants_name { get; set; }
        [JsonProperty(PropertyName = "participants_email")]
        public string Participants_email { get; set; }
        [JsonProperty(PropertyName = "customer")]
        public int Customer { get; set; }
        [JsonProperty(PropertyName = "participants_phone")]
        public string Participants_phone { get; set; }
        /// <summary>
        /// Nullable, so a JSON null is accepted here. For the non-nullable int fields, a null value
        /// fails to convert, while a missing key leaves 0.
        /// </summary>
        [JsonProperty(PropertyName = "original_id")]
        public int? Original_Id { get; set; }

        /// <summary>
        /// Kept out of JSON in both directions, so it only carries a value set in code.
        /// </summary>
        [JsonIgnore]
        public string Response { get; set; }






    }


    public class RegistrationCyvatro : IComparable
    {
        public int id_skol { get; set; }
        public int id_zakaz { get; set; }
        public int pocet_prihlasenych { get; set; }

        /// <summary>
        /// Compares by id_skol alone. Any other object goes to int.CompareTo(object), which returns
        /// 1 for null, compares against a boxed int, and throws ArgumentException for other types.
        /// </summary>
        public int CompareTo(object obj)
        {
            var other = obj as RegistrationCyvatro;
            if (other != null)
                return this.id_skol.CompareTo(other.id_skol);

            return this.id_skol.CompareTo(obj);
        }
    }
}
