/*
 * Converts between the Currency enum and its JSON form, a bare string code, for Newtonsoft.Json.
 * ReadJson and WriteJson each hold a hand-kept switch table, and the two tables mirror each other.
 * Each string that is read maps to one member, and that member writes back the same string, so a
 * listed value comes through a round trip unchanged. Both methods pass JSON null through, and both
 * throw a plain Exception for any value outside their table. The class keeps no state, and the
 * static Singleton gives one shared instance to register with a serializer.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy;

using Newtonsoft.Json;
using System;

/// <summary>
/// A new Currency member needs a case in both switches. A member missing from ReadJson can never be
/// read, and one missing from WriteJson throws when it is written, so the two tables must stay in
/// step string for string.
/// </summary>
internal class CurrencyConverter : JsonConverter
{
    /// <summary>
    /// Accepting Currency? as well as Currency lets nullable properties use this converter; the
    /// null branches at the top of ReadJson and WriteJson exist for that nullable case.
    /// </summary>
    public override bool CanConvert(Type t) =>
        t == typeof(Currency) || t == typeof(Currency?);

    /// <summary>
    /// Gets its result by reading the current token as a string and matching it exactly against the
    /// codes below. existingValue is ignored, so the method returns null, a newly boxed enum value,
    /// or throws.
    /// </summary>
    public override object ReadJson(JsonReader reader, Type t, object? existingValue, JsonSerializer serializer)
    {
        // JSON null is caught before the string read and comes back as null, which fits a
        // Currency? target. No string lookup is attempted for it.
        if (reader.TokenType == JsonToken.Null)
            return null;
        // From here on only the token's text matters. The switch below decides the result from
        // that string alone.
        var value = serializer.Deserialize<string>(reader);
        // A C# switch on a string uses ordinal, case-sensitive equality. "eur", " EUR" or "EUR "
        // therefore match no case and end at the throw below. Every label is unique, so the order
        // of the cases does not change any result.
        switch (value)
        {
            // Cases run in alphabetical order of their codes, which makes each one easy to check
            // against its partner in WriteJson. Worked example: the JSON string "AED" reaches this
            // case and returns Currency.Aed, boxed as object for the caller.
            case "AED":
                return Currency.Aed;
            case "AFN":
                return Currency.Afn;
            case "ALL":
                return Currency.All;
            case "AMD":
                return Currency.Amd;
            case "ANG":
                return Currency.Ang;
            case "AOA":
                return Currency.Aoa;
            case "ARS":
                return Currency.Ars;
            case "AUD":
                return Currency.Aud;
            case "AWG":
                return Currency.Awg;
            case "AZN":
                return Currency.Azn;
            case "BAM":
                return Currency.Bam;
            case "BBD":
                return Currency.Bbd;
            case "BDT":
                return Currency.Bdt;
            // Each case body is a single return, so control leaves the method as soon as a code
            // matches and never reaches the throw at the end.
            case "BGN":
                return Currency.Bgn;
            case "BHD":
                return Currency.Bhd;
            case "BIF":
                return Currency.Bif;
            case "BMD":
                return Currency.Bmd;
            case "BND":
                return Currency.Bnd;
            case "BOB":
                return Currency.Bob;
            // BOB and BOV are separate labels that lead to separate members. Reading one never
            // yields the other, and WriteJson writes each back under its own code.
            case "BOV":
                return Currency.Bov;
            case "BRL":
                return Currency.Brl;
            case "BSD":
                return Currency.Bsd;
            case "BTN":
                return Currency.Btn;
            case "BWP":
                return Currency.Bwp;
            case "BYN":
                return Currency.Byn;
            // BYN and BYR are both accepted, each mapping to its own member. WriteJson keeps them
            // apart as well, so data that holds either string keeps that exact string on a round
            // trip.
            case "BYR":
                return Currency.Byr;
            case "BZD":
                return Currency.Bzd;
            case "CAD":
                return Currency.Cad;
            case "CDF":
                return Currency.Cdf;
            // CHE, CHF and CHW differ by one letter. A swapped letter in a label or in a member
            // would still compile, so when editing, check each string against the member on the
            // next line and against the matching WriteJson case.
            case "CHE":
                return Currency.Che;
            case "CHF":
                return Currency.Chf;
            case "CHW":
                return Currency.Chw;
            // CLF and CLP, like COP and COU below, are paired labels that resolve to distinct
            // members, and each writes back its own string.
            case "CLF":
                return Currency.Clf;
            case "CLP":
                return Currency.Clp;
            // Unlike the three-character labels around it, this one is the two-character string
            // "CN". The match is exact, so only "CN" reaches Currency.Cn, and WriteJson emits "CN"
            // for that member. A longer string that merely starts with these letters matches
            // nothing and throws.
            case "CN":
                return Currency.Cn;
            case "COP":
                return Currency.Cop;
            case "COU":
                return Currency.Cou;
            case "CRC":
                return Currency.Crc;
            case "CUC":
                return Currency.Cuc;
            case "CUP":
                return Currency.Cup;
            case "CVE":
                return Currency.Cve;
            case "CZK":
                return Currency.Czk;
            case "DJF":
                return Currency.Djf;
            case "DKK":
                return Currency.Dkk;
            case "DOP":
                return Currency.Dop;
            case "DZD":
                return Currency.Dzd;
            case "EGP":
                return Currency.Egp;
            case "ERN":
                return Currency.Ern;
            case "ETB":
                return Currency.Etb;
            // Worked example: the JSON string "EUR" stops here and yields Currency.Eur. Passing
            // that value to WriteJson produces "EUR" again, which shows the round trip for a
            // listed code.
            case "EUR":
                return Currency.Eur;
            case "FJD":
                return Currency.Fjd;
            case "FKP":
                return Currency.Fkp;
            case "GBP":
                return Currency.Gbp;
            case "GEL":
                return Currency.Gel;
            case "GHS":
                return Currency.Ghs;
            case "GIP":
                return Currency.Gip;
            case "GMD":
                return Currency.Gmd;
            case "GNF":
                return Currency.Gnf;
            case "GTQ":
                return Currency.Gtq;
            case "GYD":
                return Currency.Gyd;
            case "HKD":
                return Currency.Hkd;
            case "HNL":
                return Currency.Hnl;
            // HRK is still an accepted label and maps to Currency.Hrk. Removing it would make any
            // stored data that holds "HRK" fail to read with the exception below.
            case "HRK":
                return Currency.Hrk;
            case "HTG":
                return Currency.Htg;
            case "HUF":
                return Currency.Huf;
            case "IDR":
                return Currency.Idr;
            case "ILS":
                return Currency.Ils;
            case "INR":
                return Currency.Inr;
            case "IQD":
                return Currency.Iqd;
            case "IRR":
                return Currency.Irr;
            case "ISK":
                return Currency.Isk;
            case "JMD":
                return Currency.Jmd;
            case "JOD":
                return Currency.Jod;
            case "JPY":
                return Currency.Jpy;
            case "KES":
                return Currency.Kes;
            case "KGS":
                return Currency.Kgs;
            case "KHR":
                return Currency.Khr;
            case "KMF":
                return Currency.Kmf;
            case "KPW":
                return Currency.Kpw;
            case "KRW":
                return Currency.Krw;
            case "KWD":
                return Currency.Kwd;
            case "KYD":
                return Currency.Kyd;
            case "KZT":
                return Currency.Kzt;
            case "LAK":
                return Currency.Lak;
            case "LBP":
                return Currency.Lbp;
            case "LKR":
                return Currency.Lkr;
            case "LRD":
                return Currency.Lrd;
            case "LSL":
                return Currency.Lsl;
            case "LYD":
                return Currency.Lyd;
            case "MAD":
                return Currency.Mad;
            case "MDL":
                return Currency.Mdl;
            case "MGA":
                return Currency.Mga;
            case "MKD":
                return Currency.Mkd;
            case "MMK":
                return Currency.Mmk;
            case "MNT":
                return Currency.Mnt;
            case "MOP":
                return Currency.Mop;
            // MRO, like STD and VEF further down, keeps its own case and member. Input that holds
            // these strings depends on these labels to deserialize.
            case "MRO":
                return Currency.Mro;
            case "MUR":
                return Currency.Mur;
            case "MVR":
                return Currency.Mvr;
            case "MWK":
                return Currency.Mwk;
            case "MXN":
                return Currency.Mxn;
            // MXN and MXV are distinct entries; each returns its own member and writes back
            // unchanged.
            case "MXV":
                return Currency.Mxv;
            case "MYR":
                return Currency.Myr;
            case "MZN":
                return Currency.Mzn;
            case "NAD":
                return Currency.Nad;
            case "NGN":
                return Currency.Ngn;
            case "NIO":
                return Currency.Nio;
            case "NOK":
                return Currency.Nok;
            case "NPR":
                return Currency.Npr;
            case "NZD":
                return Currency.Nzd;
            case "OMR":
                return Currency.Omr;
            case "PAB":
                return Currency.Pab;
            case "PEN":
                return Currency.Pen;
            case "PGK":
                return Currency.Pgk;
            case "PHP":
                return Currency.Php;
            case "PKR":
                return Currency.Pkr;
            case "PLN":
                return Currency.Pln;
            case "PYG":
                return Currency.Pyg;
            case "QAR":
                return Currency.Qar;
            case "RON":
                return Currency.Ron;
            case "RSD":
                return Currency.Rsd;
            case "RUB":
                return Currency.Rub;
            case "RWF":
                return Currency.Rwf;
            case "SAR":
                return Currency.Sar;
            case "SBD":
                return Currency.Sbd;
            case "SCR":
                return Currency.Scr;
            case "SDG":
                return Currency.Sdg;
            case "SEK":
                return Currency.Sek;
            case "SGD":
                return Currency.Sgd;
            case "SHP":
                return Currency.Shp;
            case "SLL":
                return Currency.Sll;
            case "SOS":
                return Currency.Sos;
            case "SRD":
                return Currency.Srd;
            case "SSP":
                return Currency.Ssp;
            case "STD":
                return Currency.Std;
            case "SVC":
                return Currency.Svc;
            case "SYP":
                return Currency.Syp;
            case "SZL":
                return Currency.Szl;
            case "THB":
                return Currency.Thb;
            case "TJS":
                return Currency.Tjs;
            case "TMT":
                return Currency.Tmt;
            case "TND":
                return Currency.Tnd;
            // The members Top and Try are ordinary identifiers built from the codes. Try compiles
            // as a member name because C# keywords are case-sensitive and only the lowercase try
            // is reserved.
            case "TOP":
                return Currency.Top;
            case "TRY":
                return Currency.Try;
            case "TTD":
                return Currency.Ttd;
            case "TWD":
                return Currency.Twd;
            case "TZS":
                return Currency.Tzs;
            case "UAH":
                return Currency.Uah;
            case "UGX":
                return Currency.Ugx;
            case "USD":
                return Currency.Usd;
            // UYI and UYU are two labels, two members and two written strings; neither is treated
            // as an alias of the other.
            case "UYI":
                return Currency.Uyi;
            case "UYU":
                return Currency.Uyu;
            case "UZS":
                return Currency.Uzs;
            case "VEF":
                return Currency.Vef;
            case "VND":
                return Currency.Vnd;
            case "VUV":
                return Currency.Vuv;
            case "WST":
                return Currency.Wst;
            // The X-prefixed codes XAF, XCD, XOF, XPF and XSU each have their own label and
            // member. Mapping one to another's member would silently change data on a round trip.
            case "XAF":
                return Currency.Xaf;
            case "XCD":
                return Currency.Xcd;
            case "XOF":
                return Currency.Xof;
            case "XPF":
                return Currency.Xpf;
            case "XSU":
                return Currency.Xsu;
            case "YER":
                return Currency.Yer;
            case "ZAR":
                return Currency.Zar;
            case "ZMW":
                return Currency.Zmw;
            // This is the last label. Any other string falls out of the switch, including an empty
            // string or a lowercase form of a listed code.
            case "ZWL":
                return Currency.Zwl;
        }
        // Unknown codes raise a plain System.Exception, not a JsonSerializationException, so a
        // caller that catches only Newtonsoft's exception types will not catch this one. The
        // message names the type but not the string that failed, so logging has to capture the
        // input separately.
        throw new Exception("Cannot unmarshal type Currency");
    }

    /// <summary>
    /// Writes the member as its string code through serializer.Serialize rather than straight to
    /// the writer, so the serializer's own handling of string values applies to the output.
    /// </summary>
    public override void WriteJson(JsonWriter writer, object? untypedValue, JsonSerializer serializer)
    {
        // Null reaches this method when a Currency? property has no value. It is written as JSON
        // null, mirroring the null branch in ReadJson.
        if (untypedValue == null)
        {
            serializer.Serialize(writer, null);
            return;
        }
        // A boxed Currency? that holds a value unboxes as a plain Currency, so this one cast
        // covers both types accepted by CanConvert. An object of any other type would throw
        // InvalidCastException here.
        var value = (Currency)untypedValue;
        // Each case writes exactly the string that its ReadJson partner accepts. For example,
        // Currency.Aed writes "AED", which ReadJson maps back to Currency.Aed.
        switch (value)
        {
            // The return after each Serialize call keeps a written value from reaching the throw
            // at the end. Replacing it with break would write the code and then throw anyway.
            case Currency.Aed:
                serializer.Serialize(writer, "AED");
                return;
            case Currency.Afn:
                serializer.Serialize(writer, "AFN");
                return;
            case Currency.All:
                serializer.Serialize(writer, "ALL");
                return;
            case Currency.Amd:
                serializer.Serialize(writer, "AMD");
                return;
            case Currency.Ang:
                serializer.Serialize(writer, "ANG");
                return;
            case Currency.Aoa:
                serializer.Serialize(writer, "AOA");
                return;
            case Currency.Ars:
                serializer.Serialize(writer, "ARS");
                return;
            case Currency.Aud:
                serializer.Serialize(writer, "AUD");
                return;
            case Currency.Awg:
                serializer.Serialize(writer, "AWG");
                return;
            case Currency.Azn:
                serializer.Serialize(writer, "AZN");
                return;
            case Currency.Bam:
                serializer.Serialize(writer, "BAM");
                return;
            case Currency.Bbd:
                serializer.Serialize(writer, "BBD");
                return;
            case Currency.Bdt:
                serializer.Serialize(writer, "BDT");
                return;
            case Currency.Bgn:
                serializer.Serialize(writer, "BGN");
                return;
            case Currency.Bhd:
                serializer.Serialize(writer, "BHD");
                return;
            case Currency.Bif:
                serializer.Serialize(writer, "BIF");
                return;
            case Currency.Bmd:
                serializer.Serialize(writer, "BMD");
                return;
            case Currency.Bnd:
                serializer.Serialize(writer, "BND");
                return;
            case Currency.Bob:
                serializer.Serialize(writer, "BOB");
                return;
            case Currency.Bov:
                serializer.Serialize(writer, "BOV");
                return;
            // The cases follow the same alphabetical order as ReadJson, so a member can be checked
            // against its read-side label at the same position in the other table.
            case Currency.Brl:
                serializer.Serialize(writer, "BRL");
                return;
            case Currency.Bsd:
                serializer.Serialize(writer, "BSD");
                return;
            case Currency.Btn:
                serializer.Serialize(writer, "BTN");
                return;
            case Currency.Bwp:
                serializer.Serialize(writer, "BWP");
                return;
            case Currency.Byn:
                serializer.Serialize(writer, "BYN");
                return;
            case Currency.Byr:
                serializer.Serialize(writer, "BYR");
                return;
            case Currency.Bzd:
                serializer.Serialize(writer, "BZD");
                return;
            case Currency.Cad:
                serializer.Serialize(writer, "CAD");
                return;
            case Currency.Cdf:
                serializer.Serialize(writer, "CDF");
                return;
            case Currency.Che:
                serializer.Serialize(writer, "CHE");
                return;
            case Currency.Chf:
                serializer.Serialize(writer, "CHF");
                return;
            case Currency.Chw:
                serializer.Serialize(writer, "CHW");
                return;
            case Currency.Clf:
                serializer.Serialize(writer, "CLF");
                return;
            case Currency.Clp:
                serializer.Serialize(writer, "CLP");
                return;
            // Writes the two-character "CN", the same string the read side matches, so Currency.Cn
            // completes a round trip.
            case Currency.Cn:
                serializer.Serialize(writer, "CN");
                return;
            case Currency.Cop:
                serializer.Serialize(writer, "COP");
                return;
            case Currency.Cou:
                serializer.Serialize(writer, "COU");
                return;
            case Currency.Crc:
                serializer.Serialize(writer, "CRC");
                return;
            case Currency.Cuc:
                serializer.Serialize(writer, "CUC");
                return;
            case Currency.Cup:
                serializer.Serialize(writer, "CUP");
                return;
            case Currency.Cve:
                serializer.Serialize(writer, "CVE");
                return;
            case Currency.Czk:
                serializer.Serialize(writer, "CZK");
                return;
            case Currency.Djf:
                serializer.Serialize(writer, "DJF");
                return;
            case Currency.Dkk:
                serializer.Serialize(writer, "DKK");
                return;
            case Currency.Dop:
                serializer.Serialize(writer, "DOP");
                return;
            case Currency.Dzd:
                serializer.Serialize(writer, "DZD");
                return;
            case Currency.Egp:
                serializer.Serialize(writer, "EGP");
                return;
            case Currency.Ern:
                serializer.Serialize(writer, "ERN");
                return;
            case Currency.Etb:
                serializer.Serialize(writer, "ETB");
                return;
            // Worked example: Currency.Eur is serialized as the JSON string "EUR" and nothing
            // else. Enum numbers never appear in the output, so the underlying enum values can
            // change without changing stored JSON.
            case Currency.Eur:
                serializer.Serialize(writer, "EUR");
                return;
            case Currency.Fjd:
                serializer.Serialize(writer, "FJD");
                return;
            case Currency.Fkp:
                serializer.Serialize(writer, "FKP");
                return;
            case Currency.Gbp:
                serializer.Serialize(writer, "GBP");
                return;
            case Currency.Gel:
                serializer.Serialize(writer, "GEL");
                return;
            case Currency.Ghs:
                serializer.Serialize(writer, "GHS");
                return;
            case Currency.Gip:
                serializer.Serialize(writer, "GIP");
                return;
            case Currency.Gmd:
                serializer.Serialize(writer, "GMD");
                return;
            case Currency.Gnf:
                serializer.Serialize(writer, "GNF");
                return;
            case Currency.Gtq:
                serializer.Serialize(writer, "GTQ");
                return;
            case Currency.Gyd:
                serializer.Serialize(writer, "GYD");
                return;
            case Currency.Hkd:
                serializer.Serialize(writer, "HKD");
                return;
            case Currency.Hnl:
                serializer.Serialize(writer, "HNL");
                return;
            case Currency.Hrk:
                serializer.Serialize(writer, "HRK");
                return;
            case Currency.Htg:
                serializer.Serialize(writer, "HTG");
                return;
            case Currency.Huf:
                serializer.Serialize(writer, "HUF");
                return;
            case Currency.Idr:
                serializer.Serialize(writer, "IDR");
                return;
            case Currency.Ils:
                serializer.Serialize(writer, "ILS");
                return;
            case Currency.Inr:
                serializer.Serialize(writer, "INR");
                return;
            case Currency.Iqd:
                serializer.Serialize(writer, "IQD");
                return;
            case Currency.Irr:
                serializer.Serialize(writer, "IRR");
                return;
            case Currency.Isk:
                serializer.Serialize(writer, "ISK");
                return;
            case Currency.Jmd:
                serializer.Serialize(writer, "JMD");
                return;
            case Currency.Jod:
                serializer.Serialize(writer, "JOD");
                return;
            case Currency.Jpy:
                serializer.Serialize(writer, "JPY");
                return;
            case Currency.Kes:
                serializer.Serialize(writer, "KES");
                return;
            case Currency.Kgs:
                serializer.Serialize(writer, "KGS");
                return;
            case Currency.Khr:
                serializer.Serialize(writer, "KHR");
                return;
            case Currency.Kmf:
                serializer.Serialize(writer, "KMF");
                return;
            case Currency.Kpw:
                serializer.Serialize(writer, "KPW");
                return;
            case Currency.Krw:
                serializer.Serialize(writer, "KRW");
                return;
            case Currency.Kwd:
                serializer.Serialize(writer, "KWD");
                return;
            case Currency.Kyd:
                serializer.Serialize(writer, "KYD");
                return;
            case Currency.Kzt:
                serializer.Serialize(writer, "KZT");
                return;
            case Currency.Lak:
                serializer.Serialize(writer, "LAK");
                return;
            case Currency.Lbp:
                serializer.Serialize(writer, "LBP");
                return;
            case Currency.Lkr:
                serializer.Serialize(writer, "LKR");
                return;
            case Currency.Lrd:
                serializer.Serialize(writer, "LRD");
                return;
            case Currency.Lsl:
                serializer.Serialize(writer, "LSL");
                return;
            case Currency.Lyd:
                serializer.Serialize(writer, "LYD");
                return;
            case Currency.Mad:
                serializer.Serialize(writer, "MAD");
                return;
            case Currency.Mdl:
                serializer.Serialize(writer, "MDL");
                return;
            case Currency.Mga:
                serializer.Serialize(writer, "MGA");
                return;
            case Currency.Mkd:
                serializer.Serialize(writer, "MKD");
                return;
            case Currency.Mmk:
                serializer.Serialize(writer, "MMK");
                return;
            case Currency.Mnt:
                serializer.Serialize(writer, "MNT");
                return;
            case Currency.Mop:
                serializer.Serialize(writer, "MOP");
                return;
            // Currency.Mro, like Currency.Std and Currency.Vef, keeps its written code, so values
            // read from such strings are written back with the same text.
            case Currency.Mro:
                serializer.Serialize(writer, "MRO");
                return;
            case Currency.Mur:
                serializer.Serialize(writer, "MUR");
                return;
            case Currency.Mvr:
                serializer.Serialize(writer, "MVR");
                return;
            case Currency.Mwk:
                serializer.Serialize(writer, "MWK");
                return;
            case Currency.Mxn:
                serializer.Serialize(writer, "MXN");
                return;
            case Currency.Mxv:
                serializer.Serialize(writer, "MXV");
                return;
            case Currency.Myr:
                serializer.Serialize(writer, "MYR");
                return;
            case Currency.Mzn:
                serializer.Serialize(writer, "MZN");
                return;
            case Currency.Nad:
                serializer.Serialize(writer, "NAD");
                return;
            case Currency.Ngn:
                serializer.Serialize(writer, "NGN");
                return;
            case Currency.Nio:
                serializer.Serialize(writer, "NIO");
                return;
            case Currency.Nok:
                serializer.Serialize(writer, "NOK");
                return;
            case Currency.Npr:
                serializer.Serialize(writer, "NPR");
                return;
            case Currency.Nzd:
                serializer.Serialize(writer, "NZD");
                return;
            case Currency.Omr:
                serializer.Serialize(writer, "OMR");
                return;
            case Currency.Pab:
                serializer.Serialize(writer, "PAB");
                return;
            case Currency.Pen:
                serializer.Serialize(writer, "PEN");
                return;
            case Currency.Pgk:
                serializer.Serialize(writer, "PGK");
                return;
            case Currency.Php:
                serializer.Serialize(writer, "PHP");
                return;
            case Currency.Pkr:
                serializer.Serialize(writer, "PKR");
                return;
            case Currency.Pln:
                serializer.Serialize(writer, "PLN");
                return;
            case Currency.Pyg:
                serializer.Serialize(writer, "PYG");
                return;
            case Currency.Qar:
                serializer.Serialize(writer, "QAR");
                return;
            case Currency.Ron:
                serializer.Serialize(writer, "RON");
                return;
            case Currency.Rsd:
                serializer.Serialize(writer, "RSD");
                return;
            case Currency.Rub:
                serializer.Serialize(writer, "RUB");
                return;
            case Currency.Rwf:
                serializer.Serialize(writer, "RWF");
                return;
            case Currency.Sar:
                serializer.Serialize(writer, "SAR");
                return;
            case Currency.Sbd:
                serializer.Serialize(writer, "SBD");
                return;
            case Currency.Scr:
                serializer.Serialize(writer, "SCR");
                return;
            case Currency.Sdg:
                serializer.Serialize(writer, "SDG");
                return;
            case Currency.Sek:
                serializer.Serialize(writer, "SEK");
                return;
            case Currency.Sgd:
                serializer.Serialize(writer, "SGD");
                return;
            case Currency.Shp:
                serializer.Serialize(writer, "SHP");
                return;
            case Currency.Sll:
                serializer.Serialize(writer, "SLL");
                return;
            case Currency.Sos:
                serializer.Serialize(writer, "SOS");
                return;
            case Currency.Srd:
                serializer.Serialize(writer, "SRD");
                return;
            case Currency.Ssp:
                serializer.Serialize(writer, "SSP");
                return;
            case Currency.Std:
                serializer.Serialize(writer, "STD");
                return;
            case Currency.Svc:
                serializer.Serialize(writer, "SVC");
                return;
            case Currency.Syp:
                serializer.Serialize(writer, "SYP");
                return;
            case Currency.Szl:
                serializer.Serialize(writer, "SZL");
                return;
            case Currency.Thb:
                serializer.Serialize(writer, "THB");
                return;
            case Currency.Tjs:
                serializer.Serialize(writer, "TJS");
                return;
            case Currency.Tmt:
                serializer.Serialize(writer, "TMT");
                return;
            case Currency.Tnd:
                serializer.Serialize(writer, "TND");
                return;
            // Currency.Top and Currency.Try write "TOP" and "TRY". Only the member names differ in
            // case from their codes; the emitted strings are all upper case, as the read side
            // expects.
            case Currency.Top:
                serializer.Serialize(writer, "TOP");
                return;
            case Currency.Try:
                serializer.Serialize(writer, "TRY");
                return;
            case Currency.Ttd:
                serializer.Serialize(writer, "TTD");
                return;
            case Currency.Twd:
                serializer.Serialize(writer, "TWD");
                return;
            case Currency.Tzs:
                serializer.Serialize(writer, "TZS");
                return;
            case Currency.Uah:
                serializer.Serialize(writer, "UAH");
                return;
            case Currency.Ugx:
                serializer.Serialize(writer, "UGX");
                return;
            case Currency.Usd:
                serializer.Serialize(writer, "USD");
                return;
            case Currency.Uyi:
                serializer.Serialize(writer, "UYI");
                return;
            case Currency.Uyu:
                serializer.Serialize(writer, "UYU");
                return;
            case Currency.Uzs:
                serializer.Serialize(writer, "UZS");
                return;
            case Currency.Vef:
                serializer.Serialize(writer, "VEF");
                return;
            case Currency.Vnd:
                serializer.Serialize(writer, "VND");
                return;
            case Currency.Vuv:
                serializer.Serialize(writer, "VUV");
                return;
            case Currency.Wst:
                serializer.Serialize(writer, "WST");
                return;
            case Currency.Xaf:
                serializer.Serialize(writer, "XAF");
                return;
            case Currency.Xcd:
                serializer.Serialize(writer, "XCD");
                return;
            case Currency.Xof:
                serializer.Serialize(writer, "XOF");
                return;
            case Currency.Xpf:
                serializer.Serialize(writer, "XPF");
                return;
            case Currency.Xsu:
                serializer.Serialize(writer, "XSU");
                return;
            case Currency.Yer:
                serializer.Serialize(writer, "YER");
                return;
            case Currency.Zar:
                serializer.Serialize(writer, "ZAR");
                return;
            case Currency.Zmw:
                serializer.Serialize(writer, "ZMW");
                return;
            // This is the last written case. Any Currency value without a case falls out of the
            // switch to the throw below.
            case Currency.Zwl:
                serializer.Serialize(writer, "ZWL");
                return;
        }
        // Reached for an enum value that has no case, such as an integer cast to Currency that
        // names no member. Nothing has been written for the value at this point, and a plain
        // Exception is raised instead of a Newtonsoft type.
        throw new Exception("Cannot marshal type Currency");
    }

    /// <summary>
    /// The converter has no instance fields, so this single static instance can be shared wherever
    /// a CurrencyConverter is needed instead of creating new ones.
    /// </summary>
    public static readonly CurrencyConverter Singleton = new CurrencyConverter();
}
