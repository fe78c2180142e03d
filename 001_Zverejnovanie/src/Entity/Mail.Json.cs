/*
 * Describes mail messages for Json.NET. Mail holds one message's addresses, flags, folder, size
 * and dates. MailResult wraps lists of messages together with errors. A custom converter writes
 * the receive date as compact UTC text and reads it back. The four enums only declare fixed value
 * sets and carry no behaviour.
 */
using Zverejnovanie.Entity.JsonRPC;
using Zverejnovanie.ServiceRefDigiMesto;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Mail;

namespace Zverejnovanie.Entity
{
    /// <summary>
    /// Reference-type properties set to null are left out of the written JSON. The bool and long
    /// properties can never be null, so NullValueHandling.Ignore never drops them: they are always
    /// written, including false and 0.
    /// </summary>
    public class Mail
    {
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<Attachment> attachments {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<EmailAddressShort> bcc {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<EmailAddressShort> cc {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<DisplayableMimePart> displayableParts {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool encrypt {get; set;}
        /// <summary>
        /// JsonIgnore takes precedence over the JsonProperty below it, so encryptInfo is never
        /// written or read. The same holds for headers, priority, signInfo and watermark.
        /// </summary>
        [JsonIgnore]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string encryptInfo {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string folderId {get; set;}
        [JsonProperty("from", NullValueHandling = NullValueHandling.Ignore)]
        public EmailAddressShort from { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool hasAttachment {get; set;}
        [JsonIgnore]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string headers {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string id {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool isAnswered {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool isDraft {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool isFlagged {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool isForwarded {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool isJunk {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool isMDNSent {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool isReadOnly {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool isSeen {get; set;}
        /// <summary>
        /// modifiedDate and sendDate stay raw strings, unlike ReceiveDate, so no format is checked
        /// when they are read.
        /// </summary>
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string modifiedDate {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public EmailAddressShort notificationTo {get; set;}
        [JsonIgnore]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string priority {get; set;}
        /// <summary>
        /// A null ReceiveDate is omitted on write by NullValueHandling. Any other value goes
        /// through the converter in both directions.
        /// </summary>
        [JsonConverter(typeof(JsonDateTimeConverterRfc2445))]
        [JsonProperty("receiveDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? ReceiveDate {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<EmailAddressShort> replyTo {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool requestDSN {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool send { get; set; }
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string sendDate {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public EmailAddressShort sender {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool showExternal {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public bool sign {get; set;}
        [JsonIgnore]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string signInfo {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public long size {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string subject {get; set;}
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public List<EmailAddressShort> to {get; set;}
        [JsonIgnore]
        [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
        public string watermark {get; set;}
    }

    /// <summary>
    /// Any of the three lists stays null when its key is absent from the JSON. Both list and result
    /// hold Mail, and nothing here decides which one a reply fills.
    /// </summary>
    public class MailResult
    {
        public List<Error> errors { get; set; }
        public List<Mail> list { get; set; }
        public List<Mail> result { get; set; }
    }

    /// <summary>
    /// Reads and writes a date-time as RFC 2445 text in UTC, e.g. 20190920T062534Z. A null stays
    /// null.
    /// </summary>
    public class JsonDateTimeConverterRfc2445 : JsonConverter<DateTimeOffset?>
    {
        /// <summary>
        /// The quoted T and Z are literal characters. The text therefore carries no offset, and the
        /// Z is only matched, not interpreted; on read, AssumeUniversal supplies the zero offset.
        /// </summary>
        const string format = "yyyyMMdd'T'HHmmss'Z'";

        /// <summary>
        /// A JSON null returns null before any parsing. Any other token's value is cast to string,
        /// so a non-string token throws InvalidCastException. Text that does not match the format
        /// exactly throws FormatException.
        /// </summary>
        public override DateTimeOffset? ReadJson(JsonReader reader, Type objectType, DateTimeOffset? existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return null;
            // Example: text ending in T153000Z reads with hour 15, minute 30, second 0 and offset
            // +00:00.
            return DateTimeOffset.ParseExact((string)reader.Value, format, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        }

        /// <summary>
        /// The value is shifted to UTC before formatting, so 10:15:00 at offset +02:00 is written
        /// with the time part 081500 and a trailing Z. The original offset is not kept.
        /// </summary>
        public override void WriteJson(JsonWriter writer, DateTimeOffset? value, JsonSerializer serializer)
        {
            if (value == null)
                writer.WriteNull();
            else
                writer.WriteValue(value.Value.UtcDateTime.ToString(format, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>
    /// Members take the default int values from 0 in declared order, so FRoot is 0 and FTask is 5.
    /// Inserting or reordering members changes which member a stored number maps to.
    /// </summary>
    public enum FolderType { FRoot, FMail, FCalendar, FContact, FNote, FTask }
    public enum FolderPlaceType { FPlaceMailbox, FPlacePublic, FPlaceArchive, FPlacePeople }
    public enum FolderSubType { FSubNone, FSubInbox, FSubDefault, FSubDeletedItems, FSubDrafts, FSubJunkEmail, FSubSentItems, FSubGalContacts, FSubGalResources }
    public enum FolderAccessType { FAccessAdmin, FAccessReadOnly, FAccessListingOnly }
}
