/*
 * Plain data holder pairing a client id with the list of UploadInfo entries to upload.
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
