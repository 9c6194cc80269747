using System;
using NorleZo.Fiscalisation.Configuration;
#pragma warning disable 1591

namespace NorleZo.Fiscalisation.Implementation.Lithuania
{
    /// <summary>
    /// Terminal registration data for the Lithuanian tax authority. Properties marked
    /// LithuaniaFiscalisationRequired are the ones the country properties class validates as
    /// required.
    /// </summary>
    public class LithuaniaTerminalParameter : ConfigurationValidationBase, IEquatable<LithuaniaTerminalParameter>
    {
        /// <summary>
		/// Address id from ieka.lt.
		/// </summary>
		[LithuaniaFiscalisationRequired]
        public long? AddressId { get; set; }

		/// <summary>
		/// Serialnumber of cash register.
		/// </summary>
		[LithuaniaFiscalisationRequired]
        public string CashRegisterSeriesNo { get; set; }

		/// <summary>
		/// Hardware ID from ieka.lt.
		/// </summary>
		[LithuaniaFiscalisationRequired]
        public long? CashRegisterModelNo { get; set; }

		/// <summary>
		/// Certificated Employee ID from ieka.lt.
		/// </summary>
		[LithuaniaFiscalisationRequired]
        public long? CertifiedEmployeeId { get; set; }

		/// <summary>
		/// Serial number from USB stick.
		/// </summary>
		[LithuaniaFiscalisationRequired]
        public string SecurityModuleIdentificationNo { get; set; }

		/// <summary>
		/// Hardware version id from ieka.lt.
		/// </summary>
		[LithuaniaFiscalisationRequired]
        public long? SecurityModuleHardwareVersionId { get; set; }

		/// <summary>
		/// Software version id from ieka.lt.
		/// </summary>
		[LithuaniaFiscalisationRequired]
        public long? SecurityModuleSoftwareVersionId { get; set; }

		/// <summary>
		/// Hardware version id from ieka.lt.
		/// </summary>
		[LithuaniaFiscalisationRequired]
        public long? CashRegisterHardwareVersionId { get; set; }

		/// <summary>
		/// Software version id from ieka.lt.
		/// </summary>
		[LithuaniaFiscalisationRequired]
        public long? CashRegisterSoftwareVersionId { get; set; }

		/// <summary>
		/// Name of machine.
		/// </summary>
		[LithuaniaFiscalisationRequired]
        public string WorkingNameOfCashregister { get; set; }

		/// <summary>
		/// Address where the retaillocation from ieka
		/// </summary>
		
        public string CashRegisterAddressName { get; set; }

		/// <summary>
		/// LKS X
		/// </summary>		
		public int? LocationLksX { get; set; }

		/// <summary>
		/// LKS Y
		/// </summary>
		public int? LocationLksY { get; set; }

		/// <summary>
		/// Compares every property, the optional address name and LKS coordinates included. Strings
		/// are compared ordinally and case-sensitively. Nullable ids are equal when both are null.
		/// </summary>
		public bool Equals(LithuaniaTerminalParameter other)
		{
			// A null argument is never equal. A parameter compared with itself reaches the final
			// true.
			if (other == null)
			{
				return false;
			}

			if (AddressId != other.AddressId)
			{
				return false;
			}

			if (CashRegisterSeriesNo != other.CashRegisterSeriesNo)
			{
				return false;
			}

			if (CashRegisterModelNo != other.CashRegisterModelNo)
			{
				return false;
			}

			if (CertifiedEmployeeId != other.CertifiedEmployeeId)
			{
				return false;
			}

			if (SecurityModuleIdentificationNo != other.SecurityModuleIdentificationNo)
			{
				return false;
			}

			if (SecurityModuleHardwareVersionId != other.SecurityModuleHardwareVersionId)
			{
				return false;
			}

			if (SecurityModuleSoftwareVersionId != other.SecurityModuleSoftwareVersionId)
			{
				return false;
			}

			if (CashRegisterHardwareVersionId != other.CashRegisterHardwareVersionId)
			{
				return false;
			}

			if (CashRegisterSoftwareVersionId != other.CashRegisterSoftwareVersionId)
			{
				return false;
			}

			if (WorkingNameOfCashregister != other.WorkingNameOfCashregister)
			{
				return false;
			}

			if (CashRegisterAddressName != other.CashRegisterAddressName)
			{
				return false;
			}

			if (LocationLksX != other.LocationLksX)
			{
				return false;
			}

			if (LocationLksY != other.LocationLksY)
			{
				return false;
			}
			
			// Object.Equals and GetHashCode are not overridden, so hash-based collections and the
			// object-typed Equals still use reference identity.
			return true;
		}
	}
}
