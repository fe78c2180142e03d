using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Zverejnovanie;

/// <summary>
/// Represents a list of contracts, supporting XML serialization.
/// </summary>
/// <remarks>This class is designed to be serialized into an XML format where each <see cref="Contract"/> is
/// represented by a <c>&lt;contract&gt;</c> element within a root <c>&lt;contracts&gt;</c> element.</remarks>
[XmlRoot("contracts")]
public class ContractList
{
    /// <summary>
    /// Gets or sets the list of contracts associated with the current entity.
    /// </summary>
    [XmlElement("contract")]
	public List<Contract>? Contracts { get; set; }
}

/// <summary>
/// Represents a contract associated with a customer, including its details and licenses.
/// </summary>
/// <remarks>The <see cref="Contract"/> class encapsulates all relevant information about a contract, such as its
/// unique identifier, associated customer, state, type, and financial details. It also contains an optional collection
/// of licenses associated with the contract, which is excluded during JSON serialization.</remarks>
public class Contract
{
	/// <summary>
	/// Gets or sets the unique identifier for the entity.
	/// </summary>
	public int id { get; set; }

	/// <summary>
	/// Gets or sets the identifier of the customer associated with the entity.
	/// </summary>
	public int customer { get; set; }

	/// <summary>
	/// Gets or sets the sequence number associated with the entity.
	/// </summary>
	public string? sequence_number { get; set; }

	/// <summary>
	/// Gets or sets the current state of the entity.
	/// </summary>
	public string? state { get; set; }

	/// <summary>
	/// Gets or sets the date associated with the entity.
	/// </summary>
	public string? date { get; set; }

	/// <summary>
	/// Gets or sets the contract number associated with the entity.
	/// </summary>
	public string? contract_number { get; set; }

	/// <summary>
	/// Gets or sets the price value.
	/// </summary>
	public decimal price { get; set; }

	/// <summary>
	/// Gets or sets the date when system support was activated
	/// </summary>
	public string? system_support_since { get; set; }

	/// <summary>
	/// Gets or sets the price for system support usage.
	/// </summary>
	public decimal system_support_price { get; set; }

	/// <summary>
	/// Gets or sets the type of contract associated with the entity.
	/// </summary>
	public string? contract_type { get; set; }

	/// <summary>
	/// Gets or sets the periodicity value.
	/// </summary>
	public int periodicity { get; set; }

	/// <summary>
	/// Error message, if something goes wrong during transmission.
	/// </summary>
	public string? response { get; set; }

	// child
	/// <summary>
	/// Gets or sets the list of licenses associated with the current entity.
	/// </summary>
	[JsonIgnore]
	public LicenseList? licenses { get; set; }
}
