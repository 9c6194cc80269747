/*
 * Response shape that carries an activation flag and a message.
 */
namespace NorleZo.Fiscalisation.Cloud.Implementation.Austria;

public class BoolResponse
{
    public bool Activated { get; set; }
    public string Message { get; set; }
}
