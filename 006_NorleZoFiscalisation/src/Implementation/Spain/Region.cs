/*
 * Spanish tax regions with implicit values from 0 (Araba) to 20 (Navarre).
 */
#nullable disable
namespace NorleZo.Fiscalisation.Implementation.Spain
{
    /// <summary>
    /// Tax Regions
    /// </summary>
    public enum Region 
    {
        /// <summary>
        /// Values follow declaration order, so inserting or reordering members changes stored
        /// numbers.
        /// </summary>
        Araba,
        Bizkaia,
        Gipuzkoa,
        Andalusia,
        Aragon,
        Asturias,
        IslasBaleares,
        IslasCanarias,
        Cantabria,
        CastileyLeon,
        CastileLaMancha,
        Catalonia,
        Extremadura,
        Galicia,
        LaRioja,
        Madrid,
        Murcia,
        Valencia,
        Ceuta,
        Melilla,
        Navarre
    }
}
#nullable restore
