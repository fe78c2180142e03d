using System.Xml.Serialization;

namespace Zverejnovanie;

/// <summary>
/// Represents a list of licenses, supporting XML serialization.
/// </summary>
/// <remarks>This class is designed to be serialized into an XML format where each license is represented by a
/// <c>&lt;license&gt;</c> element within a root <c>&lt;licenses&gt;</c> element.</remarks>
[XmlRoot("licenses")]
public class LicenseList
{
    /// <summary>
    /// Gets or sets the list of licenses associated with the current entity.
    /// </summary>
    [XmlElement("license")]
	public List<License>? Licenses { get; set; }
}

/// <summary>
/// Represents a license associated with a contract and a specific functional area.
/// </summary>
/// <remarks>The <see cref="License"/> class encapsulates information about a license, including its unique
/// identifier, the associated contract, and the functional area it pertains to. This class is typically used in
/// scenarios where licenses need to be managed or tracked in relation to contracts and functional areas.</remarks>
public class License
{
	/// <summary>
	/// Gets or sets the unique identifier for the entity.
	/// </summary>
	public int id { get; set; }

	/// <summary>
	/// Gets or sets the contract identifier associated with this instance.
	/// </summary>
	public int contract { get; set; }

	/// <summary>
	/// Gets or sets the name of the functional area associated with this object.
	/// </summary>
	public string? functional_area { get; set; }

	/// <summary>
	/// Error message, if something goes wrong during transmission.
	/// </summary>
	public string? response { get; set; }
}
