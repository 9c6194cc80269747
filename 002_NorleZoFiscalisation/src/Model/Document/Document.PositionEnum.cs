/*
 * Provides In, which tells whether a position type is among the given types; for example,
 * Item.In(Item, Total) is true.
 */
using NorleZo.Fiscalisation.Model;
using System;
using System.Linq;

namespace NorleZo.Fiscalisation.Model.Document
{
    public static class DocumentPositionTypeExtension
    {
        public static bool In(this DocumentPositionType documentType, params DocumentPositionType[] parameters)
        {
            if (parameters.Contains(documentType))
                return true;

            return false;
        }
    }
}
