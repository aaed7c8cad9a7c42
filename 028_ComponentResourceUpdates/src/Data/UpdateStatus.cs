/*
 * Enumerates three mutually exclusive update states a caller can report.
 */
namespace Component.ResourceUpdates.Data
{
	public enum UpdateStatus
	{
		/// <summary>
		/// As the first member, this is the default UpdateStatus value.
		/// </summary>
		CanBeUpdated,
		AlreadyUpdated,
		NoUpdateRequired
	}
}
