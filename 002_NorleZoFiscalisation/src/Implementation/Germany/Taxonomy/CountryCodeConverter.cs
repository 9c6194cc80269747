/*
 * Maps each CountryCode enum member to and from a JSON string holding a three-letter upper-case
 * code, as a Newtonsoft.Json converter. Newtonsoft.Json calls CanConvert to decide whether the
 * converter applies. It then calls ReadJson, which reads the token as a string and picks the
 * member through one large switch, or WriteJson, which runs a second switch in the other direction
 * and writes the code as a JSON string. Both methods pass JSON null through as null and throw when
 * a value has no case. Each switch holds 240 cases with the same code-to-member pairs, so a member
 * written by WriteJson reads back as the same member. The shared Singleton instance carries no
 * state between calls.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Taxonomy
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Holds no instance fields, so the result of every call depends only on its arguments.
    /// Newtonsoft.Json first asks CanConvert whether the converter applies to a type. For a type it
    /// accepts, it calls ReadJson when loading a value and WriteJson when saving one. Both
    /// directions are plain lookup tables with no parsing, trimming or normalising of the text.
    /// </summary>
    internal class CountryCodeConverter : JsonConverter
    {
        /// <summary>
        /// Accepts both the enum and its nullable form, so a property declared as CountryCode? gets
        /// the same string mapping as a plain CountryCode one. For example, typeof(CountryCode?) is
        /// typeof(Nullable&lt;CountryCode&gt;), which the second comparison matches. Any other
        /// type, including string, int or another enum, returns false, and the serializer then
        /// handles the value without this converter.
        /// </summary>
        public override bool CanConvert(Type t) => t == typeof(CountryCode) || t == typeof(CountryCode?);
        
        /// <summary>
        /// Expects the reader to sit on the value token, as Newtonsoft.Json arranges before calling
        /// a converter. The type argument t and existingValue are never read, so the result depends
        /// only on the token's text. Every match returns the enum member boxed as object, and the
        /// serializer assigns that object to the target.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type t, object existingValue, JsonSerializer serializer)
        {
            // JSON null is checked before any string conversion, so a literal null becomes a null
            // result instead of reaching the switch and the throw below. A CountryCode? target can
            // hold that null. A quoted "null" string is not a null token and falls through to the
            // switch like any other text.
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            // Reads the current token as a string and matches it against the case labels by exact,
            // case-sensitive comparison. For example, the text "DEU" matches the Deu case below,
            // while "deu", "Deu", " DEU" and the empty string match nothing and end at the throw
            // after the switch. Leading or trailing spaces are not removed before matching.
            switch (serializer.Deserialize<string>(reader))
            {
                // The cases run in alphabetical order of the code, and the matching WriteJson case
                // list follows the same order, which makes the two tables easy to compare line by
                // line. In each pair shown, the member name is the code with its last two letters
                // in lower case, as "ABW" with Abw.
                case "ABW":
                    return CountryCode.Abw;
                case "AFG":
                    return CountryCode.Afg;
                case "AGO":
                    return CountryCode.Ago;
                case "AIA":
                    return CountryCode.Aia;
                case "ALA":
                    return CountryCode.Ala;
                case "ALB":
                    return CountryCode.Alb;
                case "AND":
                    return CountryCode.And;
                // Matching looks only at the text, so this code is accepted as long as the text is
                // exactly these three upper-case letters. No separate list of allowed codes is
                // consulted. If the case were removed here while WriteJson kept its case, values
                // of this member could still be written but would then fail to load.
                case "ANT":
                    return CountryCode.Ant;
                case "ARE":
                    return CountryCode.Are;
                case "ARG":
                    return CountryCode.Arg;
                case "ARM":
                    return CountryCode.Arm;
                case "ASM":
                    return CountryCode.Asm;
                case "ATA":
                    return CountryCode.Ata;
                case "ATF":
                    return CountryCode.Atf;
                case "ATG":
                    return CountryCode.Atg;
                case "AUS":
                    return CountryCode.Aus;
                case "AUT":
                    return CountryCode.Aut;
                case "AZE":
                    return CountryCode.Aze;
                // Example: for the JSON text {"c":"BEL"} on a CountryCode property, the reader
                // sits on the string token. Deserialize<string> yields "BEL", the case two lines
                // down returns CountryCode.Bel boxed as object, and the serializer unboxes it into
                // the property. The text "bel" would skip every case and reach the throw instead.
                case "BDI":
                    return CountryCode.Bdi;
                case "BEL":
                    return CountryCode.Bel;
                case "BEN":
                    return CountryCode.Ben;
                case "BFA":
                    return CountryCode.Bfa;
                case "BGD":
                    return CountryCode.Bgd;
                case "BGR":
                    return CountryCode.Bgr;
                case "BHR":
                    return CountryCode.Bhr;
                case "BHS":
                    return CountryCode.Bhs;
                case "BIH":
                    return CountryCode.Bih;
                case "BLR":
                    return CountryCode.Blr;
                case "BLZ":
                    return CountryCode.Blz;
                case "BMU":
                    return CountryCode.Bmu;
                case "BOL":
                    return CountryCode.Bol;
                case "BRA":
                    return CountryCode.Bra;
                case "BRB":
                    return CountryCode.Brb;
                case "BRN":
                    return CountryCode.Brn;
                case "BTN":
                    return CountryCode.Btn;
                case "BVT":
                    return CountryCode.Bvt;
                case "BWA":
                    return CountryCode.Bwa;
                // Each case ends in a return, so the first matching label ends the method. C#
                // allows no two identical string labels in one switch, so the same code text
                // cannot be added a second time with another member. That rule keeps the mapping
                // from text to member unambiguous.
                case "CAF":
                    return CountryCode.Caf;
                case "CAN":
                    return CountryCode.Can;
                case "CCK":
                    return CountryCode.Cck;
                case "CHE":
                    return CountryCode.Che;
                case "CHL":
                    return CountryCode.Chl;
                case "CHN":
                    return CountryCode.Chn;
                case "CIV":
                    return CountryCode.Civ;
                case "CMR":
                    return CountryCode.Cmr;
                case "COD":
                    return CountryCode.Cod;
                case "COG":
                    return CountryCode.Cog;
                case "COK":
                    return CountryCode.Cok;
                case "COL":
                    return CountryCode.Col;
                case "COM":
                    return CountryCode.Com;
                case "CPV":
                    return CountryCode.Cpv;
                case "CRI":
                    return CountryCode.Cri;
                case "CUB":
                    return CountryCode.Cub;
                case "CXR":
                    return CountryCode.Cxr;
                case "CYM":
                    return CountryCode.Cym;
                case "CYP":
                    return CountryCode.Cyp;
                case "CZE":
                    return CountryCode.Cze;
                // Example: the value "DEU" returns CountryCode.Deu. WriteJson's Deu case writes
                // "DEU" back, so a save-and-load cycle keeps the value unchanged. That round trip
                // relies on both case labels for this member using exactly the same three letters.
                case "DEU":
                    return CountryCode.Deu;
                case "DJI":
                    return CountryCode.Dji;
                case "DMA":
                    return CountryCode.Dma;
                case "DNK":
                    return CountryCode.Dnk;
                case "DOM":
                    return CountryCode.Dom;
                case "DZA":
                    return CountryCode.Dza;
                case "ECU":
                    return CountryCode.Ecu;
                case "EGY":
                    return CountryCode.Egy;
                case "ERI":
                    return CountryCode.Eri;
                case "ESH":
                    return CountryCode.Esh;
                case "ESP":
                    return CountryCode.Esp;
                case "EST":
                    return CountryCode.Est;
                case "ETH":
                    return CountryCode.Eth;
                // To add a code, add the enum member first, then a case here that returns it, and
                // a case in WriteJson that writes the same text. Without the case here, reading
                // that text throws "Cannot unmarshal type CountryCode". Without the WriteJson
                // case, saving the member throws "Cannot marshal type CountryCode".
                case "FIN":
                    return CountryCode.Fin;
                case "FJI":
                    return CountryCode.Fji;
                case "FLK":
                    return CountryCode.Flk;
                case "FRA":
                    return CountryCode.Fra;
                case "FRO":
                    return CountryCode.Fro;
                case "FSM":
                    return CountryCode.Fsm;
                // The returned object is the boxed enum value rather than the code string. Callers
                // reading the property therefore get a CountryCode member, and any integer value
                // behind it comes from the enum declaration, not from this converter. The JSON
                // text never carries that integer, only the three letters.
                case "GAB":
                    return CountryCode.Gab;
                case "GBR":
                    return CountryCode.Gbr;
                case "GEO":
                    return CountryCode.Geo;
                case "GHA":
                    return CountryCode.Gha;
                case "GIB":
                    return CountryCode.Gib;
                case "GIN":
                    return CountryCode.Gin;
                case "GLP":
                    return CountryCode.Glp;
                case "GMB":
                    return CountryCode.Gmb;
                case "GNB":
                    return CountryCode.Gnb;
                case "GNQ":
                    return CountryCode.Gnq;
                case "GRC":
                    return CountryCode.Grc;
                case "GRD":
                    return CountryCode.Grd;
                case "GRL":
                    return CountryCode.Grl;
                case "GTM":
                    return CountryCode.Gtm;
                case "GUF":
                    return CountryCode.Guf;
                case "GUM":
                    return CountryCode.Gum;
                case "GUY":
                    return CountryCode.Guy;
                // Codes are compared as whole strings, so "HK" or "HKGX" match nothing even though
                // they share letters with "HKG". There is no prefix or partial matching anywhere
                // in the switch. Only text exactly three characters long and equal to a label can
                // produce a member.
                case "HKG":
                    return CountryCode.Hkg;
                case "HMD":
                    return CountryCode.Hmd;
                case "HND":
                    return CountryCode.Hnd;
                case "HRV":
                    return CountryCode.Hrv;
                case "HTI":
                    return CountryCode.Hti;
                case "HUN":
                    return CountryCode.Hun;
                // Example: "IND" returns CountryCode.Ind and "IDN" returns CountryCode.Idn. The
                // two share the same letters in another order, so the letter order inside each
                // code label decides the result. Swapping two letters yields a different member,
                // or none at all, rather than an error about the format.
                case "IDN":
                    return CountryCode.Idn;
                case "IND":
                    return CountryCode.Ind;
                case "IOT":
                    return CountryCode.Iot;
                case "IRL":
                    return CountryCode.Irl;
                case "IRN":
                    return CountryCode.Irn;
                case "IRQ":
                    return CountryCode.Irq;
                case "ISL":
                    return CountryCode.Isl;
                case "ISR":
                    return CountryCode.Isr;
                case "ITA":
                    return CountryCode.Ita;
                case "JAM":
                    return CountryCode.Jam;
                case "JOR":
                    return CountryCode.Jor;
                case "JPN":
                    return CountryCode.Jpn;
                // The switch holds no state and allocates nothing beyond boxing the returned
                // member. The same converter instance can therefore handle many reads in a row, or
                // reads from separate serializers, without one result affecting another.
                case "KAZ":
                    return CountryCode.Kaz;
                case "KEN":
                    return CountryCode.Ken;
                case "KGZ":
                    return CountryCode.Kgz;
                case "KHM":
                    return CountryCode.Khm;
                case "KIR":
                    return CountryCode.Kir;
                case "KNA":
                    return CountryCode.Kna;
                case "KOR":
                    return CountryCode.Kor;
                case "KWT":
                    return CountryCode.Kwt;
                // Example: "LUX" returns CountryCode.Lux. Reading {"c":"LUX "} with a trailing
                // space fails, because the space becomes part of the string that
                // Deserialize<string> hands to the switch and no label contains it.
                case "LAO":
                    return CountryCode.Lao;
                case "LBN":
                    return CountryCode.Lbn;
                case "LBR":
                    return CountryCode.Lbr;
                case "LBY":
                    return CountryCode.Lby;
                case "LCA":
                    return CountryCode.Lca;
                case "LIE":
                    return CountryCode.Lie;
                case "LKA":
                    return CountryCode.Lka;
                case "LSO":
                    return CountryCode.Lso;
                case "LTU":
                    return CountryCode.Ltu;
                case "LUX":
                    return CountryCode.Lux;
                case "LVA":
                    return CountryCode.Lva;
                // Labels starting with M make up the longest run of the switch. Inserting a new
                // code in its alphabetical place keeps this table and the WriteJson table
                // comparable by position. The order has no effect on which case matches, since
                // each label is distinct.
                case "MAC":
                    return CountryCode.Mac;
                case "MAR":
                    return CountryCode.Mar;
                case "MCO":
                    return CountryCode.Mco;
                case "MDA":
                    return CountryCode.Mda;
                case "MDG":
                    return CountryCode.Mdg;
                case "MDV":
                    return CountryCode.Mdv;
                case "MEX":
                    return CountryCode.Mex;
                case "MHL":
                    return CountryCode.Mhl;
                case "MKD":
                    return CountryCode.Mkd;
                case "MLI":
                    return CountryCode.Mli;
                case "MLT":
                    return CountryCode.Mlt;
                case "MMR":
                    return CountryCode.Mmr;
                case "MNG":
                    return CountryCode.Mng;
                case "MNP":
                    return CountryCode.Mnp;
                case "MOZ":
                    return CountryCode.Moz;
                case "MRT":
                    return CountryCode.Mrt;
                case "MSR":
                    return CountryCode.Msr;
                case "MTQ":
                    return CountryCode.Mtq;
                case "MUS":
                    return CountryCode.Mus;
                case "MWI":
                    return CountryCode.Mwi;
                case "MYS":
                    return CountryCode.Mys;
                case "MYT":
                    return CountryCode.Myt;
                // Example: "NLD" returns CountryCode.Nld. The enum member is chosen only by text,
                // so two JSON documents that spell the same code in different letter case load
                // differently: one gives Nld, the other throws.
                case "NAM":
                    return CountryCode.Nam;
                case "NCL":
                    return CountryCode.Ncl;
                case "NER":
                    return CountryCode.Ner;
                case "NFK":
                    return CountryCode.Nfk;
                case "NGA":
                    return CountryCode.Nga;
                case "NIC":
                    return CountryCode.Nic;
                case "NIU":
                    return CountryCode.Niu;
                case "NLD":
                    return CountryCode.Nld;
                case "NOR":
                    return CountryCode.Nor;
                case "NPL":
                    return CountryCode.Npl;
                case "NRU":
                    return CountryCode.Nru;
                case "NZL":
                    return CountryCode.Nzl;
                case "OMN":
                    return CountryCode.Omn;
                // Example: "PRT" returns CountryCode.Prt and "PRI" returns CountryCode.Pri. Codes
                // that differ only in their last letter are separate labels with separate members,
                // so the last letter must match as well as the first two.
                case "PAK":
                    return CountryCode.Pak;
                case "PAN":
                    return CountryCode.Pan;
                case "PCN":
                    return CountryCode.Pcn;
                case "PER":
                    return CountryCode.Per;
                case "PHL":
                    return CountryCode.Phl;
                case "PLW":
                    return CountryCode.Plw;
                case "PNG":
                    return CountryCode.Png;
                case "POL":
                    return CountryCode.Pol;
                case "PRI":
                    return CountryCode.Pri;
                case "PRK":
                    return CountryCode.Prk;
                case "PRT":
                    return CountryCode.Prt;
                case "PRY":
                    return CountryCode.Pry;
                case "PSE":
                    return CountryCode.Pse;
                case "PYF":
                    return CountryCode.Pyf;
                case "QAT":
                    return CountryCode.Qat;
                case "REU":
                    return CountryCode.Reu;
                case "ROU":
                    return CountryCode.Rou;
                case "RUS":
                    return CountryCode.Rus;
                case "RWA":
                    return CountryCode.Rwa;
                // Example: "SWE" returns CountryCode.Swe, while "SWZ" returns CountryCode.Swz. A
                // value that should round-trip must use the same label in ReadJson and WriteJson,
                // since each member here is paired with exactly one label.
                case "SAU":
                    return CountryCode.Sau;
                case "SCG":
                    return CountryCode.Scg;
                case "SDN":
                    return CountryCode.Sdn;
                case "SEN":
                    return CountryCode.Sen;
                case "SGP":
                    return CountryCode.Sgp;
                case "SGS":
                    return CountryCode.Sgs;
                case "SHN":
                    return CountryCode.Shn;
                case "SJM":
                    return CountryCode.Sjm;
                case "SLB":
                    return CountryCode.Slb;
                case "SLE":
                    return CountryCode.Sle;
                case "SLV":
                    return CountryCode.Slv;
                case "SMR":
                    return CountryCode.Smr;
                case "SOM":
                    return CountryCode.Som;
                case "SPM":
                    return CountryCode.Spm;
                case "STP":
                    return CountryCode.Stp;
                case "SUR":
                    return CountryCode.Sur;
                case "SVK":
                    return CountryCode.Svk;
                case "SVN":
                    return CountryCode.Svn;
                case "SWE":
                    return CountryCode.Swe;
                case "SWZ":
                    return CountryCode.Swz;
                case "SYC":
                    return CountryCode.Syc;
                case "SYR":
                    return CountryCode.Syr;
                // Example: "TUR" returns CountryCode.Tur. A JSON number such as 42 in this
                // position does not select a member by integer value; only the text produced by
                // Deserialize<string> is compared against these labels.
                case "TCA":
                    return CountryCode.Tca;
                case "TCD":
                    return CountryCode.Tcd;
                case "TGO":
                    return CountryCode.Tgo;
                case "THA":
                    return CountryCode.Tha;
                case "TJK":
                    return CountryCode.Tjk;
                case "TKL":
                    return CountryCode.Tkl;
                case "TKM":
                    return CountryCode.Tkm;
                case "TLS":
                    return CountryCode.Tls;
                case "TON":
                    return CountryCode.Ton;
                case "TTO":
                    return CountryCode.Tto;
                case "TUN":
                    return CountryCode.Tun;
                case "TUR":
                    return CountryCode.Tur;
                case "TUV":
                    return CountryCode.Tuv;
                case "TWN":
                    return CountryCode.Twn;
                case "TZA":
                    return CountryCode.Tza;
                // Example: "USA" returns CountryCode.Usa. Like every other case, it returns at
                // once, so no later label is compared once a match is found.
                case "UGA":
                    return CountryCode.Uga;
                case "UKR":
                    return CountryCode.Ukr;
                case "UMI":
                    return CountryCode.Umi;
                case "URY":
                    return CountryCode.Ury;
                case "USA":
                    return CountryCode.Usa;
                case "UZB":
                    return CountryCode.Uzb;
                case "VAT":
                    return CountryCode.Vat;
                case "VCT":
                    return CountryCode.Vct;
                case "VEN":
                    return CountryCode.Ven;
                case "VGB":
                    return CountryCode.Vgb;
                case "VIR":
                    return CountryCode.Vir;
                case "VNM":
                    return CountryCode.Vnm;
                case "VUT":
                    return CountryCode.Vut;
                // The last few cases run through W, Y and Z. Their members are written back by the
                // final cases of WriteJson with the same three letters.
                case "WLF":
                    return CountryCode.Wlf;
                case "WSM":
                    return CountryCode.Wsm;
                case "YEM":
                    return CountryCode.Yem;
                case "ZAF":
                    return CountryCode.Zaf;
                case "ZMB":
                    return CountryCode.Zmb;
                // The final case of the table; a string that reaches past it without a match drops
                // out of the switch to the throw below.
                case "ZWE":
                    return CountryCode.Zwe;
            }
            // Reached by any string that matches no label, including the empty string and any code
            // in other letter case. The message is a fixed text, so the unmatched value is not
            // part of it. The exception leaves ReadJson, and the serializer then handles it while
            // loading the surrounding object.
            throw new Exception("Cannot unmarshal type CountryCode");
        }

        /// <summary>
        /// Receives the value as object, either null or a boxed CountryCode. It writes exactly one
        /// JSON token: null, or a string from the switch below. The serializer argument is used to
        /// write that token, and no other serializer settings are read by the method.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object untypedValue, JsonSerializer serializer)
        {
            // Handled before the cast below, because unboxing a null reference to CountryCode
            // would throw. A CountryCode? property holding no value arrives here as null, so it is
            // written as JSON null and later reads back as null through ReadJson's null check.
            if (untypedValue == null)
            {
                serializer.Serialize(writer, null);
                return;
            }
            // Unboxes to the enum. A CountryCode? property with a value arrives here already boxed
            // as a plain CountryCode, since boxing a nullable with a value boxes its underlying
            // value. The same cast therefore serves both types that CanConvert accepts.
            var value = (CountryCode)untypedValue;
            // Matches the enum value against its named members. A value with no named member, such
            // as one made by casting an integer that no member carries, matches no case and
            // reaches the throw at the end of the method.
            switch (value)
            {
                // Each case writes the code as a JSON string and returns at once, so exactly one
                // value is written per call. The string here must equal the ReadJson label that
                // returns the same member, or the round trip for this member breaks.
                case CountryCode.Abw:
                    serializer.Serialize(writer, "ABW");
                    return;
                case CountryCode.Afg:
                    serializer.Serialize(writer, "AFG");
                    return;
                case CountryCode.Ago:
                    serializer.Serialize(writer, "AGO");
                    return;
                case CountryCode.Aia:
                    serializer.Serialize(writer, "AIA");
                    return;
                case CountryCode.Ala:
                    serializer.Serialize(writer, "ALA");
                    return;
                case CountryCode.Alb:
                    serializer.Serialize(writer, "ALB");
                    return;
                case CountryCode.And:
                    serializer.Serialize(writer, "AND");
                    return;
                case CountryCode.Ant:
                    serializer.Serialize(writer, "ANT");
                    return;
                case CountryCode.Are:
                    serializer.Serialize(writer, "ARE");
                    return;
                case CountryCode.Arg:
                    serializer.Serialize(writer, "ARG");
                    return;
                case CountryCode.Arm:
                    serializer.Serialize(writer, "ARM");
                    return;
                case CountryCode.Asm:
                    serializer.Serialize(writer, "ASM");
                    return;
                case CountryCode.Ata:
                    serializer.Serialize(writer, "ATA");
                    return;
                case CountryCode.Atf:
                    serializer.Serialize(writer, "ATF");
                    return;
                case CountryCode.Atg:
                    serializer.Serialize(writer, "ATG");
                    return;
                case CountryCode.Aus:
                    serializer.Serialize(writer, "AUS");
                    return;
                case CountryCode.Aut:
                    serializer.Serialize(writer, "AUT");
                    return;
                case CountryCode.Aze:
                    serializer.Serialize(writer, "AZE");
                    return;
                // Example: CountryCode.Bdi passed as untypedValue is not null, unboxes at the
                // cast, matches here, and writes the quoted text "BDI". The return then ends the
                // method before the throw.
                case CountryCode.Bdi:
                    serializer.Serialize(writer, "BDI");
                    return;
                case CountryCode.Bel:
                    serializer.Serialize(writer, "BEL");
                    return;
                case CountryCode.Ben:
                    serializer.Serialize(writer, "BEN");
                    return;
                case CountryCode.Bfa:
                    serializer.Serialize(writer, "BFA");
                    return;
                case CountryCode.Bgd:
                    serializer.Serialize(writer, "BGD");
                    return;
                case CountryCode.Bgr:
                    serializer.Serialize(writer, "BGR");
                    return;
                case CountryCode.Bhr:
                    serializer.Serialize(writer, "BHR");
                    return;
                case CountryCode.Bhs:
                    serializer.Serialize(writer, "BHS");
                    return;
                case CountryCode.Bih:
                    serializer.Serialize(writer, "BIH");
                    return;
                case CountryCode.Blr:
                    serializer.Serialize(writer, "BLR");
                    return;
                case CountryCode.Blz:
                    serializer.Serialize(writer, "BLZ");
                    return;
                case CountryCode.Bmu:
                    serializer.Serialize(writer, "BMU");
                    return;
                case CountryCode.Bol:
                    serializer.Serialize(writer, "BOL");
                    return;
                case CountryCode.Bra:
                    serializer.Serialize(writer, "BRA");
                    return;
                case CountryCode.Brb:
                    serializer.Serialize(writer, "BRB");
                    return;
                case CountryCode.Brn:
                    serializer.Serialize(writer, "BRN");
                    return;
                case CountryCode.Btn:
                    serializer.Serialize(writer, "BTN");
                    return;
                case CountryCode.Bvt:
                    serializer.Serialize(writer, "BVT");
                    return;
                case CountryCode.Bwa:
                    serializer.Serialize(writer, "BWA");
                    return;
                // C# allows each enum member only once as a case label in this switch, so no
                // member can be written with two different codes. Two members that share one
                // integer value would still count as the same label, which C# rejects as a
                // duplicate.
                case CountryCode.Caf:
                    serializer.Serialize(writer, "CAF");
                    return;
                case CountryCode.Can:
                    serializer.Serialize(writer, "CAN");
                    return;
                case CountryCode.Cck:
                    serializer.Serialize(writer, "CCK");
                    return;
                case CountryCode.Che:
                    serializer.Serialize(writer, "CHE");
                    return;
                case CountryCode.Chl:
                    serializer.Serialize(writer, "CHL");
                    return;
                case CountryCode.Chn:
                    serializer.Serialize(writer, "CHN");
                    return;
                case CountryCode.Civ:
                    serializer.Serialize(writer, "CIV");
                    return;
                case CountryCode.Cmr:
                    serializer.Serialize(writer, "CMR");
                    return;
                case CountryCode.Cod:
                    serializer.Serialize(writer, "COD");
                    return;
                case CountryCode.Cog:
                    serializer.Serialize(writer, "COG");
                    return;
                case CountryCode.Cok:
                    serializer.Serialize(writer, "COK");
                    return;
                case CountryCode.Col:
                    serializer.Serialize(writer, "COL");
                    return;
                case CountryCode.Com:
                    serializer.Serialize(writer, "COM");
                    return;
                case CountryCode.Cpv:
                    serializer.Serialize(writer, "CPV");
                    return;
                case CountryCode.Cri:
                    serializer.Serialize(writer, "CRI");
                    return;
                case CountryCode.Cub:
                    serializer.Serialize(writer, "CUB");
                    return;
                case CountryCode.Cxr:
                    serializer.Serialize(writer, "CXR");
                    return;
                case CountryCode.Cym:
                    serializer.Serialize(writer, "CYM");
                    return;
                case CountryCode.Cyp:
                    serializer.Serialize(writer, "CYP");
                    return;
                case CountryCode.Cze:
                    serializer.Serialize(writer, "CZE");
                    return;
                // Example: CountryCode.Deu writes "DEU". Reading that text back through ReadJson's
                // "DEU" case returns CountryCode.Deu, so saving and then loading leaves the value
                // unchanged.
                case CountryCode.Deu:
                    serializer.Serialize(writer, "DEU");
                    return;
                case CountryCode.Dji:
                    serializer.Serialize(writer, "DJI");
                    return;
                case CountryCode.Dma:
                    serializer.Serialize(writer, "DMA");
                    return;
                case CountryCode.Dnk:
                    serializer.Serialize(writer, "DNK");
                    return;
                case CountryCode.Dom:
                    serializer.Serialize(writer, "DOM");
                    return;
                case CountryCode.Dza:
                    serializer.Serialize(writer, "DZA");
                    return;
                case CountryCode.Ecu:
                    serializer.Serialize(writer, "ECU");
                    return;
                case CountryCode.Egy:
                    serializer.Serialize(writer, "EGY");
                    return;
                case CountryCode.Eri:
                    serializer.Serialize(writer, "ERI");
                    return;
                case CountryCode.Esh:
                    serializer.Serialize(writer, "ESH");
                    return;
                case CountryCode.Esp:
                    serializer.Serialize(writer, "ESP");
                    return;
                case CountryCode.Est:
                    serializer.Serialize(writer, "EST");
                    return;
                case CountryCode.Eth:
                    serializer.Serialize(writer, "ETH");
                    return;
                case CountryCode.Fin:
                    serializer.Serialize(writer, "FIN");
                    return;
                case CountryCode.Fji:
                    serializer.Serialize(writer, "FJI");
                    return;
                case CountryCode.Flk:
                    serializer.Serialize(writer, "FLK");
                    return;
                case CountryCode.Fra:
                    serializer.Serialize(writer, "FRA");
                    return;
                case CountryCode.Fro:
                    serializer.Serialize(writer, "FRO");
                    return;
                case CountryCode.Fsm:
                    serializer.Serialize(writer, "FSM");
                    return;
                // The letters written here are all upper case. ReadJson compares text
                // case-sensitively, so the case used here must stay in step with ReadJson's labels
                // for output to load again.
                case CountryCode.Gab:
                    serializer.Serialize(writer, "GAB");
                    return;
                case CountryCode.Gbr:
                    serializer.Serialize(writer, "GBR");
                    return;
                case CountryCode.Geo:
                    serializer.Serialize(writer, "GEO");
                    return;
                case CountryCode.Gha:
                    serializer.Serialize(writer, "GHA");
                    return;
                case CountryCode.Gib:
                    serializer.Serialize(writer, "GIB");
                    return;
                case CountryCode.Gin:
                    serializer.Serialize(writer, "GIN");
                    return;
                case CountryCode.Glp:
                    serializer.Serialize(writer, "GLP");
                    return;
                case CountryCode.Gmb:
                    serializer.Serialize(writer, "GMB");
                    return;
                case CountryCode.Gnb:
                    serializer.Serialize(writer, "GNB");
                    return;
                case CountryCode.Gnq:
                    serializer.Serialize(writer, "GNQ");
                    return;
                case CountryCode.Grc:
                    serializer.Serialize(writer, "GRC");
                    return;
                case CountryCode.Grd:
                    serializer.Serialize(writer, "GRD");
                    return;
                case CountryCode.Grl:
                    serializer.Serialize(writer, "GRL");
                    return;
                case CountryCode.Gtm:
                    serializer.Serialize(writer, "GTM");
                    return;
                case CountryCode.Guf:
                    serializer.Serialize(writer, "GUF");
                    return;
                case CountryCode.Gum:
                    serializer.Serialize(writer, "GUM");
                    return;
                case CountryCode.Guy:
                    serializer.Serialize(writer, "GUY");
                    return;
                case CountryCode.Hkg:
                    serializer.Serialize(writer, "HKG");
                    return;
                case CountryCode.Hmd:
                    serializer.Serialize(writer, "HMD");
                    return;
                case CountryCode.Hnd:
                    serializer.Serialize(writer, "HND");
                    return;
                case CountryCode.Hrv:
                    serializer.Serialize(writer, "HRV");
                    return;
                case CountryCode.Hti:
                    serializer.Serialize(writer, "HTI");
                    return;
                case CountryCode.Hun:
                    serializer.Serialize(writer, "HUN");
                    return;
                // Example: CountryCode.Ind writes "IND" and CountryCode.Idn writes "IDN". The two
                // members are separate labels, so a mix-up in letter order between this table and
                // ReadJson would send a value back as the other member.
                case CountryCode.Idn:
                    serializer.Serialize(writer, "IDN");
                    return;
                case CountryCode.Ind:
                    serializer.Serialize(writer, "IND");
                    return;
                case CountryCode.Iot:
                    serializer.Serialize(writer, "IOT");
                    return;
                case CountryCode.Irl:
                    serializer.Serialize(writer, "IRL");
                    return;
                case CountryCode.Irn:
                    serializer.Serialize(writer, "IRN");
                    return;
                case CountryCode.Irq:
                    serializer.Serialize(writer, "IRQ");
                    return;
                case CountryCode.Isl:
                    serializer.Serialize(writer, "ISL");
                    return;
                case CountryCode.Isr:
                    serializer.Serialize(writer, "ISR");
                    return;
                case CountryCode.Ita:
                    serializer.Serialize(writer, "ITA");
                    return;
                case CountryCode.Jam:
                    serializer.Serialize(writer, "JAM");
                    return;
                case CountryCode.Jor:
                    serializer.Serialize(writer, "JOR");
                    return;
                case CountryCode.Jpn:
                    serializer.Serialize(writer, "JPN");
                    return;
                case CountryCode.Kaz:
                    serializer.Serialize(writer, "KAZ");
                    return;
                case CountryCode.Ken:
                    serializer.Serialize(writer, "KEN");
                    return;
                case CountryCode.Kgz:
                    serializer.Serialize(writer, "KGZ");
                    return;
                case CountryCode.Khm:
                    serializer.Serialize(writer, "KHM");
                    return;
                case CountryCode.Kir:
                    serializer.Serialize(writer, "KIR");
                    return;
                case CountryCode.Kna:
                    serializer.Serialize(writer, "KNA");
                    return;
                case CountryCode.Kor:
                    serializer.Serialize(writer, "KOR");
                    return;
                case CountryCode.Kwt:
                    serializer.Serialize(writer, "KWT");
                    return;
                // The written string goes through serializer.Serialize rather than directly to the
                // writer. The serializer then emits it as an ordinary JSON string token, with
                // quotes, in the position the writer is currently at.
                case CountryCode.Lao:
                    serializer.Serialize(writer, "LAO");
                    return;
                case CountryCode.Lbn:
                    serializer.Serialize(writer, "LBN");
                    return;
                case CountryCode.Lbr:
                    serializer.Serialize(writer, "LBR");
                    return;
                case CountryCode.Lby:
                    serializer.Serialize(writer, "LBY");
                    return;
                case CountryCode.Lca:
                    serializer.Serialize(writer, "LCA");
                    return;
                case CountryCode.Lie:
                    serializer.Serialize(writer, "LIE");
                    return;
                case CountryCode.Lka:
                    serializer.Serialize(writer, "LKA");
                    return;
                case CountryCode.Lso:
                    serializer.Serialize(writer, "LSO");
                    return;
                case CountryCode.Ltu:
                    serializer.Serialize(writer, "LTU");
                    return;
                case CountryCode.Lux:
                    serializer.Serialize(writer, "LUX");
                    return;
                case CountryCode.Lva:
                    serializer.Serialize(writer, "LVA");
                    return;
                case CountryCode.Mac:
                    serializer.Serialize(writer, "MAC");
                    return;
                case CountryCode.Mar:
                    serializer.Serialize(writer, "MAR");
                    return;
                case CountryCode.Mco:
                    serializer.Serialize(writer, "MCO");
                    return;
                case CountryCode.Mda:
                    serializer.Serialize(writer, "MDA");
                    return;
                case CountryCode.Mdg:
                    serializer.Serialize(writer, "MDG");
                    return;
                case CountryCode.Mdv:
                    serializer.Serialize(writer, "MDV");
                    return;
                case CountryCode.Mex:
                    serializer.Serialize(writer, "MEX");
                    return;
                case CountryCode.Mhl:
                    serializer.Serialize(writer, "MHL");
                    return;
                case CountryCode.Mkd:
                    serializer.Serialize(writer, "MKD");
                    return;
                case CountryCode.Mli:
                    serializer.Serialize(writer, "MLI");
                    return;
                case CountryCode.Mlt:
                    serializer.Serialize(writer, "MLT");
                    return;
                // The cases under M mirror the M run in ReadJson one for one in the same order.
                // Adding a code means adding a line pair here and a case there at the same
                // alphabetical place.
                case CountryCode.Mmr:
                    serializer.Serialize(writer, "MMR");
                    return;
                case CountryCode.Mng:
                    serializer.Serialize(writer, "MNG");
                    return;
                case CountryCode.Mnp:
                    serializer.Serialize(writer, "MNP");
                    return;
                case CountryCode.Moz:
                    serializer.Serialize(writer, "MOZ");
                    return;
                case CountryCode.Mrt:
                    serializer.Serialize(writer, "MRT");
                    return;
                case CountryCode.Msr:
                    serializer.Serialize(writer, "MSR");
                    return;
                case CountryCode.Mtq:
                    serializer.Serialize(writer, "MTQ");
                    return;
                case CountryCode.Mus:
                    serializer.Serialize(writer, "MUS");
                    return;
                case CountryCode.Mwi:
                    serializer.Serialize(writer, "MWI");
                    return;
                case CountryCode.Mys:
                    serializer.Serialize(writer, "MYS");
                    return;
                case CountryCode.Myt:
                    serializer.Serialize(writer, "MYT");
                    return;
                case CountryCode.Nam:
                    serializer.Serialize(writer, "NAM");
                    return;
                case CountryCode.Ncl:
                    serializer.Serialize(writer, "NCL");
                    return;
                case CountryCode.Ner:
                    serializer.Serialize(writer, "NER");
                    return;
                case CountryCode.Nfk:
                    serializer.Serialize(writer, "NFK");
                    return;
                case CountryCode.Nga:
                    serializer.Serialize(writer, "NGA");
                    return;
                case CountryCode.Nic:
                    serializer.Serialize(writer, "NIC");
                    return;
                case CountryCode.Niu:
                    serializer.Serialize(writer, "NIU");
                    return;
                case CountryCode.Nld:
                    serializer.Serialize(writer, "NLD");
                    return;
                case CountryCode.Nor:
                    serializer.Serialize(writer, "NOR");
                    return;
                case CountryCode.Npl:
                    serializer.Serialize(writer, "NPL");
                    return;
                case CountryCode.Nru:
                    serializer.Serialize(writer, "NRU");
                    return;
                case CountryCode.Nzl:
                    serializer.Serialize(writer, "NZL");
                    return;
                case CountryCode.Omn:
                    serializer.Serialize(writer, "OMN");
                    return;
                // Example: CountryCode.Pak writes "PAK". If this case were missing, a Pak value
                // would reach the throw at the end of the method, and saving any object that holds
                // it would fail.
                case CountryCode.Pak:
                    serializer.Serialize(writer, "PAK");
                    return;
                case CountryCode.Pan:
                    serializer.Serialize(writer, "PAN");
                    return;
                case CountryCode.Pcn:
                    serializer.Serialize(writer, "PCN");
                    return;
                case CountryCode.Per:
                    serializer.Serialize(writer, "PER");
                    return;
                case CountryCode.Phl:
                    serializer.Serialize(writer, "PHL");
                    return;
                case CountryCode.Plw:
                    serializer.Serialize(writer, "PLW");
                    return;
                case CountryCode.Png:
                    serializer.Serialize(writer, "PNG");
                    return;
                case CountryCode.Pol:
                    serializer.Serialize(writer, "POL");
                    return;
                case CountryCode.Pri:
                    serializer.Serialize(writer, "PRI");
                    return;
                case CountryCode.Prk:
                    serializer.Serialize(writer, "PRK");
                    return;
                case CountryCode.Prt:
                    serializer.Serialize(writer, "PRT");
                    return;
                case CountryCode.Pry:
                    serializer.Serialize(writer, "PRY");
                    return;
                case CountryCode.Pse:
                    serializer.Serialize(writer, "PSE");
                    return;
                case CountryCode.Pyf:
                    serializer.Serialize(writer, "PYF");
                    return;
                case CountryCode.Qat:
                    serializer.Serialize(writer, "QAT");
                    return;
                case CountryCode.Reu:
                    serializer.Serialize(writer, "REU");
                    return;
                case CountryCode.Rou:
                    serializer.Serialize(writer, "ROU");
                    return;
                case CountryCode.Rus:
                    serializer.Serialize(writer, "RUS");
                    return;
                case CountryCode.Rwa:
                    serializer.Serialize(writer, "RWA");
                    return;
                // Example: CountryCode.Sau writes "SAU". The method never writes the enum's
                // integer value, so the JSON output does not depend on how the enum members are
                // numbered.
                case CountryCode.Sau:
                    serializer.Serialize(writer, "SAU");
                    return;
                case CountryCode.Scg:
                    serializer.Serialize(writer, "SCG");
                    return;
                case CountryCode.Sdn:
                    serializer.Serialize(writer, "SDN");
                    return;
                case CountryCode.Sen:
                    serializer.Serialize(writer, "SEN");
                    return;
                case CountryCode.Sgp:
                    serializer.Serialize(writer, "SGP");
                    return;
                case CountryCode.Sgs:
                    serializer.Serialize(writer, "SGS");
                    return;
                case CountryCode.Shn:
                    serializer.Serialize(writer, "SHN");
                    return;
                case CountryCode.Sjm:
                    serializer.Serialize(writer, "SJM");
                    return;
                case CountryCode.Slb:
                    serializer.Serialize(writer, "SLB");
                    return;
                case CountryCode.Sle:
                    serializer.Serialize(writer, "SLE");
                    return;
                case CountryCode.Slv:
                    serializer.Serialize(writer, "SLV");
                    return;
                case CountryCode.Smr:
                    serializer.Serialize(writer, "SMR");
                    return;
                case CountryCode.Som:
                    serializer.Serialize(writer, "SOM");
                    return;
                case CountryCode.Spm:
                    serializer.Serialize(writer, "SPM");
                    return;
                case CountryCode.Stp:
                    serializer.Serialize(writer, "STP");
                    return;
                case CountryCode.Sur:
                    serializer.Serialize(writer, "SUR");
                    return;
                case CountryCode.Svk:
                    serializer.Serialize(writer, "SVK");
                    return;
                case CountryCode.Svn:
                    serializer.Serialize(writer, "SVN");
                    return;
                case CountryCode.Swe:
                    serializer.Serialize(writer, "SWE");
                    return;
                case CountryCode.Swz:
                    serializer.Serialize(writer, "SWZ");
                    return;
                case CountryCode.Syc:
                    serializer.Serialize(writer, "SYC");
                    return;
                case CountryCode.Syr:
                    serializer.Serialize(writer, "SYR");
                    return;
                // Example: CountryCode.Tur, further down, writes "TUR". Each case writes a fixed
                // literal and nothing is derived from the member name at run time, so renaming a
                // member does not change its JSON text.
                case CountryCode.Tca:
                    serializer.Serialize(writer, "TCA");
                    return;
                case CountryCode.Tcd:
                    serializer.Serialize(writer, "TCD");
                    return;
                case CountryCode.Tgo:
                    serializer.Serialize(writer, "TGO");
                    return;
                case CountryCode.Tha:
                    serializer.Serialize(writer, "THA");
                    return;
                case CountryCode.Tjk:
                    serializer.Serialize(writer, "TJK");
                    return;
                case CountryCode.Tkl:
                    serializer.Serialize(writer, "TKL");
                    return;
                case CountryCode.Tkm:
                    serializer.Serialize(writer, "TKM");
                    return;
                case CountryCode.Tls:
                    serializer.Serialize(writer, "TLS");
                    return;
                case CountryCode.Ton:
                    serializer.Serialize(writer, "TON");
                    return;
                case CountryCode.Tto:
                    serializer.Serialize(writer, "TTO");
                    return;
                case CountryCode.Tun:
                    serializer.Serialize(writer, "TUN");
                    return;
                case CountryCode.Tur:
                    serializer.Serialize(writer, "TUR");
                    return;
                case CountryCode.Tuv:
                    serializer.Serialize(writer, "TUV");
                    return;
                case CountryCode.Twn:
                    serializer.Serialize(writer, "TWN");
                    return;
                case CountryCode.Tza:
                    serializer.Serialize(writer, "TZA");
                    return;
                case CountryCode.Uga:
                    serializer.Serialize(writer, "UGA");
                    return;
                case CountryCode.Ukr:
                    serializer.Serialize(writer, "UKR");
                    return;
                case CountryCode.Umi:
                    serializer.Serialize(writer, "UMI");
                    return;
                case CountryCode.Ury:
                    serializer.Serialize(writer, "URY");
                    return;
                // Example: CountryCode.Usa writes "USA". ReadJson's "USA" label returns the same
                // member, which keeps the pair symmetric.
                case CountryCode.Usa:
                    serializer.Serialize(writer, "USA");
                    return;
                case CountryCode.Uzb:
                    serializer.Serialize(writer, "UZB");
                    return;
                case CountryCode.Vat:
                    serializer.Serialize(writer, "VAT");
                    return;
                case CountryCode.Vct:
                    serializer.Serialize(writer, "VCT");
                    return;
                case CountryCode.Ven:
                    serializer.Serialize(writer, "VEN");
                    return;
                case CountryCode.Vgb:
                    serializer.Serialize(writer, "VGB");
                    return;
                case CountryCode.Vir:
                    serializer.Serialize(writer, "VIR");
                    return;
                case CountryCode.Vnm:
                    serializer.Serialize(writer, "VNM");
                    return;
                case CountryCode.Vut:
                    serializer.Serialize(writer, "VUT");
                    return;
                // The last cases cover W, Y and Z, ending with Zwe. They match the last entries of
                // ReadJson's switch in the same order.
                case CountryCode.Wlf:
                    serializer.Serialize(writer, "WLF");
                    return;
                case CountryCode.Wsm:
                    serializer.Serialize(writer, "WSM");
                    return;
                case CountryCode.Yem:
                    serializer.Serialize(writer, "YEM");
                    return;
                case CountryCode.Zaf:
                    serializer.Serialize(writer, "ZAF");
                    return;
                case CountryCode.Zmb:
                    serializer.Serialize(writer, "ZMB");
                    return;
                case CountryCode.Zwe:
                    serializer.Serialize(writer, "ZWE");
                    return;
            }
            // Reached only by a non-null value that no case matched. The message is a fixed text
            // and does not name the value. The exception leaves WriteJson and stops the
            // surrounding serialization at this value.
            throw new Exception("Cannot marshal type CountryCode");
        }

        /// <summary>
        /// One shared instance, which works because the class has no fields and each call depends
        /// only on its arguments. Code that needs the converter can use this instance instead of
        /// creating a new one.
        /// </summary>
        public static readonly CountryCodeConverter Singleton = new CountryCodeConverter();
    }
}
