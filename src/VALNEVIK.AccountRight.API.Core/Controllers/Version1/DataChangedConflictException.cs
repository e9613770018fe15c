#region Usings

using System;
using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Core.Interfaces;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version1
{
	/// <summary>
	/// Exception returned when a Delete() or Update() operation attempts to modify an entity that is newer than the version specified on the request.
	/// </summary>
	[Serializable]
    [Obsolete("Only required for backward compatibility support of 2013.0")]
	public class DataChangedConflictException : Exception, IDataChangedConflictException
	{
		/// <summary>
		/// Serialization constructor that lets a [Serializable] exception be rebuilt when
		/// deserialized. It adds no state of its own.
		/// </summary>
		protected DataChangedConflictException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public DataChangedConflictException()
		{
		}
	}
}
