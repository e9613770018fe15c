/*
 * Rejects PUT and POST requests whose body is empty or only whitespace, answering with a 400 that
 * carries a single RequestBodyRequired error and a marker header; every other request goes on
 * unchanged through the base handler.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using VALNEVIK.AccountRight.API.Core.Base;
using VALNEVIK.AccountRight.API.Core.Utilities;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;

namespace VALNEVIK.AccountRight.API.Core.MessageHandlers
{
    public class BodyRequiredMessageHandler : MessageHandlerBase
    {
        public BodyRequiredMessageHandler(IServiceLogWriter logWriter)
            : base(logWriter)
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request,
            CancellationToken cancellationToken)
        {

            // ReSharper disable once InvertIf
            if (request.Method == HttpMethod.Put || request.Method == HttpMethod.Post)
            {
                // Stays empty when Content is null, so a missing body and a blank body are
                // rejected alike.
                var bodyContent = string.Empty;
                if (request.Content != null)
                    bodyContent = await request.Content.ReadAsStringAsync();

                // Whitespace-only text such as "  " counts as no body, the same as an empty
                // string.
                if (String.IsNullOrWhiteSpace(bodyContent))
                {
                    var validationError = new ErrorList(
                       new List<Error>
                       {
                       new Error
                       {
                        Name = ValidationErrorCodes.RequestBodyRequired.ToString(),
                        AdditionalDetails = String.Empty,
                        ErrorCode = (int)ValidationErrorCodes.RequestBodyRequired,
                        Message = "A body is required during a PUT or POST operation",
                        Severity = Severity.Exception
                        }
                       });

                    var errorResponseMsg = request.CreateResponse(System.Net.HttpStatusCode.BadRequest, validationError);
                    // CompanyFileMessageHandler adds this same header and value to its read-only
                    // rejection, so both early error responses are marked alike.
                    errorResponseMsg.Headers.Add("x-valnevik-webapiexception", "V1.0");
                    return errorResponseMsg;
                }
            }

            // Other methods, and PUT or POST with non-blank text, continue down the pipeline.
            return await base.SendAsync(request, cancellationToken);
        }
    }
}
