/*
 * Describes the Danish fiscal configuration, which only carries two settable flags. PreserveValues
 * returns false for any old configuration, GetSecuredFields returns null, and the other interface
 * methods leave the instance unchanged.
 */
using System;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Implementation.Denmark
{
   public class ClientConfigurationDenmark : ConfigurationValidationBase, IFiscalImplementationConfiguration
   {
      public FiscalCountry FiscalCountry => FiscalCountry.Denmark;

      public bool CloudArchive { get; set; }

      public bool LastDocumentMustBeClosing { get; set; }

      /// <summary>
      /// The body is empty, so neither the client id nor any property is used or changed.
      /// </summary>
      public void Encrypt(Guid uniqueClientId)
      {
      }

      public bool PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
      {
         return false;
      }

      public void UpdateCloudConfiguration(Guid uniqueClientId, Common.ICloudConnector connector)
      {
      }

      public void RemoveSensitiveData()
      {
      }

      /// <summary>
      /// Returns null, so a caller that reads the secured fields must handle null for Denmark.
      /// </summary>
      public SecuredFields GetSecuredFields()
      {
         return null;
      }


   }
}
