/*
 * Pairs a file type with a file name and gives the pair value equality. Equals, the == and !=
 * operators and GetHashCode all use the same two fields, so equal instances hash alike and can
 * serve as dictionary or set keys.
 */
using System;

namespace NorleZo.Fiscalisation.Model.Helper
{
  public class FileDto : IEquatable<FileDto>
  {
    public FileDto()
    {
    }

    public FileDto(RfFileType fileType, string fileName)
    {
      this.FileType = fileType;
      this.FileName = fileName;
    }

    public RfFileType FileType { get; set; }

    public string FileName { get; set; }

    public override bool Equals(object obj) => this.Equals(obj as FileDto);

    public bool Equals(FileDto other)
    {
      return other is not null && this.FileType == other.FileType && this.FileName == other.FileName;
    }

    public static bool operator ==(FileDto left, FileDto right)
    {
      // The same reference, including two nulls, counts as equal; after that a single null makes
      // the pair unequal.
      if (ReferenceEquals(left, right))
        return true;
      return left is not null && right is not null && left.Equals(right);
    }

    public static bool operator !=(FileDto left, FileDto right) => !(left == right);

    public override int GetHashCode() => HashCode.Combine<RfFileType, string>(this.FileType, this.FileName);
  }
}
