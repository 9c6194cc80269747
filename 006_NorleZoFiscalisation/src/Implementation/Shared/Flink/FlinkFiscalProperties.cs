/*
 * Country properties shared by the Flink-based countries: there is no fiscal line interface, and
 * of the printer features set here only barcodes are on. Overpayment is refused for every
 * supported payment type except cash. Derived classes supply the tax-group mapping and the
 * supported payment types.
 */
using NorleZo.Fiscalisation.Configuration;
using NorleZo.Fiscalisation.Model.Document;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Shared.Flink
{
    public abstract class FlinkFiscalProperties<TRequiredAttribute> : FiscalCountryPropertiesBase<TRequiredAttribute>, IFlinkFiscalCountryProperties
        where TRequiredAttribute : RequiredAttribute
    {
        /// <summary>
        /// Static, so a single list is shared by every derived country; Windows is its only entry.
        /// </summary>
        internal static List<PlatformType>
            SupportedFlinkPlatforms { get; }
                = new List<PlatformType>()
                {
                    PlatformType.Windows
                };

        public override bool FiscalLineInterface => false;

        /// <summary>
        /// Sealed, so every Flink country uses this rule. It is rebuilt from SupportedPaymentTypes
        /// on each read; for example, Cash, CreditCard and EcCard give CreditCard and EcCard.
        /// </summary>
        public sealed override List<PaymentType> OverpaymentNotAllowed =>
            SupportedPaymentTypes.Where(w => w != PaymentType.Cash).ToList();

        public abstract Dictionary<int, int> TaxGroupMapping { get; }

        public override bool? PrinterSupportsAdditionalHeader => false;

        public override bool? PrinterSupportsAdditionalFooter => false;

        public override bool? PrinterSupportsPrintCardData => false;

        public override bool? PrinterSupportsCouponData => false;

        public override bool? PrinterSupportsCouponDataGraphic => false;

        public override bool? PrinterSupportsBarcode => true;

        public override bool? PrinterSupportsPositionGraphics => false;
    }
}
