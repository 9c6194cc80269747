using NorleZo.Fiscalisation.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NorleZo.Fiscalisation.Implementation.Sweden
{
    /// <summary>
    /// Defines client configuration.
    /// </summary>
    public class ClientConfiguration : ConfigurationValidationBase, IFiscalImplementationConfiguration
    {
        /// <summary>
        /// Gets the fiscal country.
        /// </summary>
        /// <value>
        /// The fiscal country.
        /// </value>
        public FiscalCountry FiscalCountry => FiscalCountry.Sweden;

        /// <summary>
        /// Gets or sets a value indicating whether [cloud archive].
        /// </summary>
        /// <value>
        /// <c>true</c> if [cloud archive]; otherwise, <c>false</c>.
        /// </value>
        public bool CloudArchive { get; set; }

        /// <summary>
        /// Gets or sets the CCU.
        /// </summary>
        /// <value>
        /// The CCU.
        /// </value>
        public ControlUnitConfiguration CentralControlUnit { get; set; }

        #region IFiscalImplementationConfiguration interface

        /// <summary>
        /// Encrypts the specified unique client unique id.
        /// </summary>
        /// <param name="uniqueClientId">The unique client unique id.</param>
        public void Encrypt(Guid uniqueClientId)
        {
            //Nothing to do here.
        }

        /// <summary>
        /// Preserves the values.
        /// </summary>
        /// <param name="oldConfiguration">The old configuration.</param>
        public void PreserveValues(IFiscalImplementationConfiguration oldConfiguration)
        {
            //Nothing to do here.
        }

        /// <summary>
        /// Removes the sensitive data.
        /// </summary>
        public void RemoveSensitiveData()
        {
            // Provisioning credentials and the app package are removed only for the Axena central
            // control unit driver. Other drivers keep all their parameters.
            if (this.CentralControlUnit != null)
            {
                if (this.CentralControlUnit.ControlUnitDriver == ControlUnitDriver.AxenaCentralControlUnit)
                {
                    this.CentralControlUnit.ControlUnitParameter =
                        this.CentralControlUnit.ControlUnitParameter.Where(w => w.ParameterName != "CCUAppPackage")
                            .Where(w => w.ParameterName != "CCUProvPassword")
                            .Where(w => w.ParameterName != "CCUProvUser").ToList();
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Defines a control unit configuration.
    /// </summary>
    public class ControlUnitConfiguration
    {
        /// <summary>
        /// Gets or sets the control unit driver.
        /// </summary>
        /// <value>
        /// The control unit driver.
        /// </value>
        public ControlUnitDriver ControlUnitDriver { get; set; }

        /// <summary>
        /// Gets or sets the CCU parameter.
        /// </summary>
        /// <value>
        /// The CCU parameter.
        /// </value>
        public virtual List<Parameter> ControlUnitParameter { get; set; } = new List<Parameter>();
    }
}
