/*
 * Groups a list of UploadInfo entries under one client Guid.
 */
using NorleZo.Fiscalisation.Model;
using System;
using System.Collections.Generic;

namespace NorleZo.FiscalService.Models.FileSystemInterface
{
    public class UploadInfoInterface
    {
        public Guid UniqueClientId { get; set; }

        public List<UploadInfo> UploadInfo { get; set; }
    }
}
