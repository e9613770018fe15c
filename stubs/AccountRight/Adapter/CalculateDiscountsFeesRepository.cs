// Stand-in for AccountRight's adapter assembly (VALNEVIK.AccountRight.API.Adapter.dll), which ships with an AccountRight install and can't be had here.
using System;
using VALNEVIK.AccountRight.API.Core.Interfaces;
using VALNEVIK.AccountRight.API.Examples;

namespace VALNEVIK.AccountRight.API.Adapter
{
    /// <summary>
    /// The early payment discount of an invoice: its DiscountPercent of the amount when the payment is made at
    /// most DiscountDays after the invoice date.
    /// </summary>
    public class CalculateDiscountsFeesRepository : IOperationRepository<IApiCompanyFile, CalculateDiscountsFeesRequest, CalculateDiscountsFeesResponse>
    {
        private readonly InvoiceRepository _invoices = new InvoiceRepository();

        public CalculateDiscountsFeesResponse Execute(IApiCompanyFile companyFile, CalculateDiscountsFeesRequest request)
        {
            var invoice = _invoices.Get(companyFile, request.Invoice.UID.ToString());
            if (invoice == null)
            {
                throw new ResourceNotFoundException(ResourceNotFoundErrorCode.Value);
            }

            var discount = request.PaymentDate.Date <= invoice.Date.Date.AddDays(invoice.DiscountDays)
                ? Math.Round(invoice.Amount * invoice.DiscountPercent / 100m, 2, MidpointRounding.AwayFromZero)
                : 0m;

            return new CalculateDiscountsFeesResponse
            {
                Invoice = new InvoiceLink { UID = invoice.UID, Number = invoice.Number },
                Amount = invoice.Amount,
                Discount = discount,
                BalanceDue = invoice.Amount - discount
            };
        }
    }
}
