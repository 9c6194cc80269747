/*
 * Bundles one rendering outcome: HTML that defaults to empty, plus optional text, base64 output,
 * warnings, metadata and validation.
 */
namespace NorleZo.Fiscalisation.Model.ReceiptEngine;

public class ReceiptResult
{
    public string Html { get; set; } = "";
    public string? Text { get; set; }
    public string? EscposBase64 { get; set; }
    public string[]? Warnings { get; set; }
    public ReceiptMetadata? Metadata { get; set; }
    public ValidationResult? Validation { get; set; }
}

/// <summary>
/// Validation outcome; either message array may be null.
/// </summary>
public class ValidationResult
{
    public bool Valid { get; set; }
    public string[]? Errors { get; set; }
    public string[]? Warnings { get; set; }
}
