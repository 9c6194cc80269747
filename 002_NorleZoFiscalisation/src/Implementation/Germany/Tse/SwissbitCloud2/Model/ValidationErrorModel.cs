using System;
using System.Linq;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ComponentModel.DataAnnotations;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.SwissbitCloud2.Model
{ 
  /// <summary>
  /// ValidationErrorModel
  /// </summary>
  [DataContract(Name = "ValidationErrorModel")]
  public class ValidationErrorModel : IValidatableObject
  {

    /// <summary>
    /// Initializes a new instance of the <see cref="ValidationErrorModel" /> class.
    /// </summary>
    public ValidationErrorModel(List<string> loc = default(List<string>), string msg = default(string), string type = default(string), Object ctx = default(Object))
    {
        // Every argument defaults to null, so a parameterless call or a payload missing a field
        // leaves the matching property null rather than empty.
        Loc = loc;
        Msg = msg;
        Type = type;
        Ctx = ctx;
    }

    /// <summary>
    /// Gets or Sets Loc
    /// </summary>
    [DataMember(Name = "loc", EmitDefaultValue = true)]
    public List<string> Loc { get; set; }

    /// <summary>
    /// Gets or Sets Msg
    /// </summary>
    [DataMember(Name = "msg", EmitDefaultValue = true)]
    public string Msg { get; set; }

    /// <summary>
    /// Gets or Sets Type
    /// </summary>
    [DataMember(Name = "type_", EmitDefaultValue = true)]
    public string Type { get; set; }

    /// <summary>
    /// Gets or Sets Ctx
    /// </summary>
    [DataMember(Name = "ctx", EmitDefaultValue = true)]
    public Object Ctx { get; set; }

    /// <summary>
    /// Returns the string presentation of the object
    /// </summary>
    /// <returns>String presentation of the object</returns>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      sb.Append("class ValidationErrorModel {\n");
      // Appending a List<string> prints its type name via ToString(), not the path elements, so
      // Loc entries do not show up here.
      sb.Append("  Loc: ").Append(Loc).Append("\n");
      sb.Append("  Msg: ").Append(Msg).Append("\n");
      sb.Append("  Type: ").Append(Type).Append("\n");
      // Ctx is an untyped object and is printed through its own ToString(), which may be a type
      // name for nested JSON.
      sb.Append("  Ctx: ").Append(Ctx).Append("\n");
      sb.Append("}\n");
      return sb.ToString();
    }

    /// <summary>
    /// Returns the JSON string presentation of the object
    /// </summary>
    /// <returns>JSON string presentation of the object</returns>
    public virtual string ToJson()
    {
      // Serializes with Newtonsoft defaults, so the DataMember names such as "type_" are what
      // appear in the output.
      return Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented);
    }

    /// <summary>
    /// To validate all properties of the instance
    /// </summary>
    /// <param name="validationContext">Validation context</param>
    /// <returns>Validation Result</returns>
    IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
    {
      // No property carries a rule, so validation always succeeds for any instance, including one
      // with all fields null.
      yield break;
    }
  }

}
