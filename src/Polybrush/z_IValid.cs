namespace Polybrush
{

	/// <summary>
	/// An interface that defines requirements to get an IsValid property.
	/// </summary>
	public interface z_IValid
	{
		/// <summary>
		/// Get-only, so callers can read validity but the interface gives no way to set it.
		/// </summary>
		bool IsValid { get; }
	}

}
