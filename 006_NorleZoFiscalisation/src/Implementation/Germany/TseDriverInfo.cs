/*
 * Catalogue entry for one TSE driver: its driver kind, its UseGuid and Deprecated flags, and the
 * parameters it accepts, filled by TseDriverBase.
 */
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
    public class TseDriverInfo
    {
        public TseDriver TseDriver { get; set; }
        public bool UseGuid { get; set; }
        public List<ParameterInfo> Parameters { get; set; }
        public bool Deprecated { get; set; }
    }
}
