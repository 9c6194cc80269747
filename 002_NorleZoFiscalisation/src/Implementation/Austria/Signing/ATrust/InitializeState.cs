/*
 * Initialization results; Ok has value 0 and is therefore the default.
 */
namespace NorleZo.Fiscalisation.Implementation.Austria.Signing.ATrust
{
    public enum InitializeState
    {
        Ok,

        ClientCouldntBeLoaded,

        DlWrongOrDamaged,

        CouldntOrAlreadyInitialized,
    }
}
