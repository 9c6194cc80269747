/*
 * Response shape that carries a result string and a message.
 */
namespace NorleZo.Fiscalisation.Cloud.Implementation.Austria;

public class ResultResponse
{
    public string Result { get; set; }
    public string Message { get; set; }
}
