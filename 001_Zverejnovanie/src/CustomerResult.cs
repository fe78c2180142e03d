/*
 * Defines the shapes that JSON API replies are read into. Each search shape carries count, next,
 * previous, a results array of items and a response string. Each single-item shape carries only
 * the created or fetched Id and a Response string. CustomerResult and UserResult are the
 * exceptions, with more fields. All properties are settable, so a reply missing a key simply
 * leaves that property at its default.
 */
namespace Zverejnovanie;


/// <summary>
/// The results here are full Customer objects, whose nullable flags and codes accept a JSON null,
/// unlike CustomerResult.
/// </summary>
class CustomerSearchResult
{
	public int count { get; set; }
	public string? next { get; set; }
	public string? previous { get; set; }
	public Customer[]? results { get; set; }
	public string? response { get; set; }
}

/// <summary>
/// Unlike Customer, the flags and codes here are non-nullable, so a JSON null for any of them
/// fails deserialization. Original_id and Organization_id are strings here. Newtonsoft.Json
/// matches these PascalCase names to the keys case-insensitively.
/// </summary>
class CustomerResult
{
	public int Id { get; set; }
	public string? Original_id { get; set; }
	public string? Name { get; set; }
	public string? Street_and_number { get; set; }
	public string? City { get; set; }
	public string? County { get; set; }
	public string? Postcode { get; set; }
	public bool Is_electronic_billing_allowed { get; set; }
	public bool Is_gdpr_signed { get; set; }
	public string? Organization_id { get; set; }
	public string? Tax_id { get; set; }
	public string? Value_added_tax_id { get; set; }
	public string? Customer_type { get; set; }
	public string? Template_header_1 { get; set; }
	public string? Template_header_2 { get; set; }
	public int Cadastral_territory_code { get; set; }
	public int Municipality_code { get; set; }
	public int County_code { get; set; }
	public int Number_of_inhabitants { get; set; }
	public string? Activation_key { get; set; }
	public string? Response { get; set; }
	/// <summary>
	/// CustomerResult is the only shape in this file with a Result string in addition to Response.
	/// </summary>
	public string? Result { get; set; }
}

class UserSearchResult
{
    public int count { get; set; }
    public string? next { get; set; }
    public string? previous { get; set; }
    /// <summary>
    /// Items are UserResult rather than User, so each found user can carry its own Response text.
    /// </summary>
    public UserResult[]? results { get; set; }
	public string? response { get; set; }
}

class UserResult
{
    public int Id { get; set; }
    public string? Username { get; set; }
    public string? Email { get; set; }
    /// <summary>
    /// Non-nullable, so a JSON null here fails deserialization instead of reading as false.
    /// </summary>
    public bool Is_active { get; set; }
	public string? Response { get; set; }
}

class PersonSearchResult
{
	public int count { get; set; }
	public string? next { get; set; }
	public string? previous { get; set; }
	/// <summary>
	/// Person has no response property, so per-item error text is not kept here, unlike Contract or
	/// Event items.
	/// </summary>
	public Person[]? results { get; set; }
	public string? response { get; set; }
}

class PersonResult
{
	public int Id { get; set; }
	public string? Response { get; set; }
}

class ContractSearchResult
{
	public int count { get; set; }
	public string? next { get; set; }
	public string? previous { get; set; }
	public Contract[]? results { get; set; }
	public string? response { get; set; }
}

class InvoiceSearchResult
{
	public int count { get; set; }
	public string? next { get; set; }
	public string? previous { get; set; }
	public Invoice[]? results { get; set; }
	public string? response { get; set; }
}

/// <summary>
/// ContractResult, InvoiceResult, LicenseResult, EventResult and RegResult share this Id plus
/// Response shape.
/// </summary>
class ContractResult
{
	public int Id { get; set; }
	public string? Response { get; set; }
}

class InvoiceResult
{
	public int Id { get; set; }
	public string? Response { get; set; }
}

class LicenseResult
{
	public int Id { get; set; }
	public string? Response { get; set; }
}

class EventSearchResult
{
	public int count { get; set; }
	public string? next { get; set; }
	public string? previous { get; set; }
	public Event[]? results { get; set; }
	public string? response { get; set; }
}

class EventResult
{
	public int Id { get; set; }
	public string? Response { get; set; }
}

class EventRatingsResult
{
	public int count { get; set; }
	public string? next { get; set; }
	public string? previous { get; set; }
	public Entity.EventRating[]? results { get; set; }
	public string? response { get; set; }
}

class RegSearchResult
{
	public int count { get; set; }
	public string? next { get; set; }
	public string? previous { get; set; }
	public Entity.Registration[]? results { get; set; }
	public string? response { get; set; }
}

class RegResult
{
	public int Id { get; set; }
	public string? Response { get; set; }
}
