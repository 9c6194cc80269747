/*
 * Carries a certificate request as raw bytes in a request object.
 */
namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
	public class GenerateSecurityModuleLtRequest
	{
		public byte[] CertificateRequest { get; set; }
	}
}
