/*
 * String constants, not an enum; each value is its constant's own name spelled out.
 */
namespace NorleZo.Fiscalisation.Model.Document;

public static class ServiceType
{
    public const string CounterService = "CounterService"; // TakeAway
    public const string DeliveryByOperator = "DeliveryByOperator";
    public const string OrderThroughDigitalPlatform = "OrderThroughDigitalPlatform";
    public const string TableService = "TableService";
}
