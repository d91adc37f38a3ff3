' Part of the engine stand-in: correlated uncertain inputs. A distribution call given PsiCorrMatrix(matrix, k) is the
' k-th variable of the correlation matrix in those cells; while the workbook uses correlations (its solver_corr name
' is not 0), the inputs of a matrix get its rank correlation in a simulation, by reordering their independent draws
' (Iman-Conover).
Imports System.Text.RegularExpressions
Imports MathNet.Numerics.LinearAlgebra

Namespace RSEngine

    Friend Module Correlations
        Private ReadOnly s_reCorr As New Regex("PsiCorrMatrix\s*\(\s*([^,()]+?)\s*,\s*(\d+)", RegexOptions.IgnoreCase)

        ''' <summary>Whether the workbook uses its correlations: a solver_corr name of 0 turns them off.</summary>
        Friend Function UseCorrelations(model As WorkbookModel) As Boolean
            For Each n As Object In model.Workbook.Names
                If String.Compare(CStr(n.Name), "solver_corr", True) = 0 Then Return CStr(n.RefersTo).TrimStart("="c).Trim() <> "0"
            Next
            Return True
        End Function

        ''' <summary>The correlation matrices of the model's inputs: for each, the trial keys of its variables in
        ''' matrix order and the matrix read from its cells.</summary>
        Friend Function Groups(model As WorkbookModel, app As Object) As List(Of Tuple(Of String(), Double(,)))
            Dim members As New Dictionary(Of String, SortedDictionary(Of Integer, String))(StringComparer.OrdinalIgnoreCase)
            Dim pattern As String = "(?<![A-Za-z0-9_.])(" & String.Join("|", DistCatalog.All.Select(Function(d) d.FcnName).ToArray()) & ")\s*\("
            For Each i In model.Inputs
                ' A PsiCorrMatrix belongs to the last distribution call that starts before it in the formula.
                Dim f As String = CStr(i.Cell.Formula)
                Dim calls = Regex.Matches(f, pattern, RegexOptions.IgnoreCase).Cast(Of Match)().Select(Function(m) m.Index).ToList()
                For Each m As Match In s_reCorr.Matches(f)
                    If calls.Count > i.Occurrence AndAlso calls.Where(Function(c) c < m.Index).Count() - 1 = i.Occurrence Then
                        Dim ref As String = m.Groups(1).Value.Trim()
                        If Not members.ContainsKey(ref) Then members(ref) = New SortedDictionary(Of Integer, String)
                        members(ref)(CInt(m.Groups(2).Value)) = i.TrialKey
                    End If
                Next
            Next
            Dim result As New List(Of Tuple(Of String(), Double(,)))
            For Each kv In members
                Dim range As Object = app.get_Range(kv.Key)
                Dim cols As Integer = CInt(range.Columns.Count)
                Dim cells As Double() = CType(range.Cells, IEnumerable).Cast(Of Object)().Select(Function(c) If(TypeOf c.Value2 Is Double, CDbl(c.Value2), 0.0)).ToArray()
                Dim keys As String() = kv.Value.Values.ToArray()
                Dim idx As Integer() = kv.Value.Keys.ToArray()
                Dim m(keys.Length - 1, keys.Length - 1) As Double
                For a = 0 To keys.Length - 1
                    For b = 0 To keys.Length - 1
                        ' The matrix may be filled above or below its diagonal only.
                        Dim v1 = cells((idx(a) - 1) * cols + idx(b) - 1), v2 = cells((idx(b) - 1) * cols + idx(a) - 1)
                        m(a, b) = If(a = b, 1, If(v1 <> 0, v1, v2))
                    Next
                Next
                If keys.Length > 1 Then result.Add(Tuple.Create(keys, m))
            Next
            Return result
        End Function

        ''' <summary>The samples, each put in the order that gives the samples together the target rank correlation:
        ''' scores with that correlation are built from van der Waerden scores (Iman-Conover), and each sample takes the
        ''' ranks of its column of scores.</summary>
        Friend Function Reorder(samples As Double()(), target As Double(,), rnd As Random) As Double()()
            Dim n As Integer = samples(0).Length, k As Integer = samples.Length
            Dim normal As New MathNet.Numerics.Distributions.Normal(0, 1)
            Dim scores As Double() = Enumerable.Range(1, n).Select(Function(i) normal.InverseCumulativeDistribution(i / (n + 1.0))).ToArray()
            Dim M = Matrix(Of Double).Build.Dense(n, k)
            For j = 0 To k - 1
                Dim perm = scores.OrderBy(Function(x) rnd.Next()).ToArray()
                For i = 0 To n - 1 : M(i, j) = perm(i) : Next
            Next
            Dim E = Matrix(Of Double).Build.DenseOfArray(Correlation(M))
            Dim P = Matrix(Of Double).Build.DenseOfArray(target).Cholesky().Factor
            Dim Q = E.Cholesky().Factor
            Dim T = M * Q.Inverse().Transpose() * P.Transpose()
            Dim result(k - 1)() As Double
            For j = 0 To k - 1
                Dim sorted = samples(j).OrderBy(Function(x) x).ToArray()
                Dim column = T.Column(j).ToArray()
                Dim order = Enumerable.Range(0, n).OrderBy(Function(i) column(i)).ToArray()
                result(j) = New Double(n - 1) {}
                For r = 0 To n - 1 : result(j)(order(r)) = sorted(r) : Next
            Next
            Return result
        End Function

        Private Function Correlation(M As Matrix(Of Double)) As Double(,)
            Dim k = M.ColumnCount
            Dim c(k - 1, k - 1) As Double
            For a = 0 To k - 1
                For b = 0 To k - 1
                    c(a, b) = If(a = b, 1, MathNet.Numerics.Statistics.Correlation.Pearson(M.Column(a), M.Column(b)))
                Next
            Next
            Return c
        End Function
    End Module

End Namespace
