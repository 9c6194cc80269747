/*
 * Exception type with no extra members; only its type tells it apart.
 */
using System;

namespace NorleZo.Fiscalisation.Implementation.Germany.Tse.Fiskaly
{
    public class TssDeletedException : Exception
    {
    }
}
