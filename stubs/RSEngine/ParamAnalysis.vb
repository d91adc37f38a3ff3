' Part of the engine stand-in: parameter analyses. A parameter cell (PsiOptParam, PsiSenParam, PsiSimParam) takes
' its values over a run of ticks; a batch of simulations (SimPlot) simulates the workbook once per run with the
' parameters at the run's ticks and gives a statistic of a result cell's trials; a sensitivity sweep (FunctionPlot with
' parameters, SensitivityAnalysis) recalculates at each run's ticks. The report of a batch is a table on a new sheet.
Namespace RSEngine

    Friend Module ParamRuns
        ''' <summary>The tick and tick count of each varied parameter cell (by its key) in run k: two parameters
        ''' independently over a grid of major by minor runs, or one at a time over major runs each, or all together.</summary>
        Friend Function Ticks(k As Integer, params As String(), independent As Boolean, oneAtATime As Boolean, major As Integer, minor As Integer) As Dictionary(Of String, Integer())
            Dim d As New Dictionary(Of String, Integer())
            If independent Then
                d(params(0)) = {k \ minor, major}
                d(params(1)) = {k Mod minor, minor}
            ElseIf oneAtATime Then
                d(params(k \ major)) = {k Mod major, major}
            Else
                For Each p In params : d(p) = {k, major} : Next
            End If
            Return d
        End Function

        Friend Function RunCount(independent As Boolean, oneAtATime As Boolean, nParams As Integer, major As Integer, minor As Integer) As Integer
            Return If(independent, major * minor, If(oneAtATime, major * nParams, major))
        End Function

        ''' <summary>Each parameter's value in run k (its base value, the value of its last calculation, where it is not
        ''' varied).</summary>
        Friend Function ValuesAt(engine As Resources, app As Object, params As String(), ticks As Dictionary(Of String, Integer())) As Double()
            Return params.Select(Function(p)
                                     Dim c As Object = app.get_Range(p), t As Integer() = Nothing, k = Key(OfCell(c))
                                     If ticks.TryGetValue(k, t) AndAlso engine.ParamValues.ContainsKey(k) Then Return engine.ParamValues(k)(t(1))(t(0))
                                     Return If(TypeOf c.Value2 Is Double, CDbl(c.Value2), Double.NaN)
                                 End Function).ToArray()
        End Function

        ''' <summary>Recalculates the workbook once per run with the parameters at the run's ticks and gives, per run, the
        ''' parameters' values and the result cells' values.</summary>
        Friend Function Sweep(engine As Resources, app As Object, params As String(), results As String(), independent As Boolean,
                              oneAtATime As Boolean, major As Integer, minor As Integer) As List(Of Double())
            If independent AndAlso params.Length <> 2 Then Throw New ArgumentException("Two parameters vary independently.")
            Dim keys = params.Select(Function(p) Key(OfCell(app.get_Range(p)))).ToArray()
            Dim cells = results.Select(Function(r) app.get_Range(r)).ToArray()
            Dim rows As New List(Of Double())
            Try
                For k = 0 To RunCount(independent, oneAtATime, params.Length, major, minor) - 1
                    engine.OptTicks = Ticks(k, keys, independent, oneAtATime, major, minor)
                    app.Calculate()
                    rows.Add(ValuesAt(engine, app, params, engine.OptTicks).Concat(cells.Select(Function(c) If(TypeOf c.Value2 Is Double, CDbl(c.Value2), Double.NaN))).ToArray())
                Next
            Finally
                engine.OptTicks = Nothing
                app.Calculate()
            End Try
            Return rows
        End Function

        ''' <summary>Writes a report table on a new sheet after the workbook's last one, named as the add-in asks
        ''' (paramReportSheet), else by the title: the title, a heading row, then one row per run.</summary>
        Friend Sub WriteReport(engine As Resources, wb As Object, title As String, headings As IEnumerable(Of String), rows As List(Of Double()))
            Dim ws As Object = wb.Worksheets.Add()
            Dim name = engine.getStorage("paramReportSheet")
            ws.Name = If(String.IsNullOrEmpty(name), title, name)
            ws.Cells.get_Item(1, 1).Value2 = title
            For Each h In headings.Select(Function(s, j) New With {s, j})
                ws.Cells.get_Item(3, h.j + 1).Value2 = h.s
            Next
            For i = 0 To rows.Count - 1
                For j = 0 To rows(i).Length - 1
                    ws.Cells.get_Item(4 + i, j + 1).Value2 = rows(i)(j)
                Next
            Next
        End Sub

        ''' <summary>A statistic of trials (the add-in's MultiSimChartType bit), with the arguments of SetArguments:
        ''' mean and standard deviation confidence, trials confidence and tolerance, semivariance power and target,
        ''' semideviation power and target, value at risk, conditional value at risk and percentile (in %), target.
        ''' NaN for a statistic this engine does not compute.</summary>
        Friend Function StatValue(type As Integer, t As Double(), a As Double()) As Double
            Dim s As New Statistics(t)
            If s.NumValues = 0 Then Return Double.NaN
            Select Case type
                Case 1 : Return s.Minimum(0)
                Case 2 : Return s.Maximum(0)
                Case 4 : Return s.Mean(0)
                Case 8 : Return s.StdDev(0)
                Case 16 : Return s.Variance(0)
                Case 32 : Return s.Skewness(0)
                Case 64 : Return s.Kurtosis(0)
                Case 128 : Return s.Mode(0)
                Case 256 : Return s.MeanAbsDev(0)
                Case 512 : Return s.CoeffVar(0)
                Case 1024 : Return s.StdErr(0)
                Case 2048 : Return s.MeanCI(a(0))(0)
                Case 4096 : Return s.StdDevCI(a(1))(0)
                Case 16384 : Return s.SemiVariance(CInt(a(4)), a(5))(0)
                Case 32768 : Return s.SemiDeviation(CInt(a(6)), a(7))(0)
                Case 65536 : Return s.ValueAtRisk(a(8) / 100)(0)
                Case 131072 : Return s.CondValueAtRisk(a(9) / 100)(0)
                Case 262144 : Return s.ExpLoss(0)
                Case 524288 : Return s.ExpLossRatio(0)
                Case 1048576 : Return s.ExpGain(0)
                Case 2097152 : Return s.ExpGainRatio(0)
                Case 4194304 : Return s.ExpValMargin(0)
                Case 8388608 : Return s.Percentile(a(10) / 100)(0)
                Case 16777216 : Return s.Maximum(0) - s.Minimum(0)
                Case 33554432 : Return s.Target(a(11))(0)
                Case 67108864 : Return s.Median(0)
            End Select
            Return Double.NaN
        End Function
    End Module

    ''' <summary>A parameter cell's values over a run of NumTicks.</summary>
    Public Class Parameter
        Private ReadOnly _engine As Resources
        Private _cell As String
        Private _values As Double() = New Double() {}

        Friend Sub New(engine As Resources)
            _engine = engine
        End Sub

        Public Property NumTicks As Integer = 2

        Public Sub Init(Range As Object)
            _cell = OfCell(_engine.Application.get_Range(CStr(Range)))
        End Sub

        Public Sub Parse()
            Dim f As Func(Of Integer, Double()) = Nothing
            If Not _engine.ParamValues.TryGetValue(Key(_cell), f) Then Throw New ArgumentException(_cell & " is not a parameter.")
            _values = f(NumTicks)
        End Sub

        Public ReadOnly Property AllValues As Object
            Get
                Return New DoubleMatrix(1, _values.Length, _values)
            End Get
        End Property
    End Class

    ''' <summary>A batch of simulations: one per run, with the parameters (PsiSimParam cells) at the run's ticks; the
    ''' workbook keeps the runs as its simulations (as the runs of a cluster).</summary>
    Public Class SimPlot
        Private ReadOnly _engine As Resources
        Private _runs As New List(Of Double())
        Private _args As Double() = {0.95, 0.95, 0.95, 0.5, 2, Double.PositiveInfinity, 2, Double.PositiveInfinity, 95, 95, 95, 0}

        Friend Sub New(engine As Resources)
            _engine = engine
        End Sub

        Public Property Model As Object
        Public Property Statistic As Integer
        Public Property ResultCells As String() = New String() {}
        Public Property Parameters As String() = New String() {}
        Public Property VaryIndependent As Boolean
        Public Property ParamSensitivity As Boolean
        Public Property MajorAxis As Integer = 10
        Public Property MinorAxis As Integer = 5
        ''' <summary>Told of each run before it starts (counted from 1); a reply other than 0 stops the batch.</summary>
        Public Property SimEvaluator As Object
        ''' <summary>0 when every run finished, else the evaluator's reply that stopped the batch.</summary>
        Public ReadOnly Property SimValue As Integer
        Public ReadOnly Property [Error] As String = ""

        Public ReadOnly Property NumSims As Integer
            Get
                Return RunCount(VaryIndependent, ParamSensitivity, Parameters.Length, MajorAxis, MinorAxis)
            End Get
        End Property

        Public Sub SetArguments(MeanCI As Double, StdDevCI As Double, CITrialsConf As Double, CITrialsTol As Double, SemiVarPower As Integer,
                                SemiVarTarget As Double, SemiDevPower As Integer, SemiDevTarget As Double, VaR As Integer, CVaR As Integer,
                                Trials As Integer, Target As Double)
            _args = {MeanCI, StdDevCI, CITrialsConf, CITrialsTol, SemiVarPower, SemiVarTarget, SemiDevPower, SemiDevTarget, VaR, CVaR, Trials, Target}
        End Sub

        Public Sub Simulate()
            _Error = "" : _SimValue = 0
            Dim app As Object = Model.Application
            Dim m = _engine.ModelOf(Model)
            m.Scan()
            Dim keys = Parameters.Select(Function(p) Key(OfCell(app.get_Range(p)))).ToArray()
            Dim result = Key(OfCell(app.get_Range(ResultCells(0))))
            If VaryIndependent AndAlso keys.Length <> 2 Then _Error = "Two parameters vary independently." : Throw New ArgumentException(_Error)
            Dim runs As New List(Of Dictionary(Of String, Double()))
            _runs.Clear()
            m.NumSimulations = 1
            Try
                For k = 0 To NumSims - 1
                    If SimEvaluator IsNot Nothing Then
                        Dim reply As Integer = CInt(SimEvaluator.PerformSim(k + 1))
                        If reply <> 0 Then _SimValue = reply : Exit For
                    End If
                    _engine.OptTicks = Ticks(k, keys, VaryIndependent, ParamSensitivity, MajorAxis, MinorAxis)
                    If _engine.RunSimulation(m) <> 0 Then _Error = _engine.LastError : Throw New InvalidOperationException(_Error)
                    runs.Add(m.SimTrials(0))
                    _runs.Add(m.TrialsOf(result))
                Next
            Finally
                _engine.OptTicks = Nothing
                If runs.Count > 0 Then m.SimTrials = runs : m.SimIndex = 0 : m.NumSimulations = runs.Count
                app.Calculate()
            End Try
        End Sub

        Private Function Matrix(type As Integer) As Double(,)
            Dim rows As Integer = If(VaryIndependent, MajorAxis, If(ParamSensitivity, Parameters.Length, 1))
            Dim cols As Integer = If(VaryIndependent, MinorAxis, MajorAxis)
            Dim v(rows - 1, cols - 1) As Double
            For k = 0 To _runs.Count - 1
                v(k \ cols, k Mod cols) = StatValue(type, _runs(k), _args)
            Next
            Return v
        End Function

        ''' <summary>The statistic of each run's trials: one row of runs, a row per parameter one at a time, or a row per
        ''' major and a column per minor value.</summary>
        Public ReadOnly Property Values As Object
            Get
                Dim v = Matrix(Statistic)
                Return New DoubleMatrix(v.GetLength(0), v.GetLength(1), v.Cast(Of Double)().ToArray())
            End Get
        End Property

        ''' <summary>The report: per run the parameters' values and each statistic of the type's bits (the add-in's
        ''' enumeration).</summary>
        Public Sub DoReport(statType As Object)
            Dim type = CInt(statType)
            Dim app As Object = Model.Application
            Dim keys = Parameters.Select(Function(p) Key(OfCell(app.get_Range(p)))).ToArray()
            Dim stats = Enumerable.Range(0, 31).Select(Function(b) 1 << b).Where(Function(b) (type And b) <> 0).ToArray()
            Dim rows = Enumerable.Range(0, _runs.Count).Select(Function(k) ValuesAt(_engine, app, Parameters, Ticks(k, keys, VaryIndependent, ParamSensitivity, MajorAxis, MinorAxis)).
                Concat(stats.Select(Function(b) StatValue(b, _runs(k), _args))).ToArray()).ToList()
            WriteReport(_engine, Model, "Parameter Analysis", Parameters.Concat(stats.Select(Function(b) ResultCells(0) & " " & StatName(b))), rows)
        End Sub

        Private Shared Function StatName(bit As Integer) As String
            Dim names = {"Minimum", "Maximum", "Mean", "StdDev", "Variance", "Skewness", "Kurtosis", "Mode", "MeanAbsDev", "CoeffVar", "StdErr",
                "MeanCI", "StdDevCI", "CITrials", "SemiVariance", "SemiDeviation", "ValueAtRisk", "CondValueAtRisk", "ExpLoss", "ExpLossRatio",
                "ExpGain", "ExpGainRatio", "ExpValMargin", "Percentile", "Range", "Target", "Median"}
            Dim i = CInt(Math.Log(bit, 2))
            Return If(i < names.Length, names(i), CStr(bit))
        End Function
    End Class

    ''' <summary>The cells a sensitivity analysis reports: the workbook's formula cells whose values move when its
    ''' PsiSenParam cells go from their lower to their upper values; and the selection, when it is a formula cell.</summary>
    Public Class SenValuesFinder
        Private ReadOnly _engine As Resources
        Private ReadOnly _found As New List(Of String)
        Private _wb As Object

        Friend Sub New(engine As Resources)
            _engine = engine
        End Sub

        Public Property Workbook As Object
            Get
                Return _wb
            End Get
            Set(value As Object)
                _wb = value
                _found.Clear()
                Dim finder As New ParamsFinder() With {.Workbook = value, .ParamType = 2}
                finder.DoFind()
                Dim params = Enumerable.Range(0, finder.Count).Select(Function(i) Key(finder(i))).ToArray()
                If params.Length = 0 Then Return
                Dim formulas As New List(Of Object)
                For Each ws As Object In value.Worksheets
                    For Each c As Object In ws.UsedRange.Cells
                        If CBool(c.HasFormula) AndAlso Not params.Contains(Key(OfCell(c))) Then formulas.Add(c)
                    Next
                Next
                Dim app As Object = value.Application
                Dim at = Function(tick As Integer)
                             _engine.OptTicks = params.ToDictionary(Function(p) p, Function(p) New Integer() {tick, 2})
                             app.Calculate()
                             Return formulas.Select(Function(c) c.Value2).ToArray()
                         End Function
                Try
                    Dim lo = at(0), hi = at(1)
                    For i = 0 To formulas.Count - 1
                        If Not Equals(lo(i), hi(i)) Then _found.Add(OfCell(formulas(i)))
                    Next
                Finally
                    _engine.OptTicks = Nothing
                    app.Calculate()
                End Try
            End Set
        End Property

        Public ReadOnly Property Count As Integer
            Get
                Return _found.Count
            End Get
        End Property

        Public ReadOnly Property Item(Index As Integer) As String
            Get
                Return _found(Index)
            End Get
        End Property

        Public ReadOnly Property Selection As String
            Get
                Dim s As Object = _wb.Application.Selection
                Return If(s IsNot Nothing AndAlso CBool(s.get_Item(1, 1).HasFormula), OfCell(s.get_Item(1, 1)), "")
            End Get
        End Property
    End Class

    ''' <summary>The report of a sensitivity analysis: the result cells' values at each run's ticks of the parameters
    ''' (PsiSenParam cells), all together or two independently.</summary>
    Public Class SensitivityAnalysis
        Private ReadOnly _engine As Resources

        Friend Sub New(engine As Resources)
            _engine = engine
        End Sub

        Public Property ReportType As Integer
        Public Property ResultCells As String() = New String() {}
        Public Property ParamCells As String() = New String() {}
        Public Property VaryIndepend As Boolean
        Public Property MajorAxis As Integer = 10
        Public Property MinorAxis As Integer = 5
        Public Property Name As String = ""

        Public Sub DoReport()
            Dim app As Object = _engine.Application
            Dim rows = Sweep(_engine, app, ParamCells, ResultCells, VaryIndepend, False, MajorAxis, If(VaryIndepend, MinorAxis, 1))
            WriteReport(_engine, app.get_Range(ResultCells(0)).Worksheet.Parent, If(Name = "", "Sensitivity Analysis", Name), ParamCells.Concat(ResultCells), rows)
        End Sub
    End Class

End Namespace
