using System.Xml.Serialization;
using Newtonsoft.Json;

namespace Zverejnovanie;

/// <summary>
/// Represents a list of customers, supporting XML serialization.
/// </summary>
/// <remarks>This class is designed to be serialized into an XML format where each customer is
/// represented by a <c>&lt;customer&gt;</c> element within a root <c>&lt;customers&gt;</c> element.</remarks>
[XmlRoot("customers")]
public class CustomerList
{
	/// <summary>
	/// Gets or sets the list of customers associated with the current entity.
	/// </summary>
	[XmlElement("customer")]
	public List<Customer>? Customers { get; set; }
}

/// <summary>
/// Represents a customer entity with detailed information about their identity, address, and other attributes.
/// </summary>
/// <remarks>The <see cref="Customer"/> class encapsulates properties that describe a customer's identity, address,
/// and other metadata. It is designed to be flexible and accommodate various customer types, such as organizations or
/// individuals. Null values are used to represent unspecified or optional properties.</remarks>
public class Customer
{
	/// <summary>
	/// Gets or sets the unique identifier for the entity.
	/// </summary>
	public int id { get; set; }

	/// <summary>
	/// Gets or sets the original identifier of the entity.
	/// </summary>
	public int original_id { get; set; }

	/// <summary>
	/// Gets or sets the name of the entity.
	/// </summary>
	public string? name { get; set; }

	/// <summary>
	/// Gets or sets the street address, including the number.
	/// </summary>
	public string? street_and_number { get; set; }

	/// <summary>
	/// Gets or sets the name of the city.
	/// </summary>
	public string? city { get; set; }

	/// <summary>
	/// Gets or sets the name of the county with which api is working.
	/// </summary>
	public string? county { get; set; }

	/// <summary>
	/// Gets or sets the postal code associated with the location.
	/// </summary>
	public string? postcode { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether electronic billing is allowed.
	/// Nullable value used for compatibility.
	/// </summary>
	public bool? is_electronic_billing_allowed { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether GDPR (General Data Protection Regulation) consent has been signed.
	/// Nullable value used for compatibility
	/// </summary>
	public bool? is_gdpr_signed { get; set; }

	/// <summary>
	/// Gets or sets the unique identifier for the organization.
	/// </summary>
	public string? organization_id { get; set; }

	/// <summary>
	/// Gets or sets the tax identifier associated with the entity.
	/// </summary>
	public string? tax_id { get; set; }

	/// <summary>
	/// Gets or sets the value-added tax (VAT) identification number.
	/// </summary>
	/// <remarks>This property is used to store the VAT ID number</remarks>
	public string? value_added_tax_id { get; set; }

	/// <summary>
	/// Gets or sets the type of customer.
	/// Can be a blank string or only usable value 'v'
	/// </summary>
	public string? customer_type { get; set; }

	/// <summary>
	/// Gets or sets the header text for the first template section.
	/// </summary>
	public string? template_header_1 { get; set; }

	/// <summary>
	/// Gets or sets the header text for the second template section.
	/// </summary>
	public string? template_header_2 { get; set; }

	/// <summary>
	/// Gets or sets the cadastral territory code used to uniquely identify a cadastral territory.
	/// Nullable value used for compatibility
	/// </summary>
	public int? cadastral_territory_code { get; set; }

	/// <summary>
	/// Gets or sets the municipality code used to uniquely identify a municipality.
	/// Nullable value used for compatibility
	/// </summary>
	public int? municipality_code { get; set; }

	/// <summary>
	/// Gets or sets the county code used to uniquely identify a county.
	/// Nullable value used for compatibility
	/// </summary>
	public int? county_code { get; set; }

	/// <summary>
	/// Gets or sets the number of inhabitants for the assigned municipality.
	/// Nullable value used for compatibility
	/// </summary>
	public int? number_of_inhabitants { get; set; }

	/// <summary>
	/// An object returned by api. Contains a generated string (16 characters shortly)
	/// that can be displayed permanently on the website of the customer.
	/// </summary>
	public string? activation_key { get; set; }

	// child
	/// <summary>
	/// Gets or sets the list of persons associated with the current entity.
	/// </summary>
	[JsonIgnore]
	public PersonList? persons { get; set; }
}
