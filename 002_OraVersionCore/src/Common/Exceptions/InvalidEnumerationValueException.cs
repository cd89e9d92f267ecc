/*
 * Exception for text that does not parse into the given enumeration type; the message quotes the
 * value and the type's full name.
 */
using System;

namespace OraVersion.Core.Common.Exceptions
{
	public class InvalidEnumerationValueException
		: Exception
	{
		public InvalidEnumerationValueException(Type enumerationType,
			object value)
			: base(string.Format("Invalid enumeration value [{0}] for enumeration '{1}'", value, enumerationType.FullName))
		{ }
	}
}
