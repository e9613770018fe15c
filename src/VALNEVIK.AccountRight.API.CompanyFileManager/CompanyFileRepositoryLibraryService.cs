/*
 * Lists and looks up company files through a remote library service, converting each returned info
 * record to a CompanyFileEntity, and builds the connection context for opening one file. The
 * file's full path is the library server's root path joined with the file's library path. Every
 * service call goes through DoLibraryServiceCall. It logs WCF faults and communication failures
 * through the log writer, then rethrows them as API exceptions, mapping three known fault reasons
 * to specific error codes. The myDotUserId arguments are accepted but not used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNEVIK.Huxley.Library.API;
using NLog;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Core.Interfaces.DTOs;
using VALNEVIK.AccountRight.API.Core.Domain.Exceptions;
using System.ServiceModel;
using VALNEVIK.AccountRight.API.Core.Utilities.Extensions;
using System.IO;
using VALNEVIK.AccountRight.API.Core.Configuration;

namespace VALNEVIK.AccountRight.API.CompanyFileManager
{
	public class CompanyFileRepositoryLibraryService : ICompanyFileRepository
    {
        private readonly IApiRequestLogWriter _logWriter;
        private readonly ILibraryService _libService;

        /// <summary>
        /// Both dependencies are required; a null one throws ArgumentNullException naming that
        /// parameter.
        /// </summary>
        public CompanyFileRepositoryLibraryService(IApiRequestLogWriter logWriter, ILibraryService libService)
        {
            if (logWriter == null)
            {
                throw new ArgumentNullException("logWriter");
            }

            if (libService == null)
            {
                throw new ArgumentNullException("libService");
            }

            _libService = libService;
            _logWriter = logWriter;
        }

        #region Public Methods

        /// <summary>
        /// The service call runs when this method is called, but each record is converted only as
        /// the result is enumerated.
        /// </summary>
        public IEnumerable<CompanyFileEntity> GetCompanyFiles(Guid? myDotUserId = default(Guid?))
        {
            return GetCompanyFiles().Select(a => a.ConvertToCompanyFile());
        }

        public CompanyFileEntity GetCompanyFileById(Guid companyFileId, Guid? myDotUserId)
        {
            return GetLibraryCompanyFileById(companyFileId);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Differs from the public overload only by parameter count and returns the raw service
        /// record, so callers can tell a missing file (null) from a found one before conversion.
        /// </summary>
        private CompanyFileInfo GetCompanyFileById(Guid companyFileId)
        {
            return DoLibraryServiceCall(() => _libService, ls => ls.GetCompanyFileInfoById(companyFileId));
        }

        #endregion

        #region ICompanyFileRepository Implementation

        /// <summary>
        /// Throws ResourceNotFoundException for an unknown id before any context is built;
        /// DatabaseName carries the same full path that goes into the connection string.
        /// </summary>
        public CompanyFileConnectionContext CreateAndValidate(Guid companyFileId, string username, string password, Guid? myDotUserId = null)
        {
            string fullPath = null;
            string productVersion = null;
            GetCompanyFileFullPath(companyFileId, out fullPath, out productVersion);

            return new CompanyFileConnectionContext
            {
                IsCloudMode = false,
                CompanyFileId = companyFileId,
                ConnectionString = this.GetConnectionString(fullPath),
                DatabaseName = fullPath,
                Username = username,
                Password = password,
                ProductVersion = productVersion
            };
        }

        #endregion

        /// <summary>
        /// The path is wrapped in double quotes so a path with spaces stays one value, e.g.
        /// C:\Lib\My Co.myox gives Data Source="C:\Lib\My Co.myox";max database
        /// size=4000;enlist=true.
        /// </summary>
        private string GetConnectionString(string filePath)
        {
            return string.Format("Data Source={0};max database size=4000;enlist=true", "\"" + filePath + "\"");
        }

        /// <summary>
        /// Maintain implementation is void as Huxley's implementation was null
        /// </summary>
        public void MaintainCompanyFile(CompanyFileConnectionContext ctx)
        {
        }

        /// <summary>
        /// A null service record yields null here, which callers treat as not found.
        /// </summary>
        private CompanyFileEntity GetLibraryCompanyFileById(Guid companyFileId)
        {
            CompanyFileInfo companyFile = GetCompanyFileById(companyFileId);

            return companyFile == null ? null : companyFile.ConvertToCompanyFile();
        }

        /// <summary>
        /// The file is looked up before the root path is fetched, so an unknown id fails with
        /// not-found without a second service call.
        /// </summary>
        private void GetCompanyFileFullPath(Guid companyFileId, out string fullPath, out string productVersion)
        {
            productVersion = null;

            CompanyFileEntity companyFile = GetLibraryCompanyFileById(companyFileId);

            if (companyFile == null)
            {
                throw new ResourceNotFoundException(ResourceNotFoundErrorCode.CompanyFileNotFound);
            }

            // Here we check first if the data file guid is valid, otherwise we throw the company not found exception
            string libRoot = DoLibraryServiceCall(() => _libService, ls => ls.GetServerRootpath());
            // Leading backslashes are trimmed because Path.Combine returns the second argument
            // alone when it is rooted: root D:\Library with \Acme\Acme.myox gives
            // D:\Library\Acme\Acme.myox only after trimming.
            string companyFileLibraryPath = companyFile.LibraryPath.TrimStart('\\');
            productVersion = companyFile.ProductVersion;

            fullPath = Path.Combine(libRoot, companyFileLibraryPath);
        }

        private CompanyFileInfo[] GetCompanyFiles()
        {
            return DoLibraryServiceCall(() => _libService, ls => ls.GetCompanyFilesInfo());
        }

        /// <summary>
        /// The service is obtained inside the try, so faults raised while getting it are mapped the
        /// same way as faults from the call itself.
        /// </summary>
        private T DoLibraryServiceCall<T>(Func<ILibraryService> getLibraryService, Func<ILibraryService, T> f)
        {
            try
            {
                ILibraryService libService = getLibraryService();

                return f(libService);
            }
            catch (FaultException fe)
            {
                // The reason text is matched by exact, case-sensitive equality; any reason not
                // listed below becomes UnexpectedXmlError.
                string reason = fe.Reason.ToString();

                // The original fault is logged before it is replaced, so its message and reason
                // survive only in the log.
                _logWriter.LogError(LogLevel.Error, string.Format("FaultException: {0} ({1})", fe.Message, reason), fe);

                if (string.Equals(reason, "The specified Company file could not be found"))
                {
                    throw new ResourceNotFoundException(ResourceNotFoundErrorCode.CompanyFileNotFound);
                }

                if (string.Equals(reason, "The database file may be corrupted."))
                {
                    throw new InternalServerErrorException(InternalServerErrorCode.CompanyFileCorrupted);
                }

                if (string.Equals(reason, "FileLocked"))
                {
                    throw new InternalServerErrorException(InternalServerErrorCode.CompanyFileLocked);
                }

                throw new InternalServerErrorException(InternalServerErrorCode.UnexpectedXmlError);
            }
            catch (CommunicationException ce)
            {
                // FaultException derives from CommunicationException, so this handler sees only
                // non-fault communication errors; the fault handler must stay first. Other
                // exception types propagate unchanged.
                _logWriter.LogError(LogLevel.Error, string.Format("CommunicationException: {0}", ce.Message), ce);

                throw new InternalServerErrorException(InternalServerErrorCode.CommunicationError);
            }
        }
    }
}
