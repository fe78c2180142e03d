using System.Xml.Serialization;

namespace Zverejnovanie;

/// <summary>
/// Represents a list of users, supporting XML serialization.
/// </summary>
/// <remarks>This class is designed to be serialized into an XML format where each user is represented by a
/// <c>&lt;user&gt;</c> element within a root <c>&lt;users&gt;</c> element.</remarks>
[XmlRoot("users")]
public class UserList
{
	/// <summary>
	/// Gets or sets the collection of users associated with this instance.
	/// </summary>
	[XmlElement("user")]
	public List<User>? Users { get; set; }
}

/// <summary>
/// Represents a user entity with details such as user ID, username, email, and activation status.
/// </summary>
/// <remarks>The <see cref="User"/> class is designed to encapsulate user-related information, including
/// identification, contact details, and account status.
/// <br />Person need to have governor role assigned and email is obligatory.</remarks>
public class User
{
	/// <summary>
	/// Gets or sets the unique identifier for the user.
	/// </summary>
	public int id { get; set; }

	/// <summary>
	/// Gets or sets the username associated with the account.
	/// </summary>
	/// <remarks>The username is typically used to identify the account within the system.  Ensure that the value
	/// is unique and adheres to any applicable validation rules.</remarks>
	public string? username { get; set; }

	/// <summary>
	/// Gets or sets the email address associated with the user.
	/// </summary>
	public string? email { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether the entity is active.
	/// </summary>
	public bool is_active { get; set; }
}
