/*
 * Forms of address numbered from 1; 0, the default, names none.
 */
namespace NorleZo.Fiscalisation.Model;

public enum Salutation
{
    Mr = 1,
    Mrs = 2,
    Diverse = 3,
}
