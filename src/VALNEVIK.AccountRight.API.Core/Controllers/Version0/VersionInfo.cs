#region Usings

using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version0
{
	/// <summary>
	/// DataMember Order fixes the serialized member order: Build first, then Resources.
	/// </summary>
	[DataContract]
	public class VersionInfo
	{
		/// <summary>
		/// Gets or sets the build version.
		/// </summary>
		/// <value>
		/// The build.
		/// </value>
		[DataMember(Order = 1)]
		public string Build { get; set; }

		/// <summary>
		/// Gets or sets the resource versions.
		/// </summary>
		/// <value>
		/// The resources.
		/// </value>
		[DataMember(Order = 2)]
		public IEnumerable<VersionMap> Resources { get; set; }
	}
}
