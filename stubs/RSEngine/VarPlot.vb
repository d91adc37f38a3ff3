' Part of the engine stand-in: plots of a cell against the model's decision variables (FunctionPlot): the cells of the
' worksheet's solver_adj name, with bounds from its constraints on them (solver_lhs/rel/rhs with a number or a cell
' on the right, relation 1 <=, 2 =, 3 >=) and from solver_neg (not 2: an unbounded variable is at least 0). Each
' point of a plot puts the variables on the line from point A to point B, recalculates and reads the function; the
' variables get their values back afterwards.
Namespace RSEngine

    Public Class FunctionPlot
        Private Const Inf As Double = 1.0E+30
        Private ReadOnly _engine As Resources
        Private _sheet As Object

        Friend Sub New(engine As Resources)
            _engine = engine
        End Sub

        ' A sensitivity sweep instead (see ParamAnalysis.vb): the function at each run's ticks of the parameters,
        ' VaryParameters all together, or Par1 and Par2 independently.
        Public Property VaryParameters As String() = New String() {}
        ''' <summary>The add-in's enumeration of the kind of parameters.</summary>
        Public Property VaryParametersType As Object
        Public Property Par1 As String = ""
        Public Property Par2 As String = ""
        Public Property MajorAxisPoints As Integer = 10
        Public Property MinorAxisPoints As Integer = 5
        ''' <summary>The sweep's values: one row of runs, or a row per major and a column per minor value.</summary>
        Public ReadOnly Property CalculatedSensitivity As Object = New DoubleMatrix()
        Private _givenA As Double(), _givenB As Double()
        Private ReadOnly _groups As New FunctionPlotGroups()

        Public Sub Init(Worksheet As Object)
            _sheet = Worksheet
        End Sub

        Public Property KeepModel As Boolean

        Public Sub ReleaseModel()
        End Sub

        Public Property OptFunction As Object
        Public Property PointsCount As Integer = 20
        ''' <summary>Only the variables' values at A and B are wanted: the function is not computed.</summary>
        Public Property NoEval As Boolean
        ''' <summary>The ends of the line (PlotVariable): 0 lower bounds, 1 upper bounds, 2 midpoints, 3 current values,
        ''' 4 random points between the bounds, 7 the values given (SetVarRange(s)); others are the current values.</summary>
        Public Property A As Integer
        Public Property B As Integer = 1
        Public Property LHS As String = ""
        Public Property RHS As String = ""
        Public Property Relation As Integer
        Public ReadOnly Property PlotError As String = ""
        ''' <summary>The variables' values at A and at B in the last plot.</summary>
        Public ReadOnly Property VarLower As Double() = New Double() {}
        Public ReadOnly Property VarUpper As Double() = New Double() {}

        Public ReadOnly Property Groups As Object
            Get
                Return _groups
            End Get
        End Property

        Private Function Name(strName As String) As String
            Return MonitorValuesCollection.SheetName(_sheet, strName)
        End Function

        ''' <summary>The areas of the solver_adj name.</summary>
        Public ReadOnly Property VarRanges As String()
            Get
                Dim adj = Name("solver_adj")
                Return If(adj Is Nothing, New String() {}, adj.Split(","c).Select(Function(s) s.Trim()).ToArray())
            End Get
        End Property

        ''' <summary>The variable cells, area by area and row by row.</summary>
        Private Function Variables() As List(Of Object)
            Dim cells As New List(Of Object)
            For Each r In VarRanges
                For Each area As Object In _sheet.Application.get_Range(r).Areas
                    For Each c As Object In area.Cells : cells.Add(c) : Next
                Next
            Next
            Return cells
        End Function

        Private Sub Bounds(vars As List(Of Object), lo As Double(), hi As Double())
            Dim keys = vars.Select(Function(c) Key(OfCell(c))).ToList()
            For Each f In RSEngine.OptFunction.OfSheet(Nothing, _sheet).Where(Function(x) x.FunctionType = 8 AndAlso Not Double.IsNaN(x.Lower + x.Upper))
                Dim i = keys.IndexOf(Key(f.Name))
                If i < 0 Then Continue For
                lo(i) = Math.Max(lo(i), f.Lower) : hi(i) = Math.Min(hi(i), f.Upper)
            Next
            For i = 0 To lo.Length - 1
                If lo(i) <= -Inf AndAlso Name("solver_neg") <> "2" Then lo(i) = 0
            Next
        End Sub

        Public Sub SetVarRanges(A As Double(), B As Double())
            _givenA = DirectCast(A.Clone(), Double()) : _givenB = DirectCast(B.Clone(), Double())
        End Sub

        Public Sub SetVarRange(Index As Integer, A As Double, B As Double)
            _givenA(Index) = A : _givenB(Index) = B
        End Sub

        Public Sub Plot()
            _PlotError = ""
            Try
                If Par1 <> "" OrElse VaryParameters.Length > 0 Then
                    Dim independent = Par1 <> ""
                    Dim rows = Sweep(_engine, _engine.Application, If(independent, {Par1, Par2}, VaryParameters), {OfCell(OptFunction)},
                                     independent, False, MajorAxisPoints, If(independent, MinorAxisPoints, 1))
                    Dim v = rows.Select(Function(r) r(r.Length - 1)).ToArray()
                    _CalculatedSensitivity = New DoubleMatrix(If(independent, MajorAxisPoints, 1), If(independent, MinorAxisPoints, v.Length), v)
                    Return
                End If
                Dim vars = Variables()
                If vars.Count = 0 Then Throw New InvalidOperationException("The model has no decision variables.")
                Dim cur = vars.Select(Function(c) If(TypeOf c.Value2 Is Double, CDbl(c.Value2), 0.0)).ToArray()
                Dim lo = Enumerable.Repeat(-Inf, vars.Count).ToArray(), hi = Enumerable.Repeat(Inf, vars.Count).ToArray()
                Bounds(vars, lo, hi)
                Dim rnd As New Random()
                Dim at = Function(p As Integer, given As Double()) Enumerable.Range(0, vars.Count).Select(Function(i)
                    Select Case p
                        Case 0 : Return lo(i)
                        Case 1 : Return hi(i)
                        Case 2 : Return If(lo(i) > -Inf AndAlso hi(i) < Inf, (lo(i) + hi(i)) / 2, cur(i))
                        Case 4 : Return If(lo(i) > -Inf AndAlso hi(i) < Inf, lo(i) + (hi(i) - lo(i)) * rnd.NextDouble(), cur(i))
                        Case 7 : Return If(given IsNot Nothing AndAlso i < given.Length, given(i), cur(i))
                    End Select
                    Return cur(i)
                End Function).ToArray()
                _VarLower = at(A, _givenA) : _VarUpper = at(B, _givenB)
                _groups.Values.Clear()
                If NoEval Then Return
                Dim n As Integer = Math.Max(2, PointsCount)
                Dim values(n - 1) As Double
                Try
                    For k = 0 To n - 1
                        For i = 0 To vars.Count - 1
                            vars(i).Value2 = VarLower(i) + (VarUpper(i) - VarLower(i)) * k / (n - 1)
                        Next
                        _sheet.Application.Calculate()
                        Dim o As Object = OptFunction.Value2
                        values(k) = If(TypeOf o Is Double, CDbl(o), Double.NaN)
                    Next
                Finally
                    For i = 0 To vars.Count - 1 : vars(i).Value2 = cur(i) : Next
                    _sheet.Application.Calculate()
                End Try
                _groups.Values.Add(values)
            Catch ex As Exception
                _PlotError = ex.Message
                Throw
            End Try
        End Sub
    End Class

    ''' <summary>The function's values along the line of the last plot.</summary>
    Public Class FunctionPlotGroups
        Friend ReadOnly Values As New List(Of Double())

        Public ReadOnly Property Count As Integer
            Get
                Return Values.Count
            End Get
        End Property

        Public ReadOnly Property Item(Index As Integer) As Object
            Get
                Return New DoubleBufferRO(Values(Index))
            End Get
        End Property
    End Class

End Namespace
