namespace NorleZo.Fiscalisation.Implementation.Greece.MyDataProvider.Primer.Model.Activation
{
    /// <summary>
    /// A subsidiary of a company activated at the provider; the code sets none of its fields.
    /// </summary>
    public class CompanyActivationSubsidiaries
    {
    }
}
