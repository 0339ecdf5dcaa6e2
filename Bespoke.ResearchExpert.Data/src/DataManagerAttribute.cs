using System;

namespace Bespoke.ResearchExpert.Data
{
	/// <summary>
	/// Custom attribute to keep track of those types which 
	/// act as data managers for the application.
	/// </summary>
	[AttributeUsageAttribute(AttributeTargets.Class,
		AllowMultiple=false)]
	public class DataManagerAttribute : Attribute
	{
		/// <summary>
		/// Provides access to the name of the method that
		/// needs to be called to initialize a data manager.
		/// </summary>
		public string InitMethod
		{
			get { return mInitMethod; }
		}

		/// <summary>
		/// Initialization constructor.
		/// </summary>
		public DataManagerAttribute(string initMethod)
		{
			mInitMethod = initMethod;
		}

		private string mInitMethod;
	}
}
