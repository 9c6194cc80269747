/*
 * Holds three-letter print-mode codes as string constants, visible only inside this assembly
 * through default internal access.
 */
namespace NorleZo.Fiscalisation.Implementation.Canada.Types;

class PrintMode
{
   public const string Annulation = "ANN";
   public const string Reproduction = "RPR";
   public const string Duplicata = "DUP";
   public const string PartiSansPayer = "PSP";
   public const string OtherDocument = "FAC";
   public const string NotApplicable = "SOB";
}
