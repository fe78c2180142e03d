/*
 * Holds the outcome of an upload: status texts, add, update and delete counts, and warnings.
 */
namespace Zverejnovanie;

class UploadResult
{
	public string Result { get; set; }
	public string Status { get; set; }
	public string Error { get; set; }
	public string Message { get; set; }
	public string Url { get; set; }
	public int Add { get; set; }
	public int Upd { get; set; }
	public int Del { get; set; }
	public string[] Warnings { get; set; }

	/// <summary>
	/// A fresh instance has no null member, so Warnings can be enumerated without a null check.
	/// </summary>
	internal UploadResult()
	{
		Result = string.Empty;
		Status = string.Empty;
		Error = string.Empty;
		Message = string.Empty;
		Url = string.Empty;
		Add = 0;
		Upd = 0;
		Del = 0;
		Warnings = [];
	}
}
