namespace UT_AI
{
    /// <summary>
    /// Marks variables that combine as logic values (And, Or, Not).
    /// </summary>
    public interface ILogic { }

    /// <summary>
    /// Marks variables with arithmetic operators.
    /// </summary>
    public interface IArithmetic { }

    /// <summary>
    /// Marks variables whose values can be ordered.
    /// </summary>
    public interface ICompare { }
}
