using System;

/// <summary>
/// Thrown by the data lookups when a table has no row for the asked id.
/// </summary>
public class DataNotFoundException : Exception
{
	public DataNotFoundException() : base("data not found")
	{
	}

	public DataNotFoundException(string message) : base(message)
	{
	}
}
