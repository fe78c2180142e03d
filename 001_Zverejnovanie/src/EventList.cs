using System.Xml.Serialization;

namespace Zverejnovanie;

/// <summary>
/// Represents a collection of events, supporting XML serialization.
/// </summary>
/// <remarks>This class is designed to be serialized into an XML format where each event is represented by an
/// <c>&lt;event&gt;</c> element within a root <c>&lt;events&gt;</c> element.</remarks>
[XmlRoot("events")]
public class EventList
{
	/// <summary>
	/// Gets or sets the list of events associated with the current entity.
	/// </summary>
	[XmlElement("event")]
	public List<Event>? Events { get; set; }
}

/// <summary>
/// Represents an event, including details such as its name, time, duration, location, and registration information.
/// </summary>
/// <remarks>The <see cref="Event"/> class is designed to encapsulate all relevant information about an event,
/// including its scheduling, participant limits, and associated metadata. It is commonly used for managing event
/// registrations, ratings, and related attachments.</remarks>
public class Event
{
	/// <summary>
	/// Gets or sets the unique identifier for the entity.
	/// </summary>
	public int id { get; set; }

	/// <summary>
	/// Gets or sets the original identifier for the entity.
	/// </summary>
	public int original_id { get; set; }

	/// <summary>
	/// Gets or sets the name of the entity.
	/// </summary>
	public string? name { get; set; }

	/// <summary>
	/// Gets or sets the description of the entity.
	/// </summary>
	public string? description { get; set; }

	/// <summary>
	/// Gets or sets the time associated with the entity, expressed as an offset from UTC.
	/// </summary>
	/// <example>
	/// 2019-09-20T08:25:34+02:00
	/// </example>
	public string? time { get; set; }

	/// <summary>
	/// Gets or sets the duration of the event.
	/// Format is HH:MM:SS
	/// </summary>
	public string? duration { get; set; }

	/// <summary>
	/// Gets or sets the price per person for the associated service or item.
	/// </summary>
	public string? price_per_person { get; set; }

	/// <summary>
	/// Gets or sets the location associated with the entity.
	/// </summary>
	public string? location { get; set; }

	/// <summary>
	/// Gets or sets the empty value, if there is no limit.
	/// Nullable value used for compatibility
	/// </summary>
	public int? max_participant_count { get; set; }

	/// <summary>
	/// Gets or sets the number of participants currently registered for the event.
	/// Nullable value used for compatibility
	/// </summary>
	public int? registered_participant_count { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether registration is currently open.
	/// </summary>
	public bool is_registration_open { get; set; }

	/// <summary>
	/// Gets or sets the name of the attachment associated with the current operation.
	/// </summary>
	public string? attachment { get; set; }

	/// <summary>
	/// Gets or sets the label for the attachment.
	/// </summary>
	public string? attachment_label { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether the rating functionality is enabled or disabled.
	/// </summary>
	public bool is_rating_open { get; set; }

	/// <summary>
	/// Error message, if something goes wrong during transmission.
	/// </summary>
	public string? response { get; set; }
}
