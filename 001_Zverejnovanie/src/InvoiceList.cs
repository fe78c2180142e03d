using System.Xml.Serialization;

namespace Zverejnovanie;

/// <summary>
/// Represents a list of invoices, supporting XML serialization.
/// </summary>
/// <remarks>This class is designed to be serialized into an XML format where each invoice is represented by an
/// <c>&lt;invoice&gt;</c> element within a root <c>&lt;invoices&gt;</c> element.</remarks>
[XmlRoot("invoices")]
public class InvoiceList
{
	/// <summary>
	/// Gets or sets the list of invoices associated with this instance.
	/// </summary>
	[XmlElement("invoice")]
	public List<Invoice>? Invoices { get; set; }
}

/// <summary>
/// Represents an invoice associated with a customer, including details such as invoice number, issue date, due date, and
/// price.
/// </summary>
/// <remarks>The <see cref="Invoice"/> class encapsulates all relevant information about an invoice, including its
/// unique identifier, customer association, and payment details.</remarks>
public class Invoice
{
	/// <summary>
	/// Gets or sets the unique identifier for the entity.
	/// </summary>
	public int id { get; set; }

	/// <summary>
	/// Gets or sets the invoice number associated with the transaction.
	/// </summary>
	public string? invoice_number { get; set; }

	/// <summary>
	/// Gets or sets the subject of the communication.
	/// </summary>
	public string? subject { get; set; }

	/// <summary>
	/// Gets or sets the identifier of the customer associated with the entity.
	/// </summary>
	public int customer { get; set; }

	/// <summary>
	/// Gets or sets the issue date of the document or entity.
	/// </summary>
	public string? issue_date { get; set; }

	/// <summary>
	/// Gets or sets the due date.
	/// </summary>
	public string? due_date { get; set; }

	/// <summary>
	/// Gets or sets the price associated with the entity.
	/// </summary>
	public string? price { get; set; }

	/// <summary>
	/// Gets or sets the PDF file path associated with the entity.
	/// </summary>
	public string? pdf_file { get; set; }

	/// <summary>
	/// Gets or sets the response string associated with the operation.
	/// </summary>
	public string? response { get; set; }
}
