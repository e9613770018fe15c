/*
 * Serves a Web API controller that reports which API resource paths exist for each API version and
 * for each range of product versions. All of it is backed by one static, in-memory table of
 * VersionMap entries. The instance action Get returns the running assembly's file version together
 * with every table entry not flagged ShowInUserAccessOnly, without any version filtering. The
 * static ResourceAvailabilitiesForVersion narrows the table to one API version and one product
 * version, and ResourceAvailabilitiesCheck builds on it by also dropping entries blocked for a
 * given country. All three read the same shared table and return deferred queries, so filtering
 * runs only when a caller enumerates the result.
 */
namespace VALNEVIK.AccountRight.API.Core.Controllers.Version0
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Web.Http;

    using VALNEVIK.AccountRight.API.Core.Configuration;
    using VALNEVIK.AccountRight.API.Core.Interfaces;
    using VALNEVIK.AccountRight.API.Core.Utilities;

    /// <summary>
    /// Marked serializable and implementing ISerializable with empty members, so serializing an
    /// instance writes no controller data and deserializing one restores none. The resource table
    /// and the two query helpers are static, so they are not part of any instance's serialized
    /// form. They can be used without creating a controller at all. The only instance action is
    /// Get, which also reads nothing but static data and the executing assembly.
    /// </summary>
    [Serializable]
    public class VersionMapController : ApiController, ISerializable
    {
        #region Constants

        /// <summary>
        /// API version tags stored in each entry's Version. ResourceAvailabilitiesForVersion builds
        /// its match string as "v" followed by the integer API version and compares it with ==,
        /// which is an exact, case-sensitive ordinal string comparison. So apiVersion 1 yields "v1"
        /// and matches this constant. A further API version needs a constant of the same
        /// "v&lt;number&gt;" form, or its entries will never be selected by that helper.
        /// </summary>
        private const string Version1 = "v1";
        /// <summary>
        /// Tag for the second API version, which covers most of the table. Unlike the first-version
        /// entries, these usually carry a Resource name and sometimes a SupportedLevel,
        /// ShowInCompanyFileResourceList or CountryBlocked setting. Passing apiVersion 2 produces
        /// "v2" and selects only these entries. A path listed under both tags, such as /Contact/,
        /// therefore resolves to the entry for the requested version, each with its own start
        /// version (2013.2 for v1, 2013.3 for v2).
        /// </summary>
        private const string Version2 = "v2";

        /// <summary>
        /// Product version strings used as each entry's FromProductVersion, the lowest product
        /// version that exposes the resource. They are parsed with new Version(string) on every
        /// query, so each must be numeric "major.minor" text. For example, "2013.0" becomes Major
        /// 2013 and Minor 0, with Build and Revision left at -1. Comparison is numeric per
        /// component, not textual, so a minor such as 2013.10 would rank above 2013.4. This value
        /// is the start of the first-version core ledger and card resources such as /Account/,
        /// /Customer/ and /TaxCode/.
        /// </summary>
        private const string ProductVersion2013X0 = "2013.0";
        private const string ProductVersion2013X1 = "2013.1";
        /// <summary>
        /// Start version of the first-version /Contact/ entry only. With apiVersion 1 and cfVersion
        /// 2013.1, that entry fails the lower bound (2013.2 &gt; 2013.1) and drops out, while the
        /// 2013.0 entries stay. From 2013.2 onward, including builds such as 2013.2.5, it is
        /// returned alongside them.
        /// </summary>
        private const string ProductVersion2013X2 = "2013.2";
        /// <summary>
        /// Start version for the first wave of second-version resources. It covers the Contact
        /// hierarchy and its {id}/Photo routes, most /GeneralLedger/ paths, /Inventory/Item/, the
        /// /Purchase/Bill/ family, supplier and customer payments, the /Sale/Invoice/ family except
        /// TimeBilling, and /Company/Preferences/. With apiVersion 2 and cfVersion 2013.3, these
        /// are returned but none of the 2013.4 additions are. /Company/ itself only appears at
        /// 2013.4, one minor version after its Preferences path.
        /// </summary>
        private const string ProductVersion2013X3 = "2013.3";
        /// <summary>
        /// Start version for second-version entries such as /Company/ and /Info/, plus the Banking
        /// receive and spend money transactions. It also covers inventory adjustments and price
        /// matrices, purchase debit refunds and settlements, sale credit refunds and settlements,
        /// and the discount and fee routes under both supplier and customer payments. For example,
        /// cfVersion 2013.4.1 has Build 1. The parsed "2013.4" has Build -1, so it compares lower,
        /// and these entries pass the inclusive lower bound.
        /// </summary>
        private const string ProductVersion2013X4 = "2013.4";
        private const string ProductVersion2013X5 = "2013.5";
        /// <summary>
        /// Start version for /Banking/TransferMoneyTxn/, /Contact/EmployeePayrollDetails, and the
        /// /Payroll/PayrollCategory/ root with its Wage, Entitlement, Deduction, Expense,
        /// Superannuation and Tax subpaths. A product at 2014.1 therefore sees these payroll
        /// category paths but not /Payroll/PayrollCategory/TaxTable/, which starts one minor
        /// version later at 2014.2.
        /// </summary>
        private const string ProductVersion2014X1 = "2014.1";
        /// <summary>
        /// Start version for /Banking/Statement/ and /CurrentUser/, the payroll employment
        /// classification, tax table, superannuation fund and timesheet paths, the employee payroll
        /// advice report, and /TimeBilling/Activity/. Major is compared before Minor, so 2014.2
        /// ranks above every 2013.x start in the table regardless of the minor numbers involved.
        /// </summary>
        private const string ProductVersion2014X2 = "2014.2";
        /// <summary>
        /// Start version for /Company/FormTemplate/, /Contact/EmployeePaymentDetails/,
        /// /Sale/Invoice/TimeBilling/, and the /Sale/Order/ root with its Item, Miscellaneous,
        /// Professional and Service subpaths. /Sale/Order/TimeBilling/ is the exception: it starts
        /// one minor version later, so a 2014.3 product gets invoice time billing but not order
        /// time billing.
        /// </summary>
        private const string ProductVersion2014X3 = "2014.3";
        /// <summary>
        /// Start version for /Contact/EmployeeStandardPay/, /Sale/Order/TimeBilling/ and the
        /// /Purchase/Order/ family, all of which belong to the second API version. The purchase
        /// order subpaths such as /Purchase/Order/Item are written without a trailing slash.
        /// ResourcePath values are stored exactly as written, so anything comparing against them
        /// sees that form.
        /// </summary>
        private const string ProductVersion2014X4 = "2014.4";
        /// <summary>
        /// Start version for /Banking/BankAccount/, the account and job budget paths under
        /// /GeneralLedger/, and /GeneralLedger/ProfitLossDistribution/. The other Banking entries
        /// start at 2013.4, 2014.1 or 2014.2, so a product at 2014.4 is offered receive, spend,
        /// transfer and statement paths but not BankAccount until 2015.1.
        /// </summary>
        private const string ProductVersion2015X1 = "2015.1";
        private const string ProductVersion2015X2 = "2015.2";
        /// <summary>
        /// Start version for /Security/Role/ and /Security/User/. For example, cfVersion 2015.2
        /// fails the lower bound for both, because Major is equal and Minor 2 &lt; 3. Version
        /// 2015.3 and any 2015.3.x build pass it, as does 2016.1, where Major alone decides.
        /// </summary>
        private const string ProductVersion2015X3 = "2015.3";
        /// <summary>
        /// Start version for /Report/GST/NZGSTReport/, which also sets SupportedLevel to
        /// GeneralLedgerLocalization. None of the query helpers here test SupportedLevel. A 2016.1
        /// product of any level therefore receives this entry from them, and SupportedLevel travels
        /// with the entry for whatever reads it afterwards.
        /// </summary>
        private const string ProductVersion2016X1 = "2016.1";
        /// <summary>
        /// Start version for the EmployeePaymentSummary INB, LH and ETP routes and their Amended
        /// forms. Each of these is tagged PayrollLocalization and has ShowInCompanyFileResourceList
        /// set to false. Their paths are spelled with "/PayRoll/", and because ResourcePath is a
        /// plain string, any case-sensitive match against it depends on that exact spelling.
        /// </summary>
        private const string ProductVersion2016X2 = "2016.2";
        /// <summary>
        /// Start version for the TaxCodeSummary, ProfitAndLossSummary and PayrollCategorySummary
        /// report paths. Two of these set CountryBlocked to GB, which only
        /// ResourceAvailabilitiesCheck acts on. For example, with apiVersion 2, cfVersion 2016.3
        /// and country code GB, that method returns ProfitAndLossSummary but not TaxCodeSummary or
        /// PayrollCategorySummary. Get and ResourceAvailabilitiesForVersion return all three
        /// regardless of country.
        /// </summary>
        private const string ProductVersion2016X3 = "2016.3";
        /// <summary>
        /// Highest start version among these constants. It is used by the FBT and FBTAmended
        /// payment summary routes and by /Report/TransactionCodingSummary. A product at 2016.3 is
        /// below it, because Major 2016 &lt; 2017 decides before Minor is looked at, so these three
        /// are withheld until 2017.1.
        /// </summary>
        private const string ProductVersion2017X1 = "2017.1";

        #endregion

        #region Fields

        private readonly IApiConfiguration _configuration;

        #endregion

        #region Constructors

        
        /// <summary>
        /// Deserialization constructor in the form the ISerializable pattern expects; the runtime
        /// calls a constructor with this signature when rebuilding an instance. Its body reads
        /// nothing from info, matching the empty GetObjectData, so a deserialized controller keeps
        /// default field values. Being protected, it is reachable by the serializer and by derived
        /// classes but not by ordinary callers.
        /// </summary>
        [ExcludeFromCoverage("Null Implementation")]
        protected VersionMapController(SerializationInfo info, StreamingContext context)
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the object data. This method is marked with ExcludeFromCoverage since the ISerializable is just required to have base classes pass Compliance Checks.
        /// </summary>
        /// <param name="info">The info.</param>
        /// <param name="context">The context.</param>
        [ExcludeFromCoverage("Null Implementation")]
        void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Public parameterless constructor, the shape Web API's default controller activator can
        /// create without a dependency resolver. It assigns nothing. Get depends only on static
        /// data and the executing assembly, so an instance built this way can serve it.
        /// </summary>
        public VersionMapController()
        {
        }
        #endregion

        /// <summary>
        /// Handles HTTP GET by Web API's naming convention and returns build and resource
        /// information. It applies no API-version, product-version or country filter, so "v1" and
        /// "v2" entries appear together in one list. Each entry keeps its own Version,
        /// FromProductVersion, SupportedLevel and ShowInCompanyFileResourceList values for the
        /// client to interpret. The only filtering step is the ShowInUserAccessOnly check when
        /// building the response.
        /// </summary>
        public VersionInfo Get()
        {
            // GetExecutingAssembly returns the assembly that contains this controller's code. The
            // reported build is therefore that of this API library, not of the hosting process or
            // its entry assembly.
            var assembly = Assembly.GetExecutingAssembly();
            // FileVersionInfo reads the version resource stored in the file at assembly.Location.
            // The value comes from the file on disk rather than from the loaded assembly's
            // identity, and it is read again on every request because nothing caches it.
            var fvi = FileVersionInfo.GetVersionInfo(assembly.Location);
            // FileVersion is the file version text as stored in that resource, which can differ
            // from the assembly identity version in AssemblyName.Version. It can be null when the
            // file has no version resource, and Build is then null too.
            var build = fvi.FileVersion;
            
            // Resources is given a deferred query over the static table, not a materialized list,
            // so the ShowInUserAccessOnly test runs only when the result is enumerated. No entry
            // in the table sets ShowInUserAccessOnly, so with the bool default of false every
            // entry currently passes. Entries are returned in table order, with both API versions
            // interleaved exactly as listed.
            return new VersionInfo
                       {
                           Build = build,
                           //get list of resources that are not shown in user access only
                           Resources = ResourceAvailabilities.Where(r => !r.ShowInUserAccessOnly)
                       };
        }

        /// <summary>
        /// Returns the entries for one API version that a product at cfVersion exposes. Both bounds
        /// are inclusive: FromProductVersion &lt;= cfVersion &lt;= ToProductVersion. A null
        /// ToProductVersion is replaced by "9999.99", which leaves the range open for any product
        /// with Major below 9999; no entry in the table sets ToProductVersion. For example,
        /// apiVersion 2 with cfVersion 2014.1 keeps /Banking/TransferMoneyTxn/ (2014.1) but drops
        /// /Banking/Statement/ (2014.2). An apiVersion with no tag, such as 3, gives an empty
        /// result.
        /// </summary>
        public static IQueryable<VersionMap> ResourceAvailabilitiesForVersion(int apiVersion, Version cfVersion)
        {
            // The version strings are parsed inside the predicate, so every enumeration parses the
            // start and end version again for each entry. A malformed string in the table would
            // throw only when the query is enumerated, not when this method returns. Version
            // comparison treats an unset Build or Revision as -1, so cfVersion 2014.1.0.0 ranks
            // above the parsed "2014.1" and still passes. The tag match is exact, so the formatted
            // "v2" must equal the Version field character for character.
            return ResourceAvailabilities.Where(x => x.Version == string.Format("v{0}", apiVersion)
                  && new Version(x.FromProductVersion) <= cfVersion && new Version(x.ToProductVersion ?? "9999.99") >= cfVersion);
        }

        /// <summary>
        /// Applies the same API-version and product-version filter, then removes entries whose
        /// CountryBlocked equals countryCode. The test is a single equality check, so an entry is
        /// withheld only from the value it names. For example, apiVersion 2, cfVersion 2016.3 and
        /// GB drops /Report/TaxCodeSummary and /Report/PayrollCategorySummary but keeps
        /// /Report/ProfitAndLossSummary. Passing a country code other than GB keeps those two
        /// GB-blocked reports.
        /// </summary>
        public static IQueryable<VersionMap> ResourceAvailabilitiesCheck(int apiVersion, Version cfVersion, CountryCode countryCode)
        {
            // Reuses ResourceAvailabilitiesForVersion so the version rules live in one place. The
            // result is still an unexecuted query, and the country condition below is composed
            // onto it.
            var versionMapResults = ResourceAvailabilitiesForVersion(apiVersion, cfVersion);
            
            // The country test runs per entry when the caller enumerates, after the version
            // conditions. Only entries whose CountryBlocked compares equal to countryCode are
            // dropped. The remaining entries stay in table order.
            return versionMapResults.Where(map => map.CountryBlocked != countryCode);
        }

        #region ResourceAvailability Data

        /// <summary>
        /// Shared table of every known resource entry, built once by the type's static
        /// initialization before the field is first read. AsQueryable wraps the array so the
        /// helpers can compose Where filters on it; those filters run as in-memory LINQ over the
        /// array. The field is readonly, so the table reference cannot be replaced, and every
        /// caller receives the same VersionMap instances. Array order is the order callers see. The
        /// same ResourcePath may appear under different Version tags, as /Contact/ does.
        /// </summary>
        public static readonly IQueryable<VersionMap> ResourceAvailabilities = new[]
                                          {
                                                  new VersionMap
                                                    {
                                                        // First-version entries such as this one give only a
                                                        // path, the "v1" tag and a start version. They set
                                                        // no Resource, SupportedLevel,
                                                        // ShowInCompanyFileResourceList or CountryBlocked,
                                                        // so those members hold whatever defaults VersionMap
                                                        // gives them. Every entry in the table sets
                                                        // FromProductVersion, which
                                                        // ResourceAvailabilitiesForVersion parses for each
                                                        // entry it checks. An entry added without it would
                                                        // make that parse throw once the query is
                                                        // enumerated.
                                                        ResourcePath = "/Account/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X0
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/AccountingProperties/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X0
                                                    },
                                                 new VersionMap
                                                    {
                                                        ResourcePath = "/AccountRegister/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X0
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Category/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X0
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Contact/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X2,
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Customer/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X0
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Supplier/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X0
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Employee/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X0
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralJournal/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X0
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/JournalTransaction/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X0
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/LinkedAccount/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X0
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/PersonalCard/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X0
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/TaxCode/",
                                                        Version = Version1,
                                                        FromProductVersion = ProductVersion2013X0
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Banking/BankAccount/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2015X1,
                                                        Resource = "BankingBankAccount"
                                                    }
                                                    ,new VersionMap
                                                    {
                                                        ResourcePath = "/Banking/ReceiveMoneyTxn/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        Resource = "BankingReceiveMoneyTxn"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Banking/SpendMoneyTxn/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        Resource = "BankingSpendMoneyTxn"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Banking/Statement/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X2,
                                                        Resource = "BankingStatement"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Banking/TransferMoneyTxn/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X1,
                                                        Resource = "BankingTransferMoneyTxn"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Company/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Company/Preferences/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Company/FormTemplate/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X3
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/CurrentUser/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X2
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Contact/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "Contact"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = @"/Contact/{id}/Photo",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        ShowInCompanyFileResourceList = false
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Contact/Customer/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "ContactCustomer"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = @"/Contact/Customer/{id}/Photo",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        ShowInCompanyFileResourceList = false
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Contact/Employee/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "ContactEmployee"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = @"/Contact/Employee/{id}/Photo",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        ShowInCompanyFileResourceList = false
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Contact/EmployeePayrollDetails",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X1,
                                                        Resource = "EmployeePayrollDetails"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Contact/EmployeePaymentDetails/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X3,
                                                        Resource = "EmployeePaymentDetails"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Contact/EmployeeStandardPay/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X4,
                                                        Resource = "EmployeeStandardPay"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Contact/Personal/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "ContactPersonal"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = @"/Contact/Personal/{id}/Photo",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        ShowInCompanyFileResourceList = false
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Contact/Supplier/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "ContactSupplier"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = @"/Contact/Supplier/{id}/Photo",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        ShowInCompanyFileResourceList = false
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/Account/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "GeneralLedgerAccount"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/AccountBudget/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2015X1,
                                                        Resource = "GeneralLedgerAccountBudget"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/AccountingProperties/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "GeneralLedgerAccountingProperties"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/AccountRegister/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "GeneralLedgerAccountRegister"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/Category/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "GeneralLedgerCategory"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/CategoryRegister/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "GeneralLedgerCategoryRegister"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/GeneralJournal/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "GeneralLedgerGeneralJournal"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/Job/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "GeneralLedgerJob"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/JobBudget/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2015X1,
                                                        Resource = "GeneralLedgerJobBudget"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/JobRegister/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "GeneralLedgerJobRegister"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/JournalTransaction/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "GeneralLedgerJournalTransaction"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/LinkedAccount/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "GeneralLedgerLinkedAccount"
                                                    },
										        new VersionMap
										            {
										                ResourcePath = "/GeneralLedger/ProfitLossDistribution/",
										                Version = Version2,
										                FromProductVersion = ProductVersion2015X1,
										                Resource = "GeneralLedgerAccount"
										            },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/GeneralLedger/TaxCode/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "GeneralLedgerTaxCode"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Info/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        ShowInCompanyFileResourceList = false
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Inventory/Adjustment/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        Resource = "InventoryAdjustment"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Inventory/Item/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "InventoryItem"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Inventory/ItemPriceMatrix/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        Resource = "InventoryItemPriceMatrix"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Payroll/EmploymentClassification/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X2,
                                                        Resource = "PayrollEmploymentClassification"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Payroll/PayrollCategory/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X1,
                                                        Resource = "PayrollCategory"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Payroll/PayrollCategory/Wage/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X1,
                                                        Resource = "PayrollCategoryWage"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Payroll/PayrollCategory/Entitlement/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X1,
                                                        Resource = "PayrollCategoryEntitlement"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Payroll/PayrollCategory/Deduction/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X1,
                                                        Resource = "PayrollCategoryDeduction"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Payroll/PayrollCategory/Expense/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X1,
                                                        Resource = "PayrollCategoryExpense"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Payroll/PayrollCategory/Superannuation/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X1,
                                                        Resource = "PayrollCategorySuperannuation"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Payroll/PayrollCategory/Tax/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X1,
                                                        Resource = "PayrollCategoryTax"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Payroll/PayrollCategory/TaxTable/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X2,
                                                        Resource = "PayrollTaxTable"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Payroll/SuperannuationFund/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X2,
                                                        Resource = "PayrollSuperannuationFund"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Payroll/Timesheet/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X2,
                                                        Resource = "PayrollTimesheet"
                                                    },
                                                new VersionMap
                                                {
                                                    ResourcePath = "/PayRoll/EmployeePaymentSummary/{id}/INB",
                                                    Version = Version2,
                                                    FromProductVersion = ProductVersion2016X2,
                                                    Resource = "EmployeePaymentSummaryINB",
                                                    SupportedLevel = ProductLevelType.PayrollLocalization,
                                                    ShowInCompanyFileResourceList = false
                                                },
                                                new VersionMap
                                                {
                                                    ResourcePath = "/PayRoll/EmployeePaymentSummary/{id}/LH",
                                                    Version = Version2,
                                                    FromProductVersion = ProductVersion2016X2,
                                                    Resource = "EmployeePaymentSummaryLH",
                                                    SupportedLevel = ProductLevelType.PayrollLocalization,
                                                    ShowInCompanyFileResourceList = false
                                                },
                                                new VersionMap
                                                {
                                                    ResourcePath = "/PayRoll/EmployeePaymentSummary/{id}/ETP",
                                                    Version = Version2,
                                                    FromProductVersion = ProductVersion2016X2,
                                                    Resource = "EmployeePaymentSummaryETP",
                                                    SupportedLevel = ProductLevelType.PayrollLocalization,
                                                    ShowInCompanyFileResourceList = false
                                                },
                                                new VersionMap
                                                {
                                                    ResourcePath = "/PayRoll/EmployeePaymentSummary/{id}/FBT",
                                                    Version = Version2,
                                                    FromProductVersion = ProductVersion2017X1,
                                                    Resource = "EmployeePaymentSummaryFBT",
                                                    SupportedLevel = ProductLevelType.PayrollLocalization,
                                                    ShowInCompanyFileResourceList = false
                                                },
                                                new VersionMap
                                                {
                                                    ResourcePath = "/PayRoll/EmployeePaymentSummary/{id}/INBAmended",
                                                    Version = Version2,
                                                    FromProductVersion = ProductVersion2016X2,
                                                    Resource = "EmployeePaymentSummaryINBAmended",
                                                    SupportedLevel = ProductLevelType.PayrollLocalization,
                                                    ShowInCompanyFileResourceList = false
                                                },
                                                new VersionMap
                                                {
                                                    ResourcePath = "/PayRoll/EmployeePaymentSummary/{id}/LHAmended",
                                                    Version = Version2,
                                                    FromProductVersion = ProductVersion2016X2,
                                                    Resource = "EmployeePaymentSummaryLHAmended",
                                                    SupportedLevel = ProductLevelType.PayrollLocalization,
                                                    ShowInCompanyFileResourceList = false
                                                },
                                                new VersionMap
                                                {
                                                    ResourcePath = "/PayRoll/EmployeePaymentSummary/{id}/ETPAmended",
                                                    Version = Version2,
                                                    FromProductVersion = ProductVersion2016X2,
                                                    Resource = "EmployeePaymentSummaryETPAmended",
                                                    SupportedLevel = ProductLevelType.PayrollLocalization,
                                                    ShowInCompanyFileResourceList = false
                                                },
                                                new VersionMap
                                                {
                                                    ResourcePath = "/PayRoll/EmployeePaymentSummary/{id}/FBTAmended",
                                                    Version = Version2,
                                                    FromProductVersion = ProductVersion2017X1,
                                                    Resource = "EmployeePaymentSummaryFBTAmended",
                                                    SupportedLevel = ProductLevelType.PayrollLocalization,
                                                    ShowInCompanyFileResourceList = false
                                                },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/Bill/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseBill"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/Bill/Item/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseBillItem"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/Bill/Miscellaneous/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseBillMiscellaneous"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/Bill/Professional/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseBillProfessional"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/Bill/Service/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseBillService"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/DebitRefund/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseDebitRefund"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/DebitSettlement/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseDebitSettlement"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/Order/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X4,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseOrder"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/Order/Item",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X4,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseOrderItem"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/Order/Miscellaneous",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X4,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseOrderMiscellaneous"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/Order/Professional",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X4,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseOrderProfessional"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/Order/Service",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X4,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseOrderService"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/SupplierPayment/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseSupplierPayment"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/SupplierPayment/RecordWithDiscountsAndFees",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseSupplierPaymentRecordWithDiscountsAndFees"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Purchase/SupplierPayment/CalculateDiscounts",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        SupportedLevel = ProductLevelType.Plus,
                                                        Resource = "PurchaseSupplierPaymentCalculateDiscounts"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Report/Payroll/EmployeePayrollAdvice/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X2,
                                                        SupportedLevel = ProductLevelType.PayrollLocalization,
                                                        Resource = "PayrollAdvice"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Report/GST/NZGSTReport/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2016X1,
                                                        SupportedLevel = ProductLevelType.GeneralLedgerLocalization,
                                                        Resource = "NZGSTReport"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Report/TaxCodeSummary",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2016X3,
                                                        SupportedLevel = ProductLevelType.GeneralLedgerLocalization,
                                                        Resource = "TaxCodeSummary",
                                                        CountryBlocked = CountryCode.GB
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Report/ProfitAndLossSummary",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2016X3,
                                                        SupportedLevel = ProductLevelType.GeneralLedgerLocalization,
                                                        Resource = "ProfitAndLossSummary"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Report/PayrollCategorySummary",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2016X3,
                                                        SupportedLevel = ProductLevelType.PayrollLocalization,
                                                        Resource = "PayrollCategorySummary",
                                                        CountryBlocked = CountryCode.GB
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Report/TransactionCodingSummary",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2017X1,
                                                        Resource = "TransactionCodingSummary"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/CreditRefund/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        Resource = "SaleCreditRefund"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/CreditSettlement/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        Resource = "SaleCreditSettlement"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/CustomerPayment/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "SaleCustomerPayment"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/CustomerPayment/CalculateDiscountsFees",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        Resource = "SaleCustomerPaymentCalculateDiscountsFees"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/CustomerPayment/RecordWithDiscountsAndFees",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X4,
                                                        Resource = "SaleCustomerPaymentRecordWithDiscountsAndFees"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/Invoice/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "SaleInvoice"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/Invoice/Item/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "SaleInvoiceItem"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/Invoice/Miscellaneous/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "SaleInvoiceMiscellaneous"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/Invoice/Professional/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "SaleInvoiceProfessional"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/Invoice/Service/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2013X3,
                                                        Resource = "SaleInvoiceService"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/Invoice/TimeBilling/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X3,
                                                        Resource = "SaleInvoiceTimeBilling"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/Order/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X3,
                                                        Resource = "SaleOrder"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/Order/Item/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X3,
                                                        Resource = "SaleOrderItem"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/Order/Miscellaneous/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X3,
                                                        Resource = "SaleOrderMiscellaneous"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/Order/Professional/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X3,
                                                        Resource = "SaleOrderProfessional"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/Order/Service/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X3,
                                                        Resource = "SaleOrderService"
                                                    },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/Sale/Order/TimeBilling/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X4,
                                                        Resource = "SaleOrderTimeBilling"
                                                    },
                                                new VersionMap
                                                {
                                                    ResourcePath = "/Security/Role/",
                                                    Version = Version2,
                                                    FromProductVersion = ProductVersion2015X3,
                                                    Resource = "SecurityRole"
                                                },
                                                new VersionMap
                                                {
                                                    ResourcePath = "/Security/User/",
                                                    Version = Version2,
                                                    FromProductVersion = ProductVersion2015X3,
                                                    Resource = "SecurityUser"
                                                },
                                                new VersionMap
                                                    {
                                                        ResourcePath = "/TimeBilling/Activity/",
                                                        Version = Version2,
                                                        FromProductVersion = ProductVersion2014X2,
                                                        Resource = "TimeBillingActivity"
                                                    }
                                          }.AsQueryable();

        #endregion
    }
}
