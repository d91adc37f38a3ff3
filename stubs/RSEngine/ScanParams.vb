' Part of the engine stand-in: Identify (ScanParams). For a formula cell it finds the cells of constants that drive it,
' through the formulas between them, and the cells already made parameters of the kind asked for; it moves each by the
' percent asked for, down and up, recalculating the workbook, and gives the cell's value at each end. Chosen cells are
' made parameters of that kind (PsiOptParam, PsiSimParam or PsiSenParam with their bounds and base value), or made
' constants again.
Imports System.Text.RegularExpressions

Namespace RSEngine

    Public Class ScanParams
        Private Shared ReadOnly s_reRef As New Regex("(?<![A-Za-z0-9_.$!])((?:'[^']+'|[A-Za-z_][A-Za-z0-9_.]*)!)?\$?[A-Za-z]{1,3}\$?\d+(?::\$?[A-Za-z]{1,3}\$?\d+)?(?![A-Za-z0-9_.(!])")
        Private Shared ReadOnly s_kinds As String() = {"PsiLock", "PsiOptParam", "PsiSimParam", "PsiSenParam", "PsiCalcParam"}

        Private ReadOnly _engine As Resources
        Private _kind As Integer
        Private _cells As New List(Of Object)
        Private _isParam As New List(Of Boolean)
        Private _base, _lb, _ub, _paramLB, _paramUB As New List(Of Double)
        Private ReadOnly _changes As New Dictionary(Of Integer, Tuple(Of Boolean, Double, Double))

        Friend Sub New(engine As Resources)
            _engine = engine
        End Sub

        ''' <summary>The formula cell to scan.</summary>
        Public Property Range As Object
        Public Property Percent As Double = 10
        Public Property Mean As Double = Double.NaN

        Public ReadOnly Property IsDirty As Boolean
            Get
                Return _changes.Count > 0
            End Get
        End Property

        ''' <summary>Scans for the cells driving Range and measures it with each moved by Percent (kind: 1 opt, 2 sim,
        ''' 3 sensitivity parameters).</summary>
        Public Sub PerformSensitivity(nParKind As Integer)
            _kind = nParKind
            _cells.Clear() : _isParam.Clear() : _base.Clear() : _lb.Clear() : _ub.Clear() : _paramLB.Clear() : _paramUB.Clear()
            _changes.Clear()
            Dim target As Object = Range
            Dim app As Object = _engine.Application
            Dim seen As New HashSet(Of String)(StringComparer.OrdinalIgnoreCase)
            Dim todo As New Queue(Of Object)
            todo.Enqueue(target)
            While todo.Count > 0
                Dim c As Object = todo.Dequeue()
                If Not seen.Add(OfCell(c)) Then Continue While
                Dim f As String = If(CBool(c.HasFormula), CStr(c.Formula), Nothing)
                Dim param = If(f Is Nothing, Nothing, Regex.Match(f, "^=\s*" & s_kinds(Math.Max(0, Math.Min(4, _kind))) & "\s*\(([^()]*)\)\s*$", RegexOptions.IgnoreCase))
                If OfCell(c) <> OfCell(target) AndAlso (f Is Nothing OrElse param.Success) Then
                    If f Is Nothing AndAlso Not TypeOf c.Value2 Is Double Then Continue While
                    Dim args = If(f Is Nothing, New Double() {}, param.Groups(1).Value.Split(","c).Select(Function(a) ParseNumber(a)).ToArray())
                    Dim v As Double = If(f Is Nothing, CDbl(c.Value2), If(args.Length > 2, args(2), args(0)))
                    _cells.Add(c) : _isParam.Add(f IsNot Nothing) : _base.Add(v)
                    _paramLB.Add(If(f Is Nothing, v * (1 - Percent / 100), args(0)))
                    _paramUB.Add(If(f Is Nothing, v * (1 + Percent / 100), If(args.Length > 1, args(1), args(0))))
                    Continue While
                End If
                If f Is Nothing Then Continue While
                Dim sheet As String = "'" & CStr(c.Worksheet.Name).Replace("'", "''") & "'!"
                For Each m As Match In s_reRef.Matches(f)
                    Dim r As Object = app.get_Range(If(m.Groups(1).Success, m.Value, sheet & m.Value))
                    For Each cell As Object In r.Cells
                        todo.Enqueue(cell)
                    Next
                Next
            End While
            Mean = Value(target)
            For i = 0 To _cells.Count - 1
                Dim formula As Object = _cells(i).Formula
                _cells(i).Value2 = _base(i) * (1 - Percent / 100)
                _lb.Add(Value(target))
                _cells(i).Value2 = _base(i) * (1 + Percent / 100)
                _ub.Add(Value(target))
                _cells(i).Formula = formula
            Next
            app.Calculate()
        End Sub

        Private Function Value(cell As Object) As Double
            _engine.Application.Calculate()
            Return If(TypeOf cell.Value2 Is Double, CDbl(cell.Value2), Double.NaN)
        End Function

        Private Shared Function ParseNumber(s As String) As Double
            Dim d As Double
            Return If(Double.TryParse(s.Trim(), Globalization.NumberStyles.Float, Globalization.CultureInfo.InvariantCulture, d), d, Double.NaN)
        End Function

        ''' <summary>The scanned cells' indices for a filter: 1 the parameters already defined, 2 the plain constants,
        ''' 3 all.</summary>
        Private Function Indices(filter As Integer) As Integer()
            Return Enumerable.Range(0, _cells.Count).Where(Function(i) filter = 3 OrElse (filter = 1 AndAlso _isParam(i)) OrElse (filter = 2 AndAlso Not _isParam(i))).ToArray()
        End Function

        Public Function FilterAddresses(Filter As Integer) As String()
            Return Indices(Filter).Select(Function(i) OfCell(_cells(i))).ToArray()
        End Function

        Public Function FilterLB(Filter As Integer) As Double()
            Return Indices(Filter).Select(Function(i) _lb(i)).ToArray()
        End Function

        Public Function FilterUB(Filter As Integer) As Double()
            Return Indices(Filter).Select(Function(i) _ub(i)).ToArray()
        End Function

        Public Function FilterParamLB(Filter As Integer) As Double()
            Return Indices(Filter).Select(Function(i) _paramLB(i)).ToArray()
        End Function

        Public Function FilterParamUB(Filter As Integer) As Double()
            Return Indices(Filter).Select(Function(i) _paramUB(i)).ToArray()
        End Function

        ''' <summary>Makes scanned cell nIndex (as FilterAddresses(3) lists them) a parameter with those bounds, or not.</summary>
        Public Sub SetDefinedParam(nIndex As Integer, bDefine As Boolean, fMin As Double, fMax As Double)
            If bDefine <> _isParam(nIndex) OrElse (bDefine AndAlso (fMin <> _paramLB(nIndex) OrElse fMax <> _paramUB(nIndex))) Then
                _changes(nIndex) = Tuple.Create(bDefine, fMin, fMax)
            End If
        End Sub

        ''' <summary>Writes the parameters set: PsiOptParam, PsiSimParam or PsiSenParam(min, max, base), or the base value
        ''' again for a cell that is no parameter any more.</summary>
        Public Sub SaveChanges()
            Dim inv = Globalization.CultureInfo.InvariantCulture
            For Each kv In _changes
                Dim c As Object = _cells(kv.Key)
                If kv.Value.Item1 Then
                    c.Formula = "=" & s_kinds(Math.Max(1, Math.Min(3, _kind))) & "(" & kv.Value.Item2.ToString("R", inv) & "," &
                        kv.Value.Item3.ToString("R", inv) & "," & _base(kv.Key).ToString("R", inv) & ")"
                Else
                    c.Value2 = _base(kv.Key)
                End If
            Next
            _changes.Clear()
            _engine.Application.Calculate()
        End Sub
    End Class

End Namespace
