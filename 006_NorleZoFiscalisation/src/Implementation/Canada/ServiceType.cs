namespace NorleZo.Fiscalisation.Implementation.Canada
{
    /// <summary>
    /// Service types for FiscalisationType = FiscalState in Canada
    /// </summary>
    public static class ServiceType
    {
        /// <summary>
        /// The values equal their names, so the text stored or sent matches the constant name.
        /// </summary>
        public const string CounterService = "CounterService";
        public const string DeliveryByOperator = "DeliveryByOperator";
        public const string OrderThroughDigitalPlatform = "OrderThroughDigitalPlatform";
        public const string TableService = "TableService";
    }
}
