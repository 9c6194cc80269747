/*
 * Extends a TSE response with QR code data. The constructor passes every field of an existing
 * response through the base constructor, in the base's parameter order, and adds the QR string,
 * which cannot change afterwards.
 */
using Newtonsoft.Json;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Model
{
    public class TseFinishResponse : TseResponse
    {
        public TseFinishResponse(TseResponse response, string qrCodeDataString) : base(response.TransactionNumber, response.LastTransactionRevision, response.ProcessData, response.ProcessType, response.Signature, response.TseSignatureCounter, response.TransactionStartTime, response.TransactionEndTime, response.ErrorDescription, response.TseSerial, response.TseTimeFormat, response.TseHashAlgorithm, response.TsePublicKey, response.PrintMessage)
        {
            QrCodeDataString = qrCodeDataString;
        }

        public string QrCodeDataString { get; }
    }
}
