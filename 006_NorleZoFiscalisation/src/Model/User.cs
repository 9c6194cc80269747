/*
 * A serializable user record with an id, display caption, names, tax number and entry date. The
 * constructor sets all of these except the tax number, and Equals compares users field by field.
 */
using Newtonsoft.Json;
using NorleZo.Fiscalisation.Implementation.Germany;
using System;


namespace NorleZo.Fiscalisation.Model
{
  [Serializable]
  public class User : IEquatable<User>
  {
    public User()
    {
    }

    public User(
      string id,
      string caption,
      string firstName = null,
      string lastName = null,
      DateTimeOffset? dateOfEntry = null)
    {
      this.Id = id;
      this.Caption = caption;
      this.FirstName = firstName;
      this.LastName = lastName;
      this.DateOfEntry = dateOfEntry;
    }

    /// <summary>
    /// NullValueHandling.Ignore makes Json.NET leave this property and each following one out of
    /// the JSON when it is null.
    /// </summary>
    [GermanFiscalisationRequired]
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string Id { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string Caption { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string FirstName { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string LastName { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public string TaxNumber { get; set; }

    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public DateTimeOffset? DateOfEntry { get; set; }

    /// <summary>
    /// DateOfEntry is left out of the comparison, so users that differ only in entry date are
    /// equal; a null other gives false.
    /// </summary>
    public bool Equals(User other)
    {
      if (other == null)
        return false;
      return other.Id == this.Id && other.Caption == this.Caption && other.LastName == this.LastName && other.FirstName == this.FirstName && other.TaxNumber == this.TaxNumber;
    }
  }
}
