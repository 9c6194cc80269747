/*
 * Sealed, read-only form of principal data that only code in this assembly can create, because the
 * constructor is internal; SecurityService produces it from PrincipalRequestData. The constructor
 * passes all twelve values from the request to the base constructor. UserImage is passed as a
 * reference, so the Principal shares the same byte array as its source.
 */
namespace NorleZo.Common.Security.Model
{
    public sealed class Principal : PrincipalRequestData
    {
        internal Principal(PrincipalRequestData requestData) : base(requestData.PrincipalId,
                                                                  requestData.PrincipalType,
                                                                  requestData.Caption,
                                                                  requestData.Name1,
                                                                  requestData.Name2,
                                                                  requestData.CultureInfo,
                                                                  requestData.EMail,
                                                                  requestData.Telephone,
                                                                  requestData.Mobile,
                                                                  requestData.UserImage,
                                                                  requestData.ValidFrom,
                                                                  requestData.ValidTo)
        {
        }
    }
}
