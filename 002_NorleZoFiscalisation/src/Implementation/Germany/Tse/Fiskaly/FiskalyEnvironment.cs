/*
 * Names the two deployment targets: a test one and production.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly
{
    public enum FiskalyEnvironment { TEST, PRODUCTION }
}
