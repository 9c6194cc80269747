/*
 * Carries one security module certificate returned as PEM text.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
	public class GenerateSecurityModuleLtResponse
	{
		public string SecurityModuleCertificatePem { get; set; }
	}
}
