/*
 * Declares an empty class that, unlike HttpFlinkInterface, implements no interface and holds no
 * state.
 */
namespace NorleZo.Fiscalisation.Implementation.Flink
{
    public class IntegratedFlinkInterface
    {
    }
}
