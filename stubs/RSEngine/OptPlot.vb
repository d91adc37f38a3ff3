' Stands in for the native engine's batch of optimizations over parameter values (RSE/OptPlot.cs, FrmDoMultiOpt):
' each run gives the parameter cells (PsiOptParam(lower, upper)) their values for the run, recalculates the worksheet's
' workbook, asks the evaluator whether to go on, and keeps the value of every result cell. This engine has no
' optimizer: a model with decision variables (the workbook's solver_adj name) is refused, and a model without them
' is its own optimum once recalculated.
Namespace RSEngine

    Public Class OptPlot
        Private ReadOnly _engine As Resources
        Private _values As New DoubleMatrix()
        Private _results As Integer() = New Integer() {}

        Friend Sub New(engine As Resources)
            _engine = engine
        End Sub

        Public Property Model As Object
        Public Property ResultCells As String() = New String() {}
        Public Property Parameters As String() = New String() {}
        ''' <summary>Two parameters over a grid of MajorAxis by MinorAxis runs.</summary>
        Public Property VaryIndependent As Boolean
        ''' <summary>One parameter at a time over MajorAxis runs each, the others at their base values.</summary>
        Public Property ParamSensitivity As Boolean
        Public Property MajorAxis As Integer = 10
        Public Property MinorAxis As Integer = 5
        Public Property OptEvaluator As Object

        ''' <summary>0 when every run finished, else the evaluator's reply that stopped the batch.</summary>
        Public ReadOnly Property OptValue As Integer
        Public ReadOnly Property Stopped As Boolean

        Public ReadOnly Property NumOpts As Integer
            Get
                Return RunCount(VaryIndependent, ParamSensitivity, Parameters.Length, MajorAxis, MinorAxis)
            End Get
        End Property

        ''' <summary>Without variation one row per result cell and one column per run; one at a time a row per
        ''' parameter (the first result cell); independently a row per major and a column per minor value.</summary>
        Public ReadOnly Property Values As DoubleMatrix
            Get
                Return _values
            End Get
        End Property

        ''' <summary>The status of each run (0: optimal).</summary>
        Public ReadOnly Property Results As Integer()
            Get
                Return _results
            End Get
        End Property

        Public Sub Optimize()
            Dim wb As Object = Model.Parent
            For Each nm As Object In wb.Names
                If String.Compare(CStr(nm.Name), "solver_adj", True) = 0 Then
                    Throw New NotSupportedException("This engine has no optimizer; the model has decision variables.")
                End If
            Next
            If VaryIndependent AndAlso Parameters.Length <> 2 Then Throw New ArgumentException("Two parameters vary independently.")
            Dim app As Object = Model.Application
            Dim cells = ResultCells.Select(Function(r) app.get_Range(r)).ToArray()
            Dim params = Parameters.Select(Function(p) Key(OfCell(app.get_Range(p)))).ToArray()
            Dim n As Integer = NumOpts
            Dim rows As Integer = If(VaryIndependent, MajorAxis, If(ParamSensitivity, Parameters.Length, cells.Length))
            Dim cols As Integer = If(VaryIndependent, MinorAxis, MajorAxis)
            Dim v(rows * cols - 1) As Double
            Dim status(n - 1) As Integer
            ' The monitored cells of the worksheet's model keep their value in each optimization.
            Dim monitored = MonitorValuesCollection.Ranges(Model, 7).SelectMany(Function(r) CType(app.get_Range(r).Cells, IEnumerable).Cast(Of Object)()).
                GroupBy(Function(c) Key(OfCell(c))).ToDictionary(Function(g) g.Key, Function(g) g.First())
            Dim optValues = monitored.Keys.ToDictionary(Function(k) k, Function(k) New Double(n - 1) {})
            _OptValue = 0 : _Stopped = False
            _rows.Clear()
            Try
                For k = 0 To n - 1
                    If OptEvaluator IsNot Nothing Then
                        Dim reply As Integer = CInt(OptEvaluator.PerformOpt(k))
                        If reply <> 0 Then _OptValue = reply : _Stopped = True : Exit For
                    End If
                    _engine.OptTicks = Ticks(k, params, VaryIndependent, ParamSensitivity, MajorAxis, MinorAxis)
                    app.Calculate()
                    _rows.Add(ValuesAt(_engine, app, Parameters, _engine.OptTicks).Concat(cells.Select(AddressOf ValueOf)).ToArray())
                    If VaryIndependent OrElse ParamSensitivity Then
                        v(k) = ValueOf(cells(0))
                    Else
                        For i = 0 To cells.Length - 1 : v(i * cols + k) = ValueOf(cells(i)) : Next
                    End If
                    For Each kv In monitored : optValues(kv.Key)(k) = ValueOf(kv.Value) : Next
                Next
            Finally
                _engine.OptTicks = Nothing
                app.Calculate()
            End Try
            _values = New DoubleMatrix(rows, cols, v)
            _results = status
            _engine.OptValues = optValues
            _engine.OptStatus = status
            _engine.OptModel = _engine.ModelOf(wb)
            _engine.OptModel.OptIndex = 0
        End Sub

        ''' <summary>Per optimization run, the parameters' values and the result cells' values.</summary>
        Private ReadOnly _rows As New List(Of Double())

        ''' <summary>The report of the last batch, on a new sheet of the model's workbook (see ParamAnalysis.vb).</summary>
        Public Sub DoReport()
            WriteReport(_engine, Model.Parent, "Parameter Analysis", Parameters.Concat(ResultCells), _rows)
        End Sub

        Private Shared Function ValueOf(cell As Object) As Double
            Dim o As Object = cell.Value2
            Return If(TypeOf o Is Double, CDbl(o), Double.NaN)
        End Function
    End Class

End Namespace
