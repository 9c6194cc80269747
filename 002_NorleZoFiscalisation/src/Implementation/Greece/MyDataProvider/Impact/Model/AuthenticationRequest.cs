/*
 * Holds a VAT number and a key; the parameterless constructor leaves both null, to be set through
 * the properties.
 */
namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Impact.Model
{
    public class AuthenticationRequest
    {
        public AuthenticationRequest()
        {

        }

        public AuthenticationRequest(string vat, string key)
        {
            Vat = vat;
            Key = key;
        }

        public string Vat { get; set; }
        public string Key { get; set; }
    }
}
