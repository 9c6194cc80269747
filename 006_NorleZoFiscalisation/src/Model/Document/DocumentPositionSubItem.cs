/*
 * Marks a position as a sub item through its Type and adds no rules of its own, so ValidateElement
 * always returns an empty list.
 */
using System.Collections.Generic;
using NorleZo.Common.Validation;
using NorleZo.Fiscalisation.Configuration;

namespace NorleZo.Fiscalisation.Model.Document
{
    using System;

    using Newtonsoft.Json;

    public class DocumentPositionSubItem : DocumentPositionItemBase
    {
        public override DocumentPositionType Type => DocumentPositionType.SubItem;

        protected override List<DocumentValidationError> ValidateElement()
        {
            return new List<DocumentValidationError>();
        }
    }
}
