// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using System;
using System.Linq;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Examples;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// The tax codes of a company file ("Records": { "TaxCode": [...] }), identified by their code (Version1 API).
    /// </summary>
    public class TaxCodeRepository : RecordRepository<TaxCode>, IRepository<IApiCompanyFile, TaxCode, string>
    {
        public TaxCodeRepository()
            : base("TaxCode")
        {
        }

        public override TaxCode Get(IApiCompanyFile companyFile, string id)
        {
            return Read(companyFile).FirstOrDefault(t => string.Equals(t.Id, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Replaces the tax code of the same code, else adds it.
        /// </summary>
        public TaxCode Save(IApiCompanyFile companyFile, TaxCode entity)
        {
            var taxCodes = Read(companyFile);
            var index = taxCodes.FindIndex(t => string.Equals(t.Id, entity.Id, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                taxCodes.Add(entity);
            }
            else
            {
                taxCodes[index] = entity;
            }

            Write(companyFile, taxCodes);
            return entity;
        }

        public void Delete(IApiCompanyFile companyFile, string id)
        {
            var taxCodes = Read(companyFile);
            if (taxCodes.RemoveAll(t => string.Equals(t.Id, id, StringComparison.OrdinalIgnoreCase)) == 0)
            {
                throw new ResourceNotFoundException(ResourceNotFoundErrorCode.ResourceNotFound);
            }

            Write(companyFile, taxCodes);
        }
    }
}
