using System;
using System.Collections.Generic;
using RiskSolver.Utils;
using Xunit;

namespace RiskSolver.Tests
{
    public class Issue11Tests
    {
        static SolverDataFrame Frame(string key, params string[] cols)
        {
            return new SolverDataFrame { key = key, colNames = new List<string>(cols),
                rows = new List<object[]> { new object[] { 1.0, "a" }, new object[] { 2.5, null } } };
        }

        [Fact]
        public void FrameBecomesLiteralTableNumberedByRowId()
        {
            Assert.Equal(
                "let\r\n    Source = #table(type table [#\"__rowid\" = Int64.Type, #\"x\" = number, #\"f_y_\" = text], " +
                "{{0, 1, \"a\"}, {1, 2.5, null}})\r\nin\r\n    Source",
                MBuilder.BuildMExpression(Frame("k", "x", "f(y)")));
        }

        [Fact]
        public void MergedFrameKeepsTheNamedColumnsOfThePreviousTableByRowId()
        {
            string prev = MBuilder.BuildMExpression(Frame("k", "x", "old"));
            string merged = MBuilder.BuildMergedExpression(Frame("k", "x", "y"), prev, new[] { "old" });
            Assert.Contains("    Previous = " + prev + ",", merged);
            Assert.Contains("Table.NestedJoin(Source, {\"__rowid\"}, Previous, {\"__rowid\"}, \"__previous\", JoinKind.LeftOuter)", merged);
            Assert.EndsWith("Table.ExpandTableColumn(Joined, \"__previous\", {\"old\"}, {\"old\"})\r\nin\r\n    Merged", merged);
        }
    }
}
