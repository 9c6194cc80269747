/*
 * Carries four certificates as PEM text: the security module and data root certificates, a data
 * signing certificate and an intermediate one.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
	public class GetPublicSecurityModuleCertificatsResponse
	{
		public string IekaSmRootCertificatePem { get; set; }
		public string IekaDataRootCertificatePem { get; set; }
		public string IekaDataSignCertificatePem { get; set; }
		public string IntermediateSmCertificatePem { get; set; }
	}
}
