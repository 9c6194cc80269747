/*
 * Marks properties as required for Bulgaria, reusing RequiredAttribute validation; applicable to
 * properties only.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Bulgaria;

[AttributeUsage(AttributeTargets.Property)]
public class BulgarianFiscalisationRequiredAttribute : RequiredAttribute { }
