using System;

namespace Zverejnovanie.Entity
{
    /// <summary>
    /// Every member carries NullValueHandling.Ignore, so a property left null is left out of the
    /// JSON rather than sent as null.
    /// </summary>
    public class DisplayableMimePart
    {
        /*
		 * MUST BE COMPATIBLE WITH SDK://BACKEND/SOURCE/COMMON/MESSAGE/MIME_H
		 *
		 * Struktura telo spravy, ktore je zobratelne pre GUI
		 *
		 */
        [Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string id { get; set; }

		/*
		 * Content type string
		 *
		 * Content type of the part, general syntax:
		 * content-type  := type "/" subtype *[";" parameter]
		 */
		[Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string contentType { get; set; }

		/*
		 * String|Base16
		 *
		 * MIME part content, text is in UTF-8. Base16 is HEX string.
		 *
		 * In case of binary content use Base64 internally, but send data in
		 * Base16 representation. This is necessary since JSON-RPC requires
		 * all strings to be encoded in UTF-8 and Base64 uses characters,
		 * that are not valid reported as result of strict UTF-8 encoder.
		 */
		[Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string content { get; set; }
    }


    /// <summary>
    /// A recipient entry. Unset members are omitted from the serialized JSON, so the server sees
    /// them as absent rather than null.
    /// </summary>
    public class EmailAddressShort
    {
        
        /*
		 * UTF-8 STRING
		 *
		 * Email address, not really well formatted.
		 */
		[Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string address { get; set; }

		/*
		 * OID
		 *
		 * Database contact identifier, when KNOWN contact is inserted as recipient of email.
		 */
		[Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string contactId { get; set; }

		/*
		 * UTF-8 STRING
		 *
		 * User friendly name, which is displayed to user. If it is NULL or empty
		 * string, then UNKNOWN contact is inserted as recipient.
		 */
		[Newtonsoft.Json.JsonProperty(NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
		public string name { get; set; }
    }

    /// <summary>
    /// Plain form data. Every field is a string, and nothing here checks or converts the values.
    /// </summary>
    public class EmailForm
    {
        public string Kontrola { get; set; }

        public string Datum { get; set; }
        public string Gdpr { get; set; }
        
        public string Eml { get; set; }

        // Základné údaje účastníka - right side
        public string Name { get; set; }
        public string Ico { get; set; }
        public string Dic { get; set; }
        public string Adresa { get; set; }
        public string Psc { get; set; }
        public string Obec { get; set; }
        public string Statutar { get; set; }

        // Odborná činnosť účastníka 
        public string Ef { get; set; }
        public string PocetFa { get; set; }
        public string PocetObyv { get; set; }

        // Osoba, ktorá hlási údaje 

        public string Vyplnil { get; set; }
        public string Email { get; set; }
        public string Tel { get; set; }
    }


    /// <summary>
    /// Pairs a form with its check results. The form reference is fixed at construction, but the
    /// form's own fields and the check fields stay settable.
    /// </summary>
    internal class EmailFormWithChecks
    {
        public readonly EmailForm ef;

        public EmailFormWithChecks(EmailForm e)
        {
            ef = e;
        }

        public string KontrolaUZ { get; set; }
        public string ICOano { get; set; }
        public string DICano { get; set; }
        public string DICnie { get; set; }
    }
}
