/*
 * Declares validation options: the type a value is checked as, the comparison applied, and whether
 * checking covers only the container or everything.
 */
using System;

namespace RiskSolver.Validation
{
    #region Enums
    public enum ValidationDataType
    {
        Currency,
        Date,
        Double,
        Integer,
        String
    }
    public enum ValidationCompareOperator
    {
        DataTypeCheck,
        Equal,
        GreaterThan,
        GreaterThanEqual,
        LessThan,
        LessThanEqual,
        NotEqual
    }
    public enum ValidationDepth
    {
        ContainerOnly,
        All
    }
    #endregion
}
