using System.Xml.Serialization;

namespace Zverejnovanie;

/// <summary>
/// Represents a list of persons, supporting XML serialization.
/// </summary>
/// <remarks>This class is designed to be serialized into an XML format where each person is represented by a
/// <c>&lt;person&gt;</c> element within a root <c>&lt;persons&gt;</c> element.</remarks>
[XmlRoot("persons")]
public class PersonList
{
	/// <summary>
	/// Gets or sets the list of persons associated with this instance.
	/// </summary>
	[XmlElement("person")]
	public List<Person>? Persons { get; set; }
}

/// <summary>
/// Represents an individual person, including their basic information and association with a user account.
/// </summary>
public class Person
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
	/// Gets or sets the identifier of the customer associated with this instance.
	/// </summary>
	public int customer { get; set; }

	/// <summary>
	/// Gets or sets the name of the entity.
	/// </summary>
	public string? name { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether the entity is the account governor.
	/// This implies that an account can be created for this person.
	/// </summary>
	public bool is_governor { get; set; }

	/// <summary>
	/// Gets or sets the user associated with the current context.
	/// </summary>
	/// <remarks>The <see cref="user"/> property is typically used to identify or interact with a specific
	/// user in the application. Ensure that the value is properly initialized and not null when accessed to avoid
	/// runtime errors.</remarks>
	public string? user { get; set; }

	/// <summary>
	/// Gets or sets the username associated with the account.
	/// </summary>
	/// <remarks>The <see cref="username"/> property is typically used to identify a user within the system. Ensure
	/// that the value is unique and adheres to any applicable naming conventions or restrictions.</remarks>
	public string? username { get; set; }
}
