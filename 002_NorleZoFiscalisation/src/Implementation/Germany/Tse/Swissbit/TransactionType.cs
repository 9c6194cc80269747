/*
 * Transaction phases stored as one byte, valued 0, 1 and 2.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit;

public enum TransactionType : byte
{
	TransactionStart,
	TransactionUpdate,
	TransactionFinsish,
}
