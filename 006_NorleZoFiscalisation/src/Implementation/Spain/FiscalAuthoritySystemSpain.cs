namespace NorleZo.Fiscalisation.Implementation.Spain
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;
    using NorleZo.Fiscalisation.Entities;
    using System.ComponentModel;
    using System.Runtime.Serialization;

    /// <summary>
    /// Specifies the fiscal authority version to be used if applicable.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    [TypeConverter(typeof(EnumMemberEnumConverter))]
    public enum FiscalAuthoritySystemSpain
    {
        /// <summary>
        /// Tax Agency for the Province of Guipúzcoa (Gipuzkoako Foru Aldundia) - <see href="https://www.gipuzkoa.eus/ticketbai"/>
        /// Tax Agency for the Province of Vizcaya (Bizkaiko Foru Aldundia) - <see href="https://www.bizkaia.eus/bizkaisare/ticketbai/"/>
        /// Tax Agency for the Province of Álava (Arabako Foru Aldundia)
        /// <para/>
        /// Applicable in respective provinces: Gipuzkoa, Vizcaya, Álava.
        /// </summary>
        [EnumMember(Value = "[0] = TicketBai")]
        TicketBai = 0,

        /// <summary>
        /// The national tax authority (Agencia Estatal de Administración Tributaria - AEAT) <br/>
        /// <see href="https://sede.agenciatributaria.gob.es/Sede/iva/sistemas-informaticos-facturacion-verifactu.html"/>
        /// <para/>
        /// Applicable in areas: Andalusia, Aragon, Asturias, Islas Baleares, Islas Canarias, Cantabria, Castile y León, Castilla-La Mancha, Catalonia, Extremadura, Galicia, La Rioja, Madrid, Murcia, Valencia, Ceuta, Melilla, Navarre.
        /// </summary>
        [EnumMember(Value = "[1] = Verifactu")]
        Verifactu = 1
    }
}
