/*
 * Describes one TSE by driver, id and a named parameter list, which is serialized with a custom
 * JSON converter. GetTseParameter checks its arguments and then delegates the lookup to
 * TrustedFiscalModuleGermany. Equals compares driver, id and the parameters, ignoring parameter
 * order.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Configuration;
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Germany
{
	public class TseConfiguration : ConfigurationValidationBase, IEquatable<TseConfiguration>
	{
		/// <summary>
		/// TSE driver name to use for communicaton with the tse.
		/// </summary>
		[GermanFiscalisationRequired]
		public TseDriver TseDriver { get; set; }

		/// <summary>
		/// Tse id of configured secured element.
		/// </summary>
		public string TseId { get; set; }

		[Obsolete]
		public Guid? TseGuid { get; set; }

		[Obsolete]
		public bool UseTseGuid { get; set; }

		/// <summary>
		/// The list starts empty but can be set to null, which Equals handles.
		/// </summary>
		[JsonConverter(typeof(TseParameterJsonConverter))]
		public virtual List<Parameter> TseParameter { get; set; } = new List<Parameter>();

		public string GetTseParameter(Guid clientId, string parameterName, bool optional = false)
		{
			// An empty client id is rejected with ArgumentNullException, as is a null or empty
			// parameter name.
			if (clientId == Guid.Empty)
			{
				throw new ArgumentNullException(nameof(clientId));
			}

			if (string.IsNullOrEmpty(parameterName))
			{
				throw new ArgumentNullException(nameof(parameterName));
			}

			return TrustedFiscalModuleGermany.GetTseParameter(this, clientId, parameterName, optional);
		}

		/// <summary>
		/// The obsolete TseGuid and UseTseGuid are not compared.
		/// </summary>
		public bool Equals(TseConfiguration other)
		{
			if (other == null)
			{
				return false;
			}

			if (this.TseDriver != other.TseDriver)
			{
				return false;
			}

			if (this.TseId != other.TseId)
			{
				return false;
			}

			if (TseParameter != null && other.TseParameter == null)
			{
				return false;
			}

			if (TseParameter == null && other.TseParameter != null)
			{
				return false;
			}

			if (TseParameter != null)
			{
				// Counts must match and every item of this list must be found in the other through
				// Parameter's own equality, so [a, b] equals [b, a].
				if (TseParameter.Count != other.TseParameter.Count)
				{
					return false;
				}

				foreach (Parameter item in TseParameter)
				{
					if (!other.TseParameter.Contains(item))
					{
						return false;
					}
				}
			}

			return true;
		}
	}
}
