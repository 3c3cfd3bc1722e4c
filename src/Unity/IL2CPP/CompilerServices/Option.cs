/*
 * Lists the IL2CPP check kinds, numbered from 1: null, array bounds and divide by zero.
 */
namespace Unity.IL2CPP.CompilerServices
{
    public enum Option
    {
        NullChecks = 1,
        ArrayBoundsChecks,
        DivideByZeroChecks
    }
}
