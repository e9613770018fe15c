/*
 * Builds the service's Web API setup: an Autofac container, the message-handler pipeline, replaced
 * framework services, global filters, formatters and an ordered route table. The two-argument
 * Configure picks a discovery module from the installation context and hands it to the module
 * overload. That overload builds the lifetime scope through IocContainer, passes it to the
 * container overload, then wraps the controller activator. The container overload resolves
 * configuration and the log writer, appends handlers in a fixed order, calls ConfigureRoutes and
 * sets the dependency resolver. Routes match in registration order, so each narrow or verb-limited
 * route must come before the broader template that would absorb it.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Formatting;
using System.Reflection;
using System.Web.Http;
using System.Web.Http.Controllers;
using System.Web.Http.Dependencies;
using System.Web.Http.Dispatcher;
using System.Web.Http.Routing;
using System.Web.Http.Tracing;
using System.Web.Http.Validation;
using Autofac;
using Autofac.Core;
using Autofac.Integration.WebApi;
using VALNEVIK.AccountRight.API.Core.Configuration;
using VALNEVIK.AccountRight.API.Core.Controllers;
using VALNEVIK.AccountRight.API.Core.DomainMgmt;
using VALNEVIK.AccountRight.API.Core.DiscoveryModules;
using VALNEVIK.AccountRight.API.Core.Filters;
using VALNEVIK.AccountRight.API.Core.Formatters;
using VALNEVIK.AccountRight.API.Core.Hosting;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.MessageHandlers;
using VALNEVIK.AccountRight.API.Core.Serialization;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using VALNEVIK.AccountRight.API.Core.Utilities.Validation;
using Newtonsoft.Json.Serialization;
using SDammann.WebApi.Versioning;
using Syncfusion.Pdf;

// ReSharper disable InconsistentNaming

namespace VALNEVIK.AccountRight.API.Core
{
    /// <summary>
    ///     Extensions to <see cref="HttpConfiguration" />
    /// </summary>
    public static class ConfigurationExtension
    {
        /// <summary>
        ///     Route Parameter Action used for Most AccountRight Routes
        ///     (we upper case the Controller name in the routes so it doesn't look wierd over the wire)
        /// </summary>
        public const string CompanyFilesControllerName = "CompanyFiles";

        /// <summary>
        ///     Constraint parameter that matches to a 32 character GUID.
        ///     (also matches a empty string - this is because I don't know what doing to this format to our controllers to
        ///     support optional parameters)
        /// </summary>
        private const string CONSTRAINT_OPTIONAL_GUID_REGEX = @"^(|[a-fA-F0-9]{8}(?:-[a-fA-F0-9]{4}){3}-[a-fA-F0-9]{12})$";

        /// <summary>
        ///     Constraint parameter that matches to a 32 character GUID
        /// </summary>
        private const string CONSTRAINT_REQUIRED_GUID_REGEX = @"^([a-fA-F0-9]{8}(?:-[a-fA-F0-9]{4}){3}-[a-fA-F0-9]{12})$";

        /// <summary>
        ///     Scope that indicates if a CompanyFile is required on a request
        /// </summary>
        private const string CompanyFileScope = "CompanyFile";

        private static Func<DelegatingHandler, bool> hp;

        /// <summary>
        ///     Configures the specified <see cref="HttpConfiguration" />.
        /// </summary>
        /// <param name="config"><see cref="HttpConfiguration" /> to configure.</param>
        /// <param name="container"><see cref="ILifetimeScope" /></param>
        /// <param name="apiExecutionContext"><see cref="ApiExecutionContext" />.</param>
        /// <exception cref="ArgumentNullException">
        ///     Thrown when <see cref="HttpConfiguration" /> is null or
        ///     <see cref="ILifetimeScope" /> is null or
        ///     <see cref="ApiExecutionContext" /> is null.
        /// </exception>
        public static void Configure(this HttpConfiguration config, ILifetimeScope container,
            ApiExecutionContext apiExecutionContext)
        {
            // ReSharper disable once PossibleNullReferenceException
            IApiConfiguration apiConfiguration = container.Resolve<IApiConfiguration>();
            // ReSharper disable once PossibleNullReferenceException
            IServiceLogWriter serviceLogWriter = container.Resolve<IServiceLogWriter>();

            // Add "global" message handlers, these cannot be negotiated.
            config.MessageHandlers.Add(new GateMessageHandler(serviceLogWriter));
            // Message handlers see a request in list order and the response in reverse, so the
            // gate handler added just above is the outermost. Each later Add nests inside the
            // earlier ones, which puts the HTTPS check second for every request. Both this handler
            // and the gate share the log writer resolved at the top, and Autofac's Resolve throws
            // if that service or the configuration is not registered.
            config.MessageHandlers.Add(new HttpsOnlyMessageHandler(apiConfiguration, serviceLogWriter));
            // The body, OData order-by and ETag handlers run after the HTTPS check. Their relative
            // order is fixed by the sequence of these Add calls, and any of them can answer a
            // request before it reaches the inner handlers.
            config.MessageHandlers.Add(new BodyRequiredMessageHandler(serviceLogWriter));
            config.MessageHandlers.Add(new ODataOrderByMessageHandler(serviceLogWriter));
            // These five handlers are added before every handler that depends on configuration or
            // mode below. They therefore always sit ahead of CORS, format switching,
            // authentication and company-file handling, whatever the authentication mode.
            config.MessageHandlers.Add(new EtagMessageHandler(serviceLogWriter));

            // Services.Replace swaps the single registered body validator, so model binding uses
            // this instance for every body parameter in every controller.
            config.Services.Replace(typeof(IBodyModelValidator), new BodyModelValidator());

            // Routes are registered once per configuration. A second call on the same
            // configuration would fail, because the route collection rejects duplicate route
            // names. The IApiConfiguration resolved above is accepted here as the
            // IApiHostingConfiguration that ConfigureRoutes expects.
            ConfigureRoutes(config, apiConfiguration);

            // add default services (global) // message handlers (these can be negotiated) // filters // formatters
            config.Filters.Add(new ExceptionHandlerFilter(serviceLogWriter));
            // Global filters apply to every action. The exception filter shares the message
            // handlers' log writer, while the validation and cache filters are built without
            // dependencies.
            config.Filters.Add(new ValidationActionFilter());
            config.Filters.Add(new CacheFilterAttribute());
            // The JSON formatter writes indented output, which makes every JSON response larger
            // but readable as is.
            config.Formatters.JsonFormatter.Indent = true;
            // The converter joins the serializer settings that the JSON formatter uses for both
            // reading request bodies and writing responses, so it sees every enum the formatter
            // handles.
            config.Formatters.JsonFormatter.SerializerSettings.Converters.Add(new ValidatingStringEnumConverter());
            // DefaultContractResolver takes the place of the resolver the Web API JSON formatter
            // ships with, and writes property names exactly as declared on the C# types, without
            // camel-casing.
            config.Formatters.JsonFormatter.SerializerSettings.ContractResolver = new DefaultContractResolver();
            // The HTML and PDF formatters are appended after the default JSON and XML formatters.
            // Content negotiation picks them only for the media types they declare, and JSON keeps
            // its place ahead of them.
            config.Formatters.Add(new HtmlFormatter());
            // The PDF formatter pairs with the last statement of this method, which sets the
            // static PdfDocument.EnableCache to false for every PDF document in the process.
            config.Formatters.Add(new PdfMediaTypeFormatter());

            // The trace writer comes from the container, so tracing does whatever the registered
            // implementation does. Resolve throws here if no ITraceWriter is registered.
            config.Services.Replace(typeof(System.Web.Http.Tracing.ITraceWriter), container.Resolve<System.Web.Http.Tracing.ITraceWriter>());

            /* We need to configure the Default IHttpControllerSelector to enable hybrid versioing with the
             * ValnevikVersionHeader */
            config.Services.Replace(typeof(IHttpControllerSelector), new ValnevikVersionHeaderVersionedControllerSelector(config));

            // Override the IHttpActionSelector with our own custom one
            config.Services.Replace(typeof (IHttpActionSelector), new CustomActionSelector());

            // CORS and format-switch handlers are appended after the five fixed handlers. They
            // only see requests that the gate, HTTPS, body, OData and ETag handlers pass inward.
            config.MessageHandlers.Add(new CrossOriginResourceSharingHandler(serviceLogWriter));
            // Format switching sits inside CORS handling and outside authentication and
            // company-file handling, so it acts on a request before either of those sees it.
            config.MessageHandlers.Add(new FormatSwitchMessageHandler(serviceLogWriter));

            // Only AuthHeader mode adds an authentication handler. In every other mode none enters
            // the pipeline here, and the company-file handler follows format switching directly.
            if (apiExecutionContext.AuthenticationMode == AuthenticationMode.AuthHeader)
            {
                // The company-file handler has not been added yet, so InsertAuthenticationHandler
                // finds none and appends. The company-file handler appended below then sits
                // straight after it, which is the same order an insert would give.
                config.InsertAuthenticationHandler(new AuthenticationMessageHandler(serviceLogWriter));
            }

            // The company-file handler gets the domain manager from the container. It is created
            // only after the authentication decision, so that appending it makes it last.
            var companyFileMessageHandler = new CompanyFileMessageHandler(serviceLogWriter,
                container.Resolve<IHuxleyDomainManager>());

            // Appended last, this handler is the innermost of those added in this method. It sees
            // each request only after authentication (when present), CORS and format handling.
            config.MessageHandlers.Add(companyFileMessageHandler);

            // Hook-up Autofac Dependancy Resolver
            config.DependencyResolver = new AutofacWebApiDependencyResolver(container);

            // Disable the PDF document cache.
            PdfDocument.EnableCache = false;
        }

        /// <summary>
        ///     Configures the specified <see cref="HttpConfiguration" />.
        /// </summary>
        /// <param name="config"><see cref="HttpConfiguration" /> to configure.</param>
        public static void InsertAuthenticationHandler(this HttpConfiguration config,
            AuthenticationMessageHandlerBase authHandler)
        {
            // Find Handler that comes before the Company Search, if not found just append it
            var companyFileHandler = config.MessageHandlers.FirstOrDefault(
                h => h.GetType() == typeof (CompanyFileMessageHandler));

            // The lookup compares exact runtime types, so a subclass of CompanyFileMessageHandler
            // is not found and the authentication handler is appended instead.
            if (companyFileHandler == null)
            {
                // With no company-file handler present, the authentication handler goes to the end
                // of the list. Configure relies on this, because it calls this method before it
                // adds that handler.
                config.MessageHandlers.Add(authHandler);
                return;
            }

            // Example: with handlers [Gate, Https, Body, OData, Etag, Cors, Format, CompanyFile],
            // the company-file handler is at index 7. Inserting at 7 puts authentication there and
            // shifts the company-file handler to 8, so authentication runs immediately before it.
            int companyFileHandlerIndex = config.MessageHandlers.IndexOf(companyFileHandler);
            // Insert places the handler before the existing one rather than replacing it, so the
            // list grows by one and nothing else changes position ahead of it.
            config.MessageHandlers.Insert(companyFileHandlerIndex, authHandler);
        }

        /// <summary>
        ///     Configures the <see cref="HttpRouteCollection" /> of a <see cref="HttpConfiguration" />
        /// </summary>
        /// <param name="httpConfig"><see cref="HttpConfiguration" /> to configure.</param>
        /// <param name="apiConfig"><see cref="IApiConfiguration" /> to configure with.</param>
        public static void ConfigureRoutes(this HttpConfiguration httpConfig,
            IApiHostingConfiguration apiConfig)
        {
            // IMPORTANT NOTE: Controllers that support Verbs must implement the Verb,
            // We do not favour HttpMethod Regex Constraints on the routes
            // because it would be too dificult to maintain

            #region Base API Routes

            httpConfig.Routes.MapHttpRoute(
                "DefaultApi",
                apiConfig.HomeName,
                new
                {
                    controller = CompanyFilesControllerName,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = false,
                    scope = new[] {CompanyFileScope}
                }
                );

            #endregion

            // The DefaultApi route above matches only the bare home path and sends it to
            // CompanyFiles with optionalcompanyfile false. Defaults that are not URL parameters,
            // such as optionalcompanyfile and scope, still land in the matched route data. Web API
            // wraps a string constraint as ^( )$ and matches it case-insensitively; an omitted
            // optional id reaches it as an empty string, which the required GUID pattern rejects.
            // So this route serves only GET on Contact/1a2b3c4d-5e6f-4a7b-8c9d-0e1f2a3b4c5d/Photo,
            // with the 8-4-4-4-12 hyphenated form.
            httpConfig.Routes.MapHttpRoute(
                "ContactPhotoRoute",
                apiConfig.HomeName + @"/{companyFileId}/Contact/{id}/Photo",
                new
                {
                    controller = "ContactPhoto",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_REQUIRED_GUID_REGEX,
                    httpMethod =
                        new HttpMethodConstraint(HttpMethod.Get)
                });

            // This route has the same path as the one above, but it takes POST, PUT and DELETE to
            // the MethodNotAllowed controller. The two method sets don't overlap, so other verbs
            // such as PATCH match neither route and go on to later routes.
            httpConfig.Routes.MapHttpRoute(
                "ContactPhotoRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Contact/{id}/Photo",
                new
                {
                    controller = "MethodNotAllowed",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = false,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_REQUIRED_GUID_REGEX,
                    httpMethod = new HttpMethodConstraint(HttpMethod.Post, HttpMethod.Put, HttpMethod.Delete)
                });

            #region Companies Routes

            // A company path with nothing after company goes to the Company controller. It is
            // registered ahead of CompanySubRoute so this exact path is settled here first.
            httpConfig.Routes.MapHttpRoute(
                "CompanyRoute",
                apiConfig.HomeName + @"/{companyFileId}/company/",
                new
                {
                    controller = "Company",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                });

            // Form templates have a fixed route ahead of CompanySubRoute, so this exact path
            // reaches FormTemplate through this route. Unlike that route, it sets no action
            // default.
            httpConfig.Routes.MapHttpRoute(
                "CompanyFormTemplateSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/company/FormTemplate/",
                new
                {
                    controller = "FormTemplate",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                });

            // Any other single segment after company becomes the controller value, with action
            // optional. For example, {companyFileId}/company/Preferences yields controller
            // Preferences. No constraint limits the segment, so every one-segment company subpath
            // not taken above lands here.
            httpConfig.Routes.MapHttpRoute(
                "CompanySubRoute",
                apiConfig.HomeName + @"/{companyFileId}/company/{controller}",
                new
                {
                    controller = "Company",
                    action = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                });

            #endregion


            #region Contacts Routes

            // Contact followed by one segment matches only when that segment is a GUID, because
            // the required pattern rejects both empty and non-GUID values. For example,
            // Contact/Customer fails here and is picked up later by ContactSubRoute as controller
            // customer. Contact with no id falls through to ContactRouteBASE.
            httpConfig.Routes.MapHttpRoute(
                "ContactRoute",
                apiConfig.HomeName + @"/{companyFileId}/Contact/{id}",
                new
                {
                    controller = "Contact",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_REQUIRED_GUID_REGEX
                }
                );

            #endregion

            #region Sales Routes

            // The bare Sale path maps to NotFound. Without this route it would reach
            // ActionApiRoute at the end and be treated as controller Sale.
            httpConfig.Routes.MapHttpRoute(
                "SaleSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Sale/",
                new
                {
                    controller = "NotFound",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                });

            #region Credit Settlements
            // Credit settlements accept GET, POST and DELETE with no id or a GUID id.
            // HttpMethodConstraint checks only the request method, so the httpMethod key it sits
            // under needs no matching route value.
            httpConfig.Routes.MapHttpRoute(
                "CreditSettlementRoute",
                apiConfig.HomeName + @"/{companyFileId}/Sale/CreditSettlement/{id}",
                new
                {
                    id = RouteParameter.Optional,
                    controller = "CreditSettlement",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX,
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Post, HttpMethod.Delete)
                });

            // PUT on the same path goes to MethodNotAllowed. Here the method constraint is stored
            // under the id key, which leaves this route with no GUID check on id, so a PUT with
            // any id, or none, lands here.
            httpConfig.Routes.MapHttpRoute(
                "CreditSettlementRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Sale/CreditSettlement/{id}",
                new
                {
                    id = RouteParameter.Optional,
                    controller = "MethodNotAllowed",
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Put)
                });
            #endregion

            #region CreditRefund
            // For CreditRefund the PUT rejection comes first. Its verb set is disjoint from the
            // route below, so swapping the two would not change which one a request reaches.
            httpConfig.Routes.MapHttpRoute(
                "CreditRefundRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Sale/CreditRefund/{id}",
                new
                {
                    id = RouteParameter.Optional,
                    controller = "MethodNotAllowed",
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Put)
                });

            // GET, POST and DELETE on credit refunds, with no id or a GUID id. Verbs outside both
            // this set and PUT match neither route and carry on to later routes.
            httpConfig.Routes.MapHttpRoute(
                "CreditRefundRoute",
                apiConfig.HomeName + @"/{companyFileId}/Sale/CreditRefund/{id}",
                new
                {
                    id = RouteParameter.Optional,
                    controller = "CreditRefund",
                    optionalcompanyfile = true,
                    scope = new[] { CompanyFileScope }
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Post, HttpMethod.Delete),
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                });
            #endregion

            // Invoices with no id or a GUID id. There is no method constraint, so every verb
            // reaches the Invoice controller. A non-GUID segment such as Item fails the pattern
            // here and is taken by InvoiceSubRoute further down.
            httpConfig.Routes.MapHttpRoute(
                "InvoiceRoute",
                apiConfig.HomeName + @"/{companyFileId}/Sale/Invoice/{id}",
                new
                {
                    id = RouteParameter.Optional,
                    controller = "Invoice",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            #region Customer Payments
            // Customer payments accept GET, POST and DELETE with no id or a GUID id. The literal
            // segments CalculateDiscountsFees and RecordWithDiscountsAndFees fail the GUID
            // pattern, so a POST to either still reaches its own route below.
            httpConfig.Routes.MapHttpRoute(
                "CustomerPaymentSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Sale/CustomerPayment/{id}",
                new
                {
                    controller = "CustomerPayment",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Post, HttpMethod.Delete),
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                });

            // PUT on any customer-payment path with at most one trailing segment goes to
            // MethodNotAllowed. The constraint is keyed id, so no GUID check applies, and PUT
            // .../CustomerPayment/CalculateDiscountsFees also ends here.
            httpConfig.Routes.MapHttpRoute(
                "CustomerPaymentSubRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Sale/CustomerPayment/{id}",
                new
                {
                    controller = "MethodNotAllowed",
                    id = RouteParameter.Optional,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Put)
                });

            // A fixed function path that takes only POST. The action is fixed to
            // CalculateDiscountsFees and an isFunction value is placed in route data. The method
            // constraint is keyed id, but it only inspects the request method, and the template
            // has no id segment.
            httpConfig.Routes.MapHttpRoute(
                "CustomerPaymentCalculateDiscountSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Sale/CustomerPayment/CalculateDiscountsFees",
                new
                {
                    controller = "CustomerPayment",
                    action = "CalculateDiscountsFees",
                    optionalcompanyfile = true,
                    isFunction = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Post)
                });

            // The other verbs on the function path go to MethodNotAllowed. This rejection route
            // carries no optionalcompanyfile default, unlike the POST route above.
            httpConfig.Routes.MapHttpRoute(
                "CustomerPaymentCalculateDiscountSubRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Sale/CustomerPayment/CalculateDiscountsFees",
                new
                {
                    controller = "MethodNotAllowed",
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Put, HttpMethod.Delete)
                });

            // Recording a payment with discounts and fees has its own controller and takes POST
            // only. The literal last segment fails the GUID pattern of CustomerPaymentSubRoute, so
            // the POST falls through to here.
            httpConfig.Routes.MapHttpRoute(
                "CustomerPaymentRecordWithDiscountsAndFeesRoute",
                apiConfig.HomeName + @"/{companyFileId}/Sale/CustomerPayment/RecordWithDiscountsAndFees",
                new
                {
                    controller = "CustomerPaymentRecordWithDiscountsAndFees",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Post)
                });

            // The other verbs on the record-with-discounts path are rejected through
            // MethodNotAllowed.
            httpConfig.Routes.MapHttpRoute(
                "CustomerPaymentRecordWithDiscountsAndFeesRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Sale/CustomerPayment/RecordWithDiscountsAndFees",
                new
                {
                    controller = "MethodNotAllowed",
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Put, HttpMethod.Delete)
                });

            #endregion

            // The segment after Invoice becomes the controller value, limited to the listed line
            // types, with an optional GUID id. For example, Sale/Invoice/Item/{guid} gives
            // controller item and Sale/Invoice/Service gives controller service with no id. A bare
            // Sale/Invoice is served earlier by InvoiceRoute.
            httpConfig.Routes.MapHttpRoute(
                "InvoiceSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Sale/Invoice/{controller}/{id}",
                new
                {
                    controller = "Invoice",
                    action = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    controller = @"^(item|service|professional|miscellaneous|preconversion|timebilling)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            // Quote lines follow the invoice pattern, but preconversion is not in the allowed
            // list. For example, Sale/Quote/TimeBilling/{guid} yields controller timebilling.
            httpConfig.Routes.MapHttpRoute(
                "QuoteSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Sale/Quote/{controller}/{id}",
                new
                {
                    controller = "Quote",
                    action = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    controller = @"^(item|service|professional|miscellaneous|timebilling)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            // Sale orders with no id or a GUID id. A non-GUID segment such as Item falls through
            // to SaleOrderSubRoute below.
            httpConfig.Routes.MapHttpRoute(
                "SaleOrderRoute",
                apiConfig.HomeName + @"/{companyFileId}/Sale/Order/{id}",
                new
                {
                    controller = "Order",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            // Order line types: timebilling is allowed and preconversion is not. The values match
            // case-insensitively, so Item and item both pass.
            httpConfig.Routes.MapHttpRoute(
                "SaleOrderSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Sale/Order/{controller}/{id}",
                new
                {
                    controller = "Order",
                    action = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    controller = @"^(service|item|miscellaneous|professional|timebilling)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            #endregion


            #region Purchases Routes

            // The bare Purchase path maps to NotFound, which keeps it away from ActionApiRoute at
            // the end.
            httpConfig.Routes.MapHttpRoute(
                "PurchaseRoute",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/",
                new
                {
                    controller = "NotFound",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                });

            // Purchase orders with no id or a GUID id. This precedes PurchaseSubRoute, so
            // Purchase/Order/{guid} reaches PurchaseOrder rather than becoming controller order
            // there.
            httpConfig.Routes.MapHttpRoute(
                "PurchaseOrderRoute",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/Order/{id}",
                new
                {
                    controller = "PurchaseOrder",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            // Purchase order lines; the list omits timebilling and preconversion. For example,
            // Purchase/Order/Service/{guid} gives controller service.
            httpConfig.Routes.MapHttpRoute(
                "PurchaseOrderSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/Order/{controller}/{id}",
                new
                {
                    controller = "PurchaseOrder",
                    action = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    controller = @"^(service|item|miscellaneous|professional)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            #region Debit Settlements
            // PUT on debit settlements goes to MethodNotAllowed. The constraint is keyed id, so
            // any id value, or none, matches for PUT.
            httpConfig.Routes.MapHttpRoute(
                "DebitSettlementRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/DebitSettlement/{id}",
                new
                {
                    id = RouteParameter.Optional,
                    controller = "MethodNotAllowed",
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Put)
                });

            // GET, POST and DELETE on debit settlements, with no id or a GUID id. PUT was already
            // taken by the rejection route above.
            httpConfig.Routes.MapHttpRoute(
                "DebitSettlementRoute",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/DebitSettlement/{id}",
                new
                {
                    id = RouteParameter.Optional,
                    controller = "DebitSettlement",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX,
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Post, HttpMethod.Delete)
                });
            #endregion

            #region DebitRefund
            // PUT on debit refunds is rejected first. The verb sets are disjoint, so the order of
            // the two refund routes does not change the outcome.
            httpConfig.Routes.MapHttpRoute(
                "DebitRefundRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/DebitRefund/{id}",
                new
                {
                    id = RouteParameter.Optional,
                    controller = "MethodNotAllowed",
                    scope = new[] { CompanyFileScope }
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Put)
                });

            // Debit refunds accept GET, POST and DELETE, with no id or a GUID id.
            httpConfig.Routes.MapHttpRoute(
                "DebitRefundRoute",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/DebitRefund/{id}",
                new
                {
                    id = RouteParameter.Optional,
                    controller = "DebitRefund",
                    optionalcompanyfile = true,
                    scope = new[] { CompanyFileScope }
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX,
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Post, HttpMethod.Delete)
                });
            #endregion

            // This generic purchase route accepts only bill and order. Purchase/Order with no id
            // or a GUID is already taken above, so it mostly serves Purchase/Bill and
            // Purchase/Bill/{guid} as controller bill. Purchase/Bill/Item fails the GUID check
            // here and reaches BillSubRoute.
            httpConfig.Routes.MapHttpRoute(
                "PurchaseSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/{controller}/{id}",
                new
                {
                    controller = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    controller = "^(bill|order)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            // Bill line types, including preconversion, with an optional GUID id. For example,
            // Purchase/Bill/Miscellaneous/{guid} gives controller miscellaneous.
            httpConfig.Routes.MapHttpRoute(
                "BillSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/Bill/{controller}/{id}",
                new
                {
                    controller = "Bill",
                    action = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] { CompanyFileScope }
                },
                new
                {
                    controller = @"^(item|service|professional|miscellaneous|preconversion)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            // Purchase quote lines by type, using the same allowed list as bills, with
            // PurchaseQuote as the controller default.
            httpConfig.Routes.MapHttpRoute(
                "PurchaseQuoteRoute",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/Quote/{controller}/{id}",
                new
                {
                    controller = "PurchaseQuote",
                    action = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] { CompanyFileScope }
                },
                new
                {
                    controller = @"^(item|service|professional|miscellaneous|preconversion)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            #endregion

            #region Payroll Routes

            // This route has no constraints, so any single segment after EmployeePayment is
            // accepted as id, not only a GUID. Literal segments match case-insensitively, so paths
            // spelled Payroll reach this route as well as PayRoll.
            httpConfig.Routes.MapHttpRoute(
                "EmployeePayment",
                apiConfig.HomeName + @"/{companyFileId}/PayRoll/EmployeePayment/{id}",
                new
                {
                    controller = "EmployeePayment",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                }
                );

            // Payment summary forms are GET only. The id segment has no default and sits between
            // literals, so it must be present; the pattern's non-empty branch then requires a
            // GUID. The routes below repeat this shape, each with its own trailing literal and
            // controller.
            httpConfig.Routes.MapHttpRoute(
                "EmployeePaymentSummaryINBRoute",
                apiConfig.HomeName + @"/{companyFileId}/PayRoll/EmployeePaymentSummary/{id}/INB",
                new
                {
                    controller = "EmployeePaymentSummaryINB",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get),
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );
            httpConfig.Routes.MapHttpRoute(
                "EmployeePaymentSummaryETPRoute",
                apiConfig.HomeName + @"/{companyFileId}/PayRoll/EmployeePaymentSummary/{id}/ETP",
                new
                {
                    controller = "EmployeePaymentSummaryETP",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get),
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );
            httpConfig.Routes.MapHttpRoute(
                "EmployeePaymentSummaryLHRoute",
                apiConfig.HomeName + @"/{companyFileId}/PayRoll/EmployeePaymentSummary/{id}/LH",
                new
                {
                    controller = "EmployeePaymentSummaryLH",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get),
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );
            httpConfig.Routes.MapHttpRoute(
                "EmployeePaymentSummaryFBTRoute",
                apiConfig.HomeName + @"/{companyFileId}/PayRoll/EmployeePaymentSummary/{id}/FBT",
                new
                {
                    controller = "EmployeePaymentSummaryFBT",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get),
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );
            // The amended variants use a distinct trailing literal, so they never collide with the
            // plain forms. For example, .../{guid}/INBAmended matches only this route, and
            // .../{guid}/INB only the INB route.
            httpConfig.Routes.MapHttpRoute(
                "EmployeePaymentSummaryINBAmendedRoute",
                apiConfig.HomeName + @"/{companyFileId}/PayRoll/EmployeePaymentSummary/{id}/INBAmended",
                new
                {
                    controller = "EmployeePaymentSummaryINBAmended",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get),
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );
            httpConfig.Routes.MapHttpRoute(
                "EmployeePaymentSummaryETPAmendedRoute",
                apiConfig.HomeName + @"/{companyFileId}/PayRoll/EmployeePaymentSummary/{id}/ETPAmended",
                new
                {
                    controller = "EmployeePaymentSummaryETPAmended",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get),
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );
            httpConfig.Routes.MapHttpRoute(
                "EmployeePaymentSummaryLHAmendedRoute",
                apiConfig.HomeName + @"/{companyFileId}/PayRoll/EmployeePaymentSummary/{id}/LHAmended",
                new
                {
                    controller = "EmployeePaymentSummaryLHAmended",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get),
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );
            httpConfig.Routes.MapHttpRoute(
                "EmployeePaymentSummaryFBTAmendedRoute",
                apiConfig.HomeName + @"/{companyFileId}/PayRoll/EmployeePaymentSummary/{id}/FBTAmended",
                new
                {
                    controller = "EmployeePaymentSummaryFBTAmended",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get),
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );
            #endregion

            #region Reports Routes

            #region Purchases (Supplier Payments) Routes

            // Supplier payment discount calculation takes POST only, with the action fixed to
            // CalculateDiscounts and isFunction set in route data. It is registered before
            // SupplierPaymentSubRoute, whose GUID pattern would reject the literal segment anyway.
            httpConfig.Routes.MapHttpRoute(
                "SupplierPaymentCalculateDiscountSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/SupplierPayment/CalculateDiscounts",
                new
                {
                    controller = "SupplierPayment",
                    action = "CalculateDiscounts",
                    optionalcompanyfile = true,
                    isFunction = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Post)
                });

            // GET, PUT and DELETE on the supplier discount function go to MethodNotAllowed.
            // SupplierPaymentSubRoute below allows PUT, so this rejection is what stops PUT on
            // this path.
            httpConfig.Routes.MapHttpRoute(
                "SupplierPaymentCalculateDiscountSubRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/SupplierPayment/CalculateDiscounts",
                new
                {
                    controller = "MethodNotAllowed",
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Put, HttpMethod.Delete)
                });

            // Recording a supplier payment with discounts and fees has its own controller and
            // takes POST only.
            httpConfig.Routes.MapHttpRoute(
                "SupplierPaymentRecordWithDiscountsAndFeesRoute",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/SupplierPayment/RecordWithDiscountsAndFees",
                new
                {
                    controller = "SupplierPaymentRecordWithDiscountsAndFees",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Post)
                });

            // The other verbs on the supplier record path are rejected through MethodNotAllowed.
            httpConfig.Routes.MapHttpRoute(
                "SupplierPaymentRecordWithDiscountsAndFeesRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/SupplierPayment/RecordWithDiscountsAndFees",
                new
                {
                    controller = "MethodNotAllowed",
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Put, HttpMethod.Delete)
                });

            #endregion

            // Reports under Report take GET only. The method constraint is keyed id, although the
            // template has no id segment.
            httpConfig.Routes.MapHttpRoute(
                "TaxCodeSummaryRoute",
                apiConfig.HomeName + @"/{companyFileId}/Report/TaxCodeSummary",
                new
                {
                    controller = "TaxCodeSummary",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Get)
                });

            // POST, PUT and DELETE on the tax code summary report go to MethodNotAllowed. The
            // report routes that follow each pair a GET route with a rejection route in the same
            // way.
            httpConfig.Routes.MapHttpRoute(
                "TaxCodeSummaryRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Report/TaxCodeSummary",
                new
                {
                    controller = "MethodNotAllowed",
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Post, HttpMethod.Put, HttpMethod.Delete)
                });

            // The payroll category summary report takes GET only.
            httpConfig.Routes.MapHttpRoute(
                "PayrollCategorySummaryRoute",
                apiConfig.HomeName + @"/{companyFileId}/Report/PayrollCategorySummary",
                new
                {
                    controller = "PayrollCategorySummary",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Get)
                });

            httpConfig.Routes.MapHttpRoute(
                "PayrollCategorySummaryRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Report/PayrollCategorySummary",
                new
                {
                    controller = "MethodNotAllowed",
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Post, HttpMethod.Put, HttpMethod.Delete)
                });

            // The profit and loss summary report takes GET only.
            httpConfig.Routes.MapHttpRoute(
                "ProfitAndLossSummaryRoute",
                apiConfig.HomeName + @"/{companyFileId}/Report/ProfitAndLossSummary",
                new
                {
                    controller = "ProfitAndLossSummary",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Get)
                });

            httpConfig.Routes.MapHttpRoute(
                "ProfitAndLossSummaryRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Report/ProfitAndLossSummary",
                new
                {
                    controller = "MethodNotAllowed",
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Post, HttpMethod.Put, HttpMethod.Delete)
                });

            // The transaction coding summary report takes GET only; write verbs are rejected by
            // the next route.
            httpConfig.Routes.MapHttpRoute(
                "TransactionCodingSummaryRoute",
                apiConfig.HomeName + @"/{companyFileId}/Report/TransactionCodingSummary",
                new
                {
                    controller = "TransactionCodingSummary",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Get)
                });

            httpConfig.Routes.MapHttpRoute(
                "TransactionCodingSummaryRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Report/TransactionCodingSummary",
                new
                {
                    controller = "MethodNotAllowed",
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Post, HttpMethod.Put, HttpMethod.Delete)
                });

            #endregion

            // Supplier payments accept GET, POST, PUT and DELETE with no id or a GUID id; customer
            // payments reject PUT. The function routes above keep their literal paths away from
            // this route.
            httpConfig.Routes.MapHttpRoute(
                "SupplierPaymentSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Purchase/SupplierPayment/{id}",
                new
                {
                    controller = "SupplierPayment",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Post, HttpMethod.Put, HttpMethod.Delete),
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                });

            #region Contact (personal/customer/supplier/employee/employeepayrolldetails/employeepaymentdetails/employeestandardpay) Routes

            // This serves the bare Contact path, because ContactRoute above rejects the empty id
            // and passes the request on to here.
            httpConfig.Routes.MapHttpRoute(
                "ContactRouteBASE",
                apiConfig.HomeName + @"/{companyFileId}/Contact/",
                new
                {
                    controller = "Contact",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                });

            // Photos addressed by contact type, for example Contact/Customer/{guid}/Photo. There
            // is no method constraint, so every verb reaches ContactPhoto. The type must be one of
            // the four listed values; both segments sit before the literal Photo and so must be
            // present.
            httpConfig.Routes.MapHttpRoute(
                "ContactPhotoSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Contact/{contacttype}/{id}/Photo",
                new
                {
                    controller = "ContactPhoto",
                    contacttype = RouteParameter.Optional, // => we will get an error if there ins't one, but we need this in here
                    id = RouteParameter.Optional,         // so that the constraint will work
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    contacttype = @"^(personal|customer|supplier|employee)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );
            
            // POST and DELETE on employee payroll details go to MethodNotAllowed. The route is
            // registered before ContactSubRoute, which accepts this type for any verb, so GET and
            // PUT continue on to that route.
            httpConfig.Routes.MapHttpRoute(
                "ContactSubRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Contact/employeepayrolldetails/{id}",
                new
                {
                    controller = "MethodNotAllowed",
                    id = RouteParameter.Optional,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Post, HttpMethod.Delete)
                });

            // Employee payment details reject POST and DELETE the same way before ContactSubRoute.
            httpConfig.Routes.MapHttpRoute(
                "EmployeePaymentDetailsSubRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Contact/employeepaymentdetails/{id}",
                new
                {
                    controller = "MethodNotAllowed",
                    id = RouteParameter.Optional,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Post, HttpMethod.Delete)
                });

            // Employee standard pay rejects POST and DELETE the same way before ContactSubRoute.
            httpConfig.Routes.MapHttpRoute(
                "EmployeeStandardPaySubRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Contact/employeestandardpay/{id}",
                new
                {
                    controller = "MethodNotAllowed",
                    id = RouteParameter.Optional,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Post, HttpMethod.Delete)
                });

            // Contact types become controller values, for example Contact/Supplier/{guid} gives
            // controller supplier. A value outside the list, such as Contact/Foo, fails here and
            // later matches ActionApiRoute as controller Contact with id Foo.
            httpConfig.Routes.MapHttpRoute(
                "ContactSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Contact/{controller}/{id}",
                new
                {
                    controller = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    controller = @"^(personal|customer|supplier|employee|employeepayrolldetails|employeepaymentdetails|employeestandardpay)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            // Customer statements: the segment after Statement becomes controller invoice or
            // activity. The id sits between literals with no default, so it must be present and,
            // through the pattern, a GUID.
            httpConfig.Routes.MapHttpRoute(
                "StatementSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Contact/Customer/{id}/Statement/{controller}",
                new
                {
                    controller = "Statement",
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    controller = @"^(invoice|activity)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            #endregion

            #region Inventory Routes

            // Item photos have no method constraint. The id sits before the literal Photo, so it
            // must be present and be a GUID.
            httpConfig.Routes.MapHttpRoute(
                "InventoryItemPhotoSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Inventory/Item/{id}/Photo",
                new
                {
                    controller = "ItemPhoto",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            // Inventory adjustments have their own route, because Adjustment is not in
            // InventorySubRoute's allowed list.
            httpConfig.Routes.MapHttpRoute(
                "InventoryAdjustmentRoute",
                apiConfig.HomeName + @"/{companyFileId}/Inventory/Adjustment/{id}",
                new
                {
                    controller = "InventoryAdjustment",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            // POST and DELETE on item price matrices go to MethodNotAllowed before
            // InventorySubRoute. Unlike most rejection routes, this one also carries
            // optionalcompanyfile true.
            httpConfig.Routes.MapHttpRoute(
                "InventorySubRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Inventory/itempricematrix/{id}",
                new
                {
                    controller = "MethodNotAllowed",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = new HttpMethodConstraint(HttpMethod.Post, HttpMethod.Delete)
                });

            // Inventory items and price matrices by type, with no id or a GUID id; GET and PUT on
            // itempricematrix reach it here.
            httpConfig.Routes.MapHttpRoute(
                "InventorySubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Inventory/{controller}/{id}",
                new
                {
                    controller = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    controller = "^(item|itempricematrix)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            #endregion

            #region Banking Routes

            // Banking resources are limited to the five listed types. For example,
            // Banking/SpendMoneyTxn/{guid} gives controller spendmoneytxn.
            httpConfig.Routes.MapHttpRoute(
                "BankingSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Banking/{controller}/{id}",
                new
                {
                    controller = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    controller = "^(spendmoneytxn|receivemoneytxn|transfermoneytxn|statement|bankaccount)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            #endregion

            #region GL Routes

            // Linked accounts take PUT only and go to LinkedAccountEx. GET on
            // GeneralLedger/LinkedAccount fails this method check and reaches
            // GeneralLedgerSubRoute as controller LinkedAccount.
            httpConfig.Routes.MapHttpRoute(
                "GeneralLedgerSubRouteLINKEDACCOUNTEX",
                apiConfig.HomeName + @"/{companyFileId}/GeneralLedger/LinkedAccount/{id}",
                new
                {
                    controller = "LinkedAccountEx",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX,
                    httpMethod = new HttpMethodConstraint(HttpMethod.Put)
                }
                );

            // DELETE and POST on account budgets go to MethodNotAllowed before the budget route
            // below.
            httpConfig.Routes.MapHttpRoute(
                "GeneralLedgerSubRouteACCOUNTBUDGET_NOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/GeneralLedger/AccountBudget/{id}",
                new
                {
                    controller = "MethodNotAllowed",
                    id = RouteParameter.Optional,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Delete, HttpMethod.Post)
                });

            // Account budgets take GET and PUT. There is no GUID constraint on id, so any single
            // segment is accepted.
            httpConfig.Routes.MapHttpRoute(
                "GeneralLedgerSubRouteACCOUNTBUDGET",
                apiConfig.HomeName + @"/{companyFileId}/GeneralLedger/AccountBudget/{id}",
                new
                {
                    controller = "AccountBudget",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Put)
                }
                );

            // Profit and loss distribution has no constraints: every verb, and any id segment.
            httpConfig.Routes.MapHttpRoute(
                "GeneralLedgerSubRoutePROFITLOSSDIST",
                apiConfig.HomeName + @"/{companyFileId}/GeneralLedger/ProfitLossDistribution/{id}",
                new
                {
                    controller = "ProfitLossDistribution",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                }
                );

            // The negative lookahead rejects any controller value that contains one of the listed
            // words anywhere, case-insensitively. For example, Account and TaxCode pass, while
            // Customer or ItemSales are rejected and continue to later routes.
            httpConfig.Routes.MapHttpRoute(
                "GeneralLedgerSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/GeneralLedger/{controller}/{id}",
                new
                {
                    controller = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    controller = "^((?!.*(personal|customer|supplier|employee|item|service|professional|timebilling|miscellaneous)).*)$",
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            #endregion

            #region Payroll Routes

            // Payroll categories with no id or a GUID id. A non-GUID segment such as Wage falls
            // through to the sub-route below.
            httpConfig.Routes.MapHttpRoute(
                "PayrollCategoryRoute",
                apiConfig.HomeName + @"/{companyFileId}/Payroll/PayrollCategory/{id}",
                new
                {
                    controller = "PayrollCategory",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            // Payroll category types become controller values, for example
            // PayrollCategory/Deduction/{guid} gives controller deduction.
            httpConfig.Routes.MapHttpRoute(
                "PayrollCategorySubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Payroll/PayrollCategory/{controller}/{id}",
                new
                {
                    controller = "PayrollCategory",
                    id = RouteParameter.Optional,
                    action = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX,
                    controller =
                        @"^(wage|entitlement|deduction|superannuation|expense|tax|taxtable|wagesgroup|hourlygroup)$"
                }
                );


            // DELETE and POST on timesheets go to MethodNotAllowed, which leaves GET and PUT for
            // the route below.
            httpConfig.Routes.MapHttpRoute(
                "PayrollSubRouteTIMESHEET_NOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Payroll/Timesheet/{id}",
                new
                {
                    id = RouteParameter.Optional,
                    controller = "MethodNotAllowed",
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Delete, HttpMethod.Post),
                });

            // The generic payroll route accepts only timesheet, and only GET and PUT. For example,
            // GET Payroll/Timesheet/{guid} gives controller timesheet.
            httpConfig.Routes.MapHttpRoute(
                "PayrollSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Payroll/{controller}/{id}",
                new
                {
                    controller = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX,
                    controller = "^(timesheet)$",
                    httpMethod = new HttpMethodConstraint(HttpMethod.Get, HttpMethod.Put)

                }
                );

            // Superannuation funds map to PayrollSuperannuationFund. PayrollSubRoute above accepts
            // only timesheet, so it does not absorb this path.
            httpConfig.Routes.MapHttpRoute(
                "PayrollSuperannuationFundSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Payroll/SuperannuationFund/{id}",
                new
                {
                    controller = "PayrollSuperannuationFund",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            // Employment classifications map to PayrollEmploymentClassification, with no id or a
            // GUID id.
            httpConfig.Routes.MapHttpRoute(
                "PayrolleEmploymentClassificationSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Payroll/EmploymentClassification/{id}",
                new
                {
                    controller = "PayrollEmploymentClassification",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX
                }
                );

            #endregion

            #region TimeBilling

            // Time billing is limited to activity, with no id or a GUID id; other types continue
            // to later routes.
            httpConfig.Routes.MapHttpRoute(
                "TimeBillingSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/TimeBilling/{controller}/{id}",
                new
                {
                    controller = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    id = CONSTRAINT_OPTIONAL_GUID_REGEX,
                    controller = "^(activity)$",
                }
                );

            #endregion

            #region Reports

            // Payroll reports are limited to employeepayrolladvice. The template has no id segment
            // and there is no method constraint.
            httpConfig.Routes.MapHttpRoute(
                "ReportPayrollSubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Report/Payroll/{controller}/",
                new
                {
                    controller = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    controller = "^(employeepayrolladvice)$",
                }
                );

            // PUT, POST and DELETE on payroll report paths that the route above did not match,
            // such as ones with an extra trailing segment, are caught here.
            httpConfig.Routes.MapHttpRoute(
                "ReportPayrollSubRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Report/Payroll/{controller}/{id}",
                new
                {
                    controller = "MethodNotAllowed",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Put, HttpMethod.Post, HttpMethod.Delete),
                });


            // The GST report takes GET only and is limited to nzgstreport.
            httpConfig.Routes.MapHttpRoute(
               "ReportGstSubRoute",
               apiConfig.HomeName + @"/{companyFileId}/Report/GST/{controller}/{id}",
               new
               {
                   controller = RouteParameter.Optional,
                   id = RouteParameter.Optional,
                   optionalcompanyfile = true,
                   scope = new[] { CompanyFileScope }
               },
               new
               {
                   controller = "^(nzgstreport)$",
                   httpMethod = new HttpMethodConstraint(HttpMethod.Get)
               }
               );

            // PUT, POST and DELETE on GST report paths that the route above did not match are
            // caught here.
            httpConfig.Routes.MapHttpRoute(
                "ReportGstSubRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Report/GST/{controller}/{id}",
                new
                {
                    controller = "MethodNotAllowed",
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] { CompanyFileScope }
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Put, HttpMethod.Post, HttpMethod.Delete),
                });

            #endregion

            #region Info

            // Info is registered before CompanyFileResources and ActionApiRoute, whose leading
            // {companyFileId} would otherwise read Info as a company file id. Here,
            // optionalcompanyfile is false.
            httpConfig.Routes.MapHttpRoute(
                "InfoRoute",
                apiConfig.HomeName + @"/Info/",
                new
                {
                    controller = "VersionMap",
                    optionalcompanyfile = false,
                    scope = new[] {CompanyFileScope}
                });

            // Info/{controller} routes straight to the named controller, again with
            // optionalcompanyfile false; a bare Info path was taken above.
            httpConfig.Routes.MapHttpRoute(
                "InfoSubRoute",
                apiConfig.HomeName + @"/Info/{controller}/",
                new
                {
                    controller = RouteParameter.Optional,
                    optionalcompanyfile = false,
                    scope = new[] {CompanyFileScope}
                }
                );

            #endregion

            #region Security
            // DELETE on security users goes to MethodNotAllowed. The security routes use the
            // arl.security scope instead of CompanyFile.
            httpConfig.Routes.MapHttpRoute(
                "SecuritySubRouteNOTALLOWED",
                apiConfig.HomeName + @"/{companyFileId}/Security/User/{id}",
                new
                {
                    controller = "MethodNotAllowed",
                    id = RouteParameter.Optional,
                    scope = new[] { "arl.security"}
                },
                new
                {
                    httpMethod = new HttpMethodConstraint(HttpMethod.Delete),
                });

            // Any security controller and id are accepted, with no constraints, after the DELETE
            // rejection above.
            httpConfig.Routes.MapHttpRoute(
                "SecuritySubRoute",
                apiConfig.HomeName + @"/{companyFileId}/Security/{controller}/{id}",
                new
                {
                    controller = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {"arl.security"}
                }
            );
            #endregion


            #region Config Resources

            // A single segment after home is read as a company file id and served by CompanyFiles
            // with optionalcompanyfile false. Only single-segment paths that no earlier route
            // took, such as home/{guid}, get here.
            httpConfig.Routes.MapHttpRoute(
                "CompanyFileResources",
                apiConfig.HomeName + @"/{companyFileId}/",
                new
                {
                    controller = CompanyFilesControllerName,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = false,
                    scope = new[] {CompanyFileScope}
                }
                );


            // This is the last resort for any path with a company file id and one or two more
            // segments that nothing above matched, with no constraints. New specific routes must
            // be registered above it, or this route will capture their paths first.
            httpConfig.Routes.MapHttpRoute(
                "ActionApiRoute",
                apiConfig.HomeName + @"/{companyFileId}/{controller}/{id}",
                new
                {
                    controller = RouteParameter.Optional,
                    id = RouteParameter.Optional,
                    optionalcompanyfile = true,
                    scope = new[] {CompanyFileScope}
                }
                );

            #endregion
        }

        /// <summary>
        ///     Configures the <see cref="HttpConfiguration" /> using the provided <see cref="ApiExecutionContext" />
        ///     and a <see cref="Func{T, TResult}" /> for extending the auto-discovery
        ///     <see cref="ContainerBuilder" />.
        /// </summary>
        /// <param name="config"><see cref="HttpConfiguration" /> to configure.</param>
        /// <param name="apiExecutionContext"><see cref="ApiExecutionContext" /></param>
        /// <param name="updateBuilder"><see cref="Func{ContainerBuilder,TResult}" />.</param>
        /// <returns><see cref="ILifetimeScope" /> instance for the configured dependancy injector.</returns>
        /// <exception cref="ArgumentNullException">
        ///     Thrown when a <see cref="HttpConfiguration" /> is null or
        ///     an <see cref="ApiExecutionContext" /> is null.
        /// </exception>
        public static ILifetimeScope Configure(this HttpConfiguration config, ApiExecutionContext apiExecutionContext,
            Action<ContainerBuilder> updateBuilder = null)
        {
            // The module starts as null. An InstallationContext value not listed in the switch
            // leaves it null, and that null is passed on unchanged.
            IModule discoveryModule = null;

            switch (apiExecutionContext.InstallationContext)
            {
                // Each listed installation context maps to exactly one Autofac module, which adds
                // its registrations when the container is built.
                case InstallationContext.Network:
                    discoveryModule = new NetworkDiscoveryModule();
                    break;
                // Development network mode gets its own module, distinct from the production
                // network module above.
                case InstallationContext.DevelopmentNetworkMode:
                    discoveryModule = new DeveloperNetworkDiscoveryModule();
                    break;
                case InstallationContext.HostedOnLocalhost:
                    discoveryModule = new LocalDiscoveryModule();
                    break;
                // Development localhost mode gets its own module, distinct from the hosted
                // localhost module above.
                case InstallationContext.DevelopmentLocalHostMode:
                    discoveryModule = new DeveloperLocalDiscoveryModule();
                    break;
            }

            // This delegates to the module overload, so exception reshaping and
            // controller-activator wrapping happen there for every installation context.
            return config.Configure(discoveryModule, apiExecutionContext, updateBuilder);
        }

        /// <summary>
        ///     Configures the <see cref="HttpConfiguration" /> using the provided <see cref="ApiExecutionContext" />
        ///     and a <see cref="Func{T, TResult}" /> for extending the auto-discovery
        ///     <see cref="ContainerBuilder" />.
        /// </summary>
        /// <param name="config"><see cref="HttpConfiguration" /> to configure.</param>
        /// <param name="apiExecutionContext"><see cref="ApiExecutionContext" />.</param>
        /// <param name="discoveryModule"><see cref="ILifetimeScope" /> instance for the configured dependancy injector.</param>
        /// <param name="updateBuilder"><see cref="Func{ContainerBuilder,TResult}" />.</param>
        /// <returns><see cref="ILifetimeScope" /> instance for the configured dependancy injector.</returns>
        /// <exception cref="ArgumentNullException">
        ///     Thrown when a <see cref="HttpConfiguration" /> is null or
        ///     an <see cref="ApiExecutionContext" /> is null.
        /// </exception>
        public static ILifetimeScope Configure(this HttpConfiguration config, IModule discoveryModule,
            ApiExecutionContext apiExecutionContext,
            Action<ContainerBuilder> updateBuilder = null)
        {
            // Container building, pipeline configuration and activator wrapping all run under one
            // try, so a type-load failure in any of them is reshaped below.
            try
            {
                // ReSharper disable once ExceptionNotDocumented
                ILifetimeScope serviceContainer = IocContainer.GetContainerLifeTimeScope(updateBuilder, discoveryModule);
                // This adds handlers, routes, filters and the dependency resolver using the new
                // scope. It must run before the activator wrap below, because that wrap reads
                // whichever activator is registered at that moment.
                config.Configure(serviceContainer, apiExecutionContext);
                // The currently registered activator is read and passed to the new activator's
                // constructor, which then replaces it. From then on, controller creation goes
                // through ExceptionHandlingControllerActivator first.
                config.Services.Replace(typeof (IHttpControllerActivator),
                    new ExceptionHandlingControllerActivator(
                        // ReSharper disable once PossibleNullReferenceException
                        config.Services.GetHttpControllerActivator()));
                // The caller receives the same lifetime scope that the Autofac dependency resolver
                // was given.
                return serviceContainer;
            }
            catch (Exception ex)
            {
                // A ReflectionTypeLoadException's own message does not name the failing types; the
                // individual load failures are held in LoaderExceptions.
                var loadexception = ex as ReflectionTypeLoadException;
                if (loadexception != null)
                {
                    Exception[] loaderExceptions = loadexception.LoaderExceptions;

                    // This throws a new AggregateException whose message is the original one and
                    // whose inner exceptions are the loader exceptions, so each failed load
                    // appears when the exception is logged or printed.
                    throw new AggregateException(loadexception.Message, loaderExceptions);
                }
                // Any other exception is rethrown with throw;, which keeps its original stack
                // trace.
                throw;
            }
        }
    }
}
