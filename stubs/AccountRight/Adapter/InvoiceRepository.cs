// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Examples;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// The invoices of a company file ("Records": { "Invoice": [...] }), identified by UID, and their printed form.
    /// </summary>
    public class InvoiceRepository : RecordRepository<Invoice>, IRepository2<IApiCompanyFile, Invoice, string>, IGetDocument<IApiCompanyFile>
    {
        public InvoiceRepository()
            : base("Invoice")
        {
        }

        public override Invoice Get(IApiCompanyFile companyFile, string id)
        {
            Guid uid;
            return Guid.TryParse(id, out uid) ? Read(companyFile).FirstOrDefault(i => i.UID == uid) : null;
        }

        /// <summary>
        /// Adds an invoice without UID under a new UID, else replaces the invoice of that UID.
        /// </summary>
        public Invoice SaveByUid(IApiCompanyFile companyFile, Invoice entity)
        {
            var invoices = Read(companyFile);
            if (entity.UID == Guid.Empty)
            {
                entity.UID = Guid.NewGuid();
                invoices.Add(entity);
            }
            else
            {
                invoices[IndexOf(invoices, entity.UID)] = entity;
            }

            var now = DateTime.UtcNow;
            entity.LastModified = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, DateTimeKind.Utc);
            Write(companyFile, invoices);
            return entity;
        }

        public void Delete(IApiCompanyFile companyFile, string id)
        {
            var invoices = Read(companyFile);
            Guid uid;
            invoices.RemoveAt(IndexOf(invoices, Guid.TryParse(id, out uid) ? uid : Guid.Empty));
            Write(companyFile, invoices);
        }

        /// <summary>
        /// The invoice as an XPS package of one page.
        /// </summary>
        public byte[] GetDocument(IApiCompanyFile companyFile, Guid uid, Uri uri)
        {
            var invoice = Get(companyFile, uid.ToString());
            if (invoice == null)
            {
                throw new ResourceNotFoundException(ResourceNotFoundErrorCode.UriResourceNotFoundErrorCode);
            }

            var lines = new List<string>
            {
                "Tax Invoice " + invoice.Number,
                "Date: " + invoice.Date.ToString("d MMMM yyyy", CultureInfo.InvariantCulture),
                "Customer: " + invoice.CustomerName,
                "Amount: " + invoice.Amount.ToString("0.00", CultureInfo.InvariantCulture)
            };
            if (invoice.DiscountPercent > 0)
            {
                lines.Add(string.Format(CultureInfo.InvariantCulture, "Less {0:0.##}% if paid within {1} days", invoice.DiscountPercent, invoice.DiscountDays));
            }

            return XpsPackage.FromLines(lines);
        }

        private static int IndexOf(List<Invoice> invoices, Guid uid)
        {
            var index = invoices.FindIndex(i => i.UID == uid);
            if (index < 0)
            {
                throw new ResourceNotFoundException(ResourceNotFoundErrorCode.ResourceNotFound);
            }

            return index;
        }
    }
}
