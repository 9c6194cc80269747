/*
 * Pairs an ElsterAction value with an accompanying Data string.
 */
using System;

namespace NorleZo.Cloud.Shared.Model.Implementation.Germany.Submission.Elster
{
    public class ElsterQueueItem
    {
        public ElsterAction Action { get; set; }

        public string Data { get; set; }
    }
}
