/*
 * Holds one participant's rating of an event for Json.NET: the event id maps to the JSON key
 * "event", other properties keep their own names, and customer may be null.
 */
using Newtonsoft.Json;

namespace Zverejnovanie.Entity
{
    public class EventRating
    {
        public int id { get; set; }

        [JsonProperty("event")]
        public int event_id { get; set; }

        public int content_rating { get; set; }
        public int presentation_rating { get; set; }
        public int lector_rating { get; set; }
        public int applicability_rating { get; set; }
        public int conditions_rating { get; set; }
        public bool would_you_attend_again { get; set; }
        public string comments { get; set; }

        public int? customer { get; set; }
        public string filled_by { get; set; }
        public string email { get; set; }

    }
}
