namespace Zverejnovanie;

/// <summary>
/// Carries a value as the "requestData" member of a JSON request body.
/// </summary>
class RequestData<T>
{
	public T requestData { get; set; }

	public RequestData(T requestData)
	{
		this.requestData = requestData;
	}
}
