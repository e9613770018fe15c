#region Usings

using System.Runtime.Serialization;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Domain;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;

#endregion

namespace VALNEVIK.AccountRight.API.Core.Controllers.Version1
{
	/// <summary>
	/// Simplifies the scenario where the TProxy is a MutableControllerProxy.
	/// </summary>
	/// <typeparam name="TEntity"></typeparam>
	public abstract class MutableBaseController<TEntity> :
		MutableBaseController<TEntity, MutableControllerProxy<TEntity>>
		where TEntity : class, IEntity<string>, IUriEntity
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="MutableBaseController{TEntity}" /> class.
		/// </summary>
		/// <param name="info">Serialization info.</param>
		/// <param name="context">Streaming context.</param>
		[ExcludeFromCoverage("Null Implementation")]
		protected MutableBaseController(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Initializes a new instance of the
		/// <see cref="MutableBaseController{TEntity}"/> class.
		/// </summary>
		/// <param name="requestContext">The request context.</param>
		/// <param name="huxleyDomainManager">The huxley domain manager.</param>
		protected MutableBaseController(IApiConfiguration configuration, IApiRequestContext requestContext, IHuxleyDomainManager huxleyDomainManager)
			: base(configuration, requestContext, huxleyDomainManager)
		{
		}
	}
}
