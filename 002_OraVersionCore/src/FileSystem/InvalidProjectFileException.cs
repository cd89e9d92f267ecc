/*
 * Exception for a project file that cannot be loaded or used; one constructor adds the file path
 * to the message, and both accept an optional inner exception.
 */
using System;

namespace OraVersion.Core.FileSystem
{
	public class InvalidProjectFileException
		: Exception
	{
		public InvalidProjectFileException(Exception innerException = null)
			: base("Invalid OraVersion Project file", innerException)
		{ }

		public InvalidProjectFileException(string filePath, Exception innerException = null)
			: base(string.Format("Invalid OraVersion Project file: '{0}'", filePath), innerException)
		{ }
	}
}
