/*
 * Reuses the request shape, so a deserialized response exposes only serial_number.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly.Model
{
    public class CreateClientResponse : CreateClientRequest
    {
    }
}
