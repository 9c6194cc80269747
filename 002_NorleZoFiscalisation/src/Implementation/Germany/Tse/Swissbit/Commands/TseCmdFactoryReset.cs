/*
 * Defines a command under code 0x0F00 that sends no payload bytes.
 */
namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Swissbit.Commands
{
    public class TseCmdFactoryReset : TseCmdBase
    {
        public TseCmdFactoryReset() : base(0x0F00)
        {
        }

        public override TseCommandStatusResponse[] PossibleErrorCodes
        {
            // Holds only the enum's default value, not any named status response.
            get { return new[] {default(TseCommandStatusResponse)}; }
        }

        /// <summary>
        /// Because this override has an empty body, nothing TseCmdBase would write is added.
        /// </summary>
        protected override void FormatCommandBytes()
        {
            //Command has no payload
        }
    }
}
