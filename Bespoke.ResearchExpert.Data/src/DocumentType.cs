namespace Bespoke.ResearchExpert.Data
{
	/// <summary>
	/// Enumeration of valid document types.
	/// </summary>
	public enum DocumentType
	{
		AdobeAcrobat = 0
	}
}
