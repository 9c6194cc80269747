/*
 * Holds the caption, description and mandatory level for one kind of company identification. The
 * properties can be set after the parameterless constructor, or all at once through the other
 * constructor, where description defaults to empty.
 */
using NorleZo.Fiscalisation.Entities;

namespace NorleZo.Fiscalisation.Implementation;

public class CompanyIdentificationInformation
{
    public string Caption { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    public CompanyIdentificationInformation()
    {
    }

    public CompanyIdentificationInformation(string caption, MandatoryType mandatory, string description = "")
    {
        Caption = caption;
        Mandatory = mandatory;
        Description = description;
    }

    public MandatoryType Mandatory { get; set; }
}
