namespace Polybrush
{
	/// <summary>
	/// A special interface that defines require a Default property. This is used in the settings window for iterating options and automatically building buttons for them.
	/// </summary>
	public interface z_IHasDefault
	{
		/// <summary>
		/// Returns nothing, so implementers reset their own fields in place.
		/// </summary>
		void SetDefaultValues();
	}
}
