/*
 * Defines the principal data passed between SecurityService and its storage provider, plus a
 * permission check. PrincipalRequestData can be filled only through its constructor or by
 * subclasses, because its setters are protected; Principal derives from it.
 */
using NorleZo.Common.Security.ClaimProvider;
using NorleZo.Common.Security.Model;
using System;

namespace NorleZo.Common.Security
{
    public static class PermissionExtensions
    {
        /// <summary>
        /// True when value has any flag outside allowed. For value 0b0110 and allowed 0b0010:
        /// 0b0110 &amp; ~0b0010 = 0b0100, which is nonzero, so it exceeds. For value 0b0010 the
        /// result is 0, so it does not.
        /// </summary>
        public static bool Exceeds(this PortalPermission value, PortalPermission allowed) => (value & ~allowed) != 0;
    }

    public class PrincipalRequestData
    {
        /// <summary>
        /// No argument is validated here; nulls and Guid.Empty are stored as given, and any checks
        /// happen in SecurityService.
        /// </summary>
        public PrincipalRequestData(
            Guid principalId,
            PrincipalType principalType,
            string caption,
            string name1,
            string name2,
            string cultureInfo,
            string email,
            string telephon,
            string mobile,
            byte[] userImage,
            DateTime validFrom,
            DateTime validTo)
        {
            this.PrincipalId = principalId;
            this.PrincipalType = principalType;
            this.Caption = caption;
            this.Name1 = name1;
            this.Name2 = name2;
            this.CultureInfo = cultureInfo;
            this.EMail = email;
            this.Telephone = telephon;
            this.Mobile = mobile;
            this.UserImage = userImage;
            this.ValidFrom = validFrom;
            this.ValidTo = validTo;
        }

        public Guid PrincipalId { get; protected set; }
        public PrincipalType PrincipalType { get; protected set; }
        public string Caption { get; protected set; }
        public string Name1 { get; protected set; }
        public string Name2 { get; protected set; }

        public string CultureInfo { get; protected set; }
        public string EMail { get; protected set; }
        public string Telephone { get; protected set; }
        public string Mobile { get; protected set; }
        public byte[] UserImage { get; protected set; }
        public DateTime ValidFrom { get; protected set; }
        public DateTime ValidTo { get; protected set; }
    }
}
