/*
 * These are the country and currency code lists of the Danish cash-register audit file (SAF-T).
 * XmlSerializer writes and reads each value by its member name, in the listed namespace.
 */
using System.Xml.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Denmark.Model
{
    /// <summary>Two-letter country code (ISO 3166-1 alpha-2).</summary>
    [XmlType(Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public enum Countrycode
    {
        /// <summary>
        /// The members take the values 0, 1, 2 and so on in the order they are listed. A
        /// non-nullable field that is never set therefore holds AD, the first member, and is
        /// written as "AD". XmlSerializer throws when it reads a code that is not listed here.
        /// </summary>
        AD, AE, AF, AG, AI, AL, AM, AN, AO, AQ, AR, AS, AT, AU, AW, AX, AZ, BA, BB, BD, BE, BF, BG, BH, BI,
        BJ, BL, BM, BN, BO, BQ, BR, BS, BT, BV, BW, BY, BZ, CA, CC, CD, CF, CG, CH, CI, CK, CL, CM, CN, CO,
        CR, CS, CU, CV, CW, CX, CY, CZ, DE, DJ, DK, DM, DO, DZ, EC, EE, EG, EH, ER, ES, ET, FI, FJ, FK, FM,
        FO, FR, GA, GB, GD, GE, GF, GG, GH, GI, GL, GM, GN, GP, GQ, GR, GS, GT, GU, GW, GY, HK, HM, HN, HR,
        HT, HU, ID, IE, IL, IM, IN, IO, IQ, IR, IS, IT, JE, JM, JO, JP, KE, KG, KH, KI, KM, KN, KP, KR, KW,
        KY, KZ, LA, LB, LC, LI, LK, LR, LS, LT, LU, LV, LY, MA, MC, MD, ME, MF, MG, MH, MK, ML, MM, MN, MO,
        MP, MQ, MR, MS, MT, MU, MV, MW, MX, MY, MZ, NA, NC, NE, NF, NG, NI, NL, NO, NP, NR, NU, NZ, OM, PA,
        PE, PF, PG, PH, PK, PL, PM, PN, PR, PS, PT, PW, PY, QA, RE, RO, RS, RU, RW, SA, SB, SC, SD, SE, SG,
        SH, SI, SJ, SK, SL, SM, SN, SO, SR, SS, ST, SV, SX, SY, SZ, TC, TD, TF, TG, TH, TJ, TK, TL, TM, TN,
        TO, TR, TT, TV, TW, TZ, UA, UG, UK, UM, US, UY, UZ, VA, VC, VE, VG, VI, VN, VU, WF, WS, YE, YT, ZA,
        ZM, ZW, WW,
    }

    /// <summary>Three-letter currency code (ISO 4217).</summary>
    [XmlType(Namespace = "urn:StandardAuditFile-Taxation-CashRegister:DK")]
    public enum Currencycode
    {
        /// <summary>
        /// As with the country codes, an unset field holds AED, the first member. Reordering or
        /// inserting members changes the numeric value of every member after that point.
        /// </summary>
        AED, AFA, ALL, AMD, ANG, AOA, ARS, AUD, AWG, AZM, BAM, BBD, BDT, BGN, BHD, BIF, BMD, BND, BOB, BRL,
        BSD, BTN, BWP, BYR, BZD, CAD, CDF, CHF, CLP, CNY, COP, CRC, CSD, CUP, CVE, CYP, CZK, DJF, DKK, DOP,
        DZD, EEK, EGP, ERN, ETB, EUR, FJD, FKP, GBP, GEL, GGP, GHC, GIP, GMD, GNF, GTQ, GYD, HKD, HNL, HRK,
        HTG, HUF, IDR, ILS, IMP, INR, IQD, IRR, ISK, JEP, JMD, JOD, JPY, KES, KGS, KHR, KMF, KPW, KRW, KWD,
        KYD, KZT, LAK, LBP, LKR, LRD, LSL, LTL, LVL, LYD, MAD, MDL, MGA, MKD, MMK, MNT, MOP, MRO, MTL, MUR,
        MVR, MWK, MXN, MYR, MZM, NAD, NGN, NIO, NOK, NPR, NZD, OMR, PAB, PEN, PGK, PHP, PKR, PLN, PYG, QAR,
        ROL, RUR, RWF, SAR, SBD, SCR, SDD, SEK, SGD, SHP, SIT, SKK, SLL, SOS, SPL, SRD, STD, SVC, SYP, SZL,
        THB, TJS, TMM, TND, TOP, TRL, TTD, TVD, TWD, TZS, UAH, UGX, USD, UYU, UZS, VEB, VND, VUV, WST, XAF,
        XCD, XOF, XPF, YER, ZAR, ZMK, ZWD, ZZZ,
    }
}
