/*
 * Compares two records of the same type field by field through reflection, reading every public
 * property of the left record's runtime type from both sides. Array-valued properties are compared
 * element by element after a length check, and other values use their own Equals.
 */
using System;
using System.Reflection;
using System.Collections;

namespace Bespoke.ResearchExpert.Data
{
	/// <summary>
	/// Contains a set of utility methods that can be called on any
	/// type of record.
	/// </summary>
	public static class RecordUtility
	{
		/// <summary>
		/// Compares two records for equality.
		/// </summary>
		public static bool Equals<T>(T lhs, T rhs)
		{
			// With either side null, this falls through to reference equality, so two nulls are
			// equal and one null is not.
			if (lhs != null && rhs != null)
			{
				Type objectType = lhs.GetType();
				PropertyInfo[] propertyList = objectType.GetProperties();
				foreach (PropertyInfo property in propertyList)
				{
					object lhsValue = property.GetValue(lhs, null);
					object rhsValue = property.GetValue(rhs, null);
					if (lhsValue is Array)
					{
						Array lhsArray = (Array)lhsValue;
						Array rhsArray = (Array)rhsValue;
						if (rhsArray == null || lhsArray.Length != rhsArray.Length)
							return false;
						IEnumerator lhsEnum = lhsArray.GetEnumerator();
						IEnumerator rhsEnum = rhsArray.GetEnumerator();
						// Lengths already match here, so both enumerators run out together.
						while (lhsEnum.MoveNext() && rhsEnum.MoveNext())
						{
							if (!ValueEquals(lhsEnum.Current, rhsEnum.Current))
								return false;
						}
					}
					else if (!ValueEquals(lhsValue, rhsValue))
						return false;
				}
				return true;
			}
			return Object.ReferenceEquals(lhs, rhs);
		}

		private static bool ValueEquals(object lhsValue, object rhsValue)
		{
			if (lhsValue != null && rhsValue != null)
				return lhsValue.Equals(rhsValue);
			// Both null gives true; exactly one null gives false.
			return Object.ReferenceEquals(lhsValue, rhsValue);
		}
	}
}
