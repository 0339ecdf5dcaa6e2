namespace Bespoke.ResearchExpert.Data
{
	/// <summary>
	/// Enumeration of valid user roles.
	/// </summary>
	public enum Role
	{
		Observer = 0,
		User = 1,
		Administrator = 2
	}
}
