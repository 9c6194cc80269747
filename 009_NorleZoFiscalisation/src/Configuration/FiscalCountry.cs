/*
 * Numbers the countries a fiscal implementation can target. Each member has a data contract label
 * of the form "[n] = Name", whose bracketed number repeats the enum value.
 */
using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Configuration
{
    [DataContract]
    public enum FiscalCountry
    {
        /// <summary>
        /// The label embeds the number, so changing a value means changing its label too, or the
        /// serialized text and the numeric value disagree.
        /// </summary>
        [EnumMember(Value = "[0] = " + nameof(Germany))]
        Germany = 0,
        [EnumMember(Value = "[1] = " + nameof(Austria))]
        Austria = 1,
        [EnumMember(Value = "[2] = " + nameof(France))]
        France = 2,
        [EnumMember(Value = "[3] = " + nameof(Bulgaria))]
        Bulgaria = 3,
        [EnumMember(Value = "[4] = " + nameof(Denmark))]
        Denmark = 4,
        [EnumMember(Value = "[5] = " + nameof(Sweden))]
        Sweden = 5,
        [EnumMember(Value = "[6] = " + nameof(Slovenia))]
        Slovenia = 6,
        [EnumMember(Value = "[7] = " + nameof(Poland))]
        Poland = 7,
        [EnumMember(Value = "[8] = " + nameof(Serbia))]
        Serbia = 8,
        [EnumMember(Value = "[9] = " + nameof(Italy))]
        Italy = 9,
        [EnumMember(Value = "[10] = " + nameof(Croatia))]
        Croatia = 10,
        /// <summary>
        /// Numbers are not contiguous: 11 is skipped here, and further gaps follow. A new country
        /// needs its own explicit value and a matching label.
        /// </summary>
        [EnumMember(Value = "[12] = " + nameof(Romania))]
        Romania = 12,
        [EnumMember(Value = "[13] = " + nameof(Slovakia))]
        Slovakia = 13,
        [EnumMember(Value = "[15] = " + nameof(Lithuania))]
        Lithuania = 15,
        [EnumMember(Value = "[16] = " + nameof(Hungary))]
        Hungary = 16,
        [EnumMember(Value = "[17] = " + nameof(Portugal))]
        Portugal = 17,
        [EnumMember(Value = "[18] = " + nameof(Spain))]
        Spain = 18,
        [EnumMember(Value = "[23] = " + nameof(Canada))]
        Canada = 23,
        /// <summary>
        /// This label is written out rather than built with nameof, so it can contain a space that
        /// the member name lacks.
        /// </summary>
        [EnumMember(Value = "[28] = Saudi Arabia")]
        SaudiArabia = 28,
        [EnumMember(Value = "[30] = " + nameof(Greece))]
        Greece = 30,

        /// <summary>
        /// Kept at 99999, far from the country numbers, and separate from
        /// FiscalisationType.NoFiscalisation, which is 100.
        /// </summary>
        [EnumMember(Value = "[99999] = " + nameof(NoFiscalisation))]
        NoFiscalisation = 99999,
    }

}
