namespace Zverejnovanie;

/// <summary>
/// Represents the result of a token request, including the status, error information, and token details.
/// </summary>
/// <remarks>This class is typically used to encapsulate the response of a token request operation.  It provides
/// information about whether the operation succeeded and, if not, why it failed.  The token itself, along with its
/// expiration details, is also included.</remarks>
class TokenResult
{
	/// <summary>
	/// Gets or sets a value indicating whether the operation completed successfully.
	/// </summary>
	public bool Status { get; set; }

	/// <summary>
	/// Gets or sets the error message associated with the current operation.
	/// </summary>
	public string? Error { get; set; }

	/// <summary>
	/// Gets or sets the authentication token used for secure communication.
	/// </summary>
	public string? Token { get; set; }

	/// <summary>
	/// Newtonsoft.Json fills this private, write-only property from the "access_token" key and
	/// copies the value into Token. With no getter, it is never written back out.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("access_token")]
	string AccessToken
	{
		set => Token = value;
	}

	/// <summary>
	/// Gets or sets the expiration time of the item in Universal Coordinated Time (UTC).
	/// </summary>
	public DateTime Expiration { get; set; }

	/// <summary>
	/// Local time to check eventual expire of the token.
	/// </summary>
	public DateTime ExpirationDate { get; set; }
}
