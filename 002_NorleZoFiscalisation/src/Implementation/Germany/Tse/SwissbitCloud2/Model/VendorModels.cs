using System.Runtime.Serialization;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model
{
    // Request and response bodies of the device management, vendor and credit token calls of the
    // Swissbit Cloud 2 API. No code reads or fills their members, so none are modelled.

    /// <summary>ChangeTseRequest</summary>
    [DataContract(Name = "ChangeTseRequest")]
    public class ChangeTseRequest { }

    /// <summary>UpdateTransactionRequest</summary>
    [DataContract(Name = "UpdateTransactionRequest")]
    public class UpdateTransactionRequest { }

    /// <summary>CreateCreditTokenRequest</summary>
    [DataContract(Name = "CreateCreditTokenRequest")]
    public class CreateCreditTokenRequest { }

    /// <summary>CreateCreditTokenResponse</summary>
    [DataContract(Name = "CreateCreditTokenResponse")]
    public class CreateCreditTokenResponse { }

    /// <summary>CreateTseRequest</summary>
    [DataContract(Name = "CreateTseRequest")]
    public class CreateTseRequest { }

    /// <summary>CreateTseResponse</summary>
    [DataContract(Name = "CreateTseResponse")]
    public class CreateTseResponse { }

    /// <summary>QueryTseCreationStatusResponse</summary>
    [DataContract(Name = "QueryTseCreationStatusResponse")]
    public class QueryTseCreationStatusResponse { }

    /// <summary>CreditTokenInfo</summary>
    [DataContract(Name = "CreditTokenInfo")]
    public class CreditTokenInfo { }

    /// <summary>TseVendorItem</summary>
    [DataContract(Name = "TseVendorItem")]
    public class TseVendorItem { }

    /// <summary>TseUsageItem</summary>
    [DataContract(Name = "TseUsageItem")]
    public class TseUsageItem { }
}
