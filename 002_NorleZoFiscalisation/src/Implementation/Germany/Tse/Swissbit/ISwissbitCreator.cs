/*
 * Supplies the communication object for one device, chosen by its TSE id string.
 */
using NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit;

public interface ISwissbitCreator
{
    ISwissbitCommunication GetSwissbitCommunication(string tseId);
}
