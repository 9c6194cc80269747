/*
 * Wraps a sequence of document GUIDs to send; the constructor keeps the reference it is given and
 * does not copy or enumerate it.
 */
using System;
using System.Collections.Generic;

namespace NorleZo.Fiscalisation.Implementation.Shared.Communication.Model
{
    internal class DocumentIdentifiersToSend
    {
        internal DocumentIdentifiersToSend(IEnumerable<Guid> documentIdentifiers)
        {
            DocumentIdentifiers = documentIdentifiers;
        }

        internal IEnumerable<Guid> DocumentIdentifiers { get; set; }
    }
}
