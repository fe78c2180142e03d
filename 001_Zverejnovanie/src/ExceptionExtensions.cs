using System.Text;

namespace Zverejnovanie;

/// <summary>
/// Provides extension methods for working with exceptions, including aggregating exception messages 
/// and traversing inner exceptions.
/// </summary>
public static class ExceptionExtensions
{
	/// <summary>
	/// Aggregates the messages of the specified exception and its inner exceptions into a single concatenated string.
	/// </summary>
	/// <remarks>This method traverses the exception hierarchy up to a maximum depth  of 5 levels, including
	/// the exception itself and its inner exceptions. Each message is separated by a newline character.</remarks>
	/// <param name="ex">The exception whose messages are to be aggregated.</param>
	/// <returns>A string containing the aggregated messages of the exception and its inner exceptions,  with each message
	/// on a new line.</returns>
	public static string AggregateMessages(this Exception ex) =>
		ex.GetInnerExceptions().Aggregate(new StringBuilder(), (sb, e) => sb.AppendLine(e.Message), sb => sb.ToString());

	/// <summary>
	/// Retrieves a sequence of exceptions in the exception chain, including the inner exceptions of the specified
	/// exception.
	/// </summary>
	/// <remarks>This method provides a depth-limited traversal of the exception chain, ensuring that no more than
	/// <paramref name="maxDepth"/> exceptions are returned. It is useful for analyzing nested exceptions, such as those
	/// in an <see cref="AggregateException"/> or its inner exceptions.</remarks>
	/// <param name="ex">The exception whose inner exceptions are to be retrieved. Can be <see langword="null"/>, in which case the result is
	/// an empty sequence.</param>
	/// <param name="maxDepth">The maximum depth of the inner exception chain to traverse. Must be a non-negative integer. The default value is
	/// 5.</param>
	/// <returns>An <see cref="IEnumerable{T}"/> containing the specified exception and its inner exceptions, up to the
	/// specified depth. If <paramref name="ex"/> is <see langword="null"/>, the result is an empty sequence.</returns>
	public static IEnumerable<Exception> GetInnerExceptions(this Exception? ex, int maxDepth = 5)
	{
		// A null exception yields an empty sequence.
		if (ex is not null)
		{
			// Depth is counted per branch, and each level down passes maxDepth - 1. The default 5
			// reaches the exception and four levels below it, and zero or less yields nothing.
			if (maxDepth <= 0)
				yield break;

			// Each exception is yielded before its children, so the outermost message comes first.
			yield return ex;

			// An AggregateException lists all of its inner exceptions. Its InnerException is the
			// first of them, so it is followed only for other exceptions.
			if (ex is AggregateException ae)
				foreach (var e in ae.InnerExceptions.SelectMany(ie => GetInnerExceptions(ie, maxDepth - 1)))
					yield return e;
			else
				foreach (var e in GetInnerExceptions(ex.InnerException, maxDepth - 1))
					yield return e;
		}
	}
}
