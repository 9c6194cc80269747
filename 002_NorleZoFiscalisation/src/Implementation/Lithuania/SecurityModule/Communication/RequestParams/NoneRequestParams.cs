/*
 * Parameters for commands with no payload: nothing is written, so the size is zero.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania.SecurityModule.Communication.RequestParams
{
    class NoneRequestParams : RequestParamsBase
    {
        protected override void ToBytes(byte[] bytes, ref uint offset, bool calculateSizeOnly)
        {
        }
    }
}
