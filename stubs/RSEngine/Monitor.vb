' Part of the engine stand-in: the monitored cells of a worksheet's model, by kind (1 the decision variables of
' solver_adj, 2 the constraints' cells solver_lhs1 to solver_lhs{solver_num}, 4 the objective solver_opt; this engine
' has no monitored-value functions, kind 8), and the values the last batch of optimizations (OptPlot) left in them,
' one per optimization with its status.
Namespace RSEngine

    Public Class MonitorValuesCollection
        Private ReadOnly _engine As Resources
        Private ReadOnly _items As New List(Of MonitorValues)

        Friend Sub New(engine As Resources)
            _engine = engine
        End Sub

        Public Property UseLastOptimizationValues As Boolean = True

        ''' <summary>What a worksheet's name (a solver name) refers to, without its '='; Nothing when it has none.</summary>
        Friend Shared Function SheetName(sheet As Object, name As String) As String
            Try
                Return CStr(sheet.Names.Item(name).RefersTo).TrimStart("="c).Trim()
            Catch ex As ArgumentException
                Return Nothing
            End Try
        End Function

        ''' <summary>The worksheet's names of a kind's cells, one range each.</summary>
        Friend Shared Function Ranges(Worksheet As Object, kind As Integer) As List(Of String)
            Dim name = Function(s As String) SheetName(Worksheet, s)
            Dim l As New List(Of String)
            If (kind And 1) <> 0 AndAlso name("solver_adj") IsNot Nothing Then l.AddRange(name("solver_adj").Split(","c).Select(Function(s) s.Trim()))
            If (kind And 2) <> 0 Then
                Dim num As Integer
                Integer.TryParse(If(name("solver_num"), "0"), num)
                For k = 1 To num
                    If name("solver_lhs" & k) IsNot Nothing Then l.Add(name("solver_lhs" & k))
                Next
            End If
            If (kind And 4) <> 0 AndAlso name("solver_opt") IsNot Nothing Then l.Add(name("solver_opt"))
            Return l
        End Function

        ''' <summary>The monitors of the kinds (bits) on the worksheet: those with values from the last optimizations, or
        ''' all with bAlwaysInclude. The kinds come as the add-in's enumeration.</summary>
        Public Sub Init(Worksheet As Object, Optional nValue As Object = 15, Optional bAlwaysInclude As Boolean = False)
            _items.Clear()
            For Each kind In {1, 2, 4}.Where(Function(k) (CInt(nValue) And k) <> 0)
                For Each r In Ranges(Worksheet, kind)
                    Dim cells = CType(Worksheet.Application.get_Range(r).Cells, IEnumerable).Cast(Of Object)().ToList()
                    Dim m As New MonitorValues(_engine, r, kind, cells)
                    If bAlwaysInclude OrElse m.NumOpt > 0 Then _items.Add(m)
                Next
            Next
        End Sub

        Friend Sub Add(m As MonitorValues)
            _items.Add(m)
        End Sub

        Public ReadOnly Property Count As Integer
            Get
                Return _items.Count
            End Get
        End Property

        Public ReadOnly Property Item(Index As Object) As Object
            Get
                Return _items(CInt(Index))
            End Get
        End Property
    End Class

    ''' <summary>A monitored range: a range of several cells has one child per cell.</summary>
    Public Class MonitorValues
        Private ReadOnly _engine As Resources
        Private ReadOnly _cells As List(Of Object)

        Friend Sub New(engine As Resources, range As String, kind As Integer, cells As List(Of Object))
            _engine = engine : Me.Range = range : MonitorType = kind : _cells = cells
        End Sub

        Public ReadOnly Property Range As String
        Public ReadOnly Property MonitorType As Integer
        ''' <summary>The optimization whose values are read, from 1.</summary>
        Public Property OptIndex As Integer = 1

        Public ReadOnly Property Size As Integer
            Get
                Return _cells.Count
            End Get
        End Property

        Public ReadOnly Property NumOpt As Integer
            Get
                Return If(_cells.Count = 0 OrElse _engine.OptStatus Is Nothing OrElse Not _engine.OptValues.ContainsKey(Key(OfCell(_cells(0)))), 0, _engine.OptStatus.Length)
            End Get
        End Property

        ''' <summary>The status of the optimization at OptIndex (0: optimal); -10 when there is none.</summary>
        Public ReadOnly Property Status As Integer
            Get
                Return If(OptIndex >= 1 AndAlso OptIndex <= NumOpt, _engine.OptStatus(OptIndex - 1), -10)
            End Get
        End Property

        Public ReadOnly Property Value As Object
            Get
                Return New DoubleBufferRO(_cells.Select(Function(c) If(Status = -10, Double.NaN, _engine.OptValues(Key(OfCell(c)))(OptIndex - 1))).ToArray())
            End Get
        End Property

        Public ReadOnly Property HasChildren As Boolean
            Get
                Return _cells.Count > 1
            End Get
        End Property

        Public ReadOnly Property Children As Object
            Get
                Dim col As New MonitorValuesCollection(_engine)
                For Each c In _cells
                    col.Add(New MonitorValues(_engine, OfCell(c), MonitorType, New List(Of Object) From {c}))
                Next
                Return col
            End Get
        End Property
    End Class

End Namespace

Namespace RSEngine

    ''' <summary>A function of a worksheet's optimization model, its objective (type 4) or the cells of a constraint
    ''' (8), with its value in each optimization of the last batch (OptPlot) on its workbook. This engine has no
    ''' optimizer, so it computes no dual values (NaN).</summary>
    Public Class OptFunction
        Private ReadOnly _p As Problem
        Friend ReadOnly Lower As Double, Upper As Double

        Friend Sub New(p As Problem, cell As Object, type As Integer, lower As Double, upper As Double)
            _p = p : Name = OfCell(cell) : FunctionType = type : Me.Lower = lower : Me.Upper = upper
        End Sub

        Public ReadOnly Property Name As String
        Public ReadOnly Property FunctionType As Integer
        Public ReadOnly Property IsVarBound As Boolean = False

        ''' <summary>Its value in the problem's optimization (Solver.OptimizationIndex).</summary>
        Private ReadOnly Property Value As Double
            Get
                Dim v As Double() = Nothing
                If _p.Solver.NumOptimizations = 0 OrElse Not _p.Root.OptValues.TryGetValue(Key(Name), v) Then Return Double.NaN
                Return v(_p.Solver.OptimizationIndex)
            End Get
        End Property

        Public ReadOnly Property FinalValue As Object
            Get
                Return New DoubleBufferRO({Value})
            End Get
        End Property

        Public ReadOnly Property LowerBound As Object
            Get
                Return New VariantBuffer(New Object() {Lower})
            End Get
        End Property

        Public ReadOnly Property UpperBound As Object
            Get
                Return New VariantBuffer(New Object() {Upper})
            End Get
        End Property

        ''' <summary>The distance of the value from its nearer bound, and 1 when that is 0 (binding), else 0.</summary>
        Public ReadOnly Property Slack As Object
            Get
                Return New DoubleBufferRO({Math.Min(Math.Abs(Value - Lower), Math.Abs(Upper - Value))})
            End Get
        End Property

        Public ReadOnly Property Binding As Object
            Get
                Return New DoubleBufferRO({If(Math.Min(Math.Abs(Value - Lower), Math.Abs(Upper - Value)) < 0.000000001, 1.0, 0.0)})
            End Get
        End Property

        Public ReadOnly Property DualValue As Object
            Get
                Return New DoubleBufferRO({Double.NaN})
            End Get
        End Property

        Public ReadOnly Property DualUpper As Object
            Get
                Return DualValue
            End Get
        End Property

        Public ReadOnly Property DualLower As Object
            Get
                Return DualValue
            End Get
        End Property

        ''' <summary>The objective and the constraints' cells of the worksheet: bounds from each constraint's relation (1
        ''' &lt;=, 2 =, 3 &gt;=) and right-hand side (a number or a cell), +-1e30 where there is none.</summary>
        Friend Shared Function OfSheet(p As Problem, sheet As Object) As List(Of OptFunction)
            Dim l As New List(Of OptFunction)
            Dim app As Object = sheet.Application
            For Each r In MonitorValuesCollection.Ranges(sheet, 4)
                For Each c As Object In app.get_Range(r).Cells : l.Add(New OptFunction(p, c, 4, DistCatalog.MINF, DistCatalog.PINF)) : Next
            Next
            Dim name = Function(s As String) MonitorValuesCollection.SheetName(sheet, s)
            Dim num As Integer
            Integer.TryParse(If(name("solver_num"), "0"), num)
            For k = 1 To num
                Dim lhs = name("solver_lhs" & k), rhs = name("solver_rhs" & k), rel = name("solver_rel" & k)
                If lhs Is Nothing Then Continue For
                Dim v As Double
                If Not Double.TryParse(rhs, Globalization.NumberStyles.Float, Globalization.CultureInfo.InvariantCulture, v) Then
                    Dim o As Object = app.get_Range(rhs).get_Item(1, 1).Value2
                    v = If(TypeOf o Is Double, CDbl(o), Double.NaN)
                End If
                For Each c As Object In app.get_Range(lhs).Cells
                    l.Add(New OptFunction(p, c, 8, If(rel = "3" OrElse rel = "2", v, DistCatalog.MINF), If(rel = "1" OrElse rel = "2", v, DistCatalog.PINF)))
                Next
            Next
            Return l
        End Function
    End Class

    ''' <summary>Values of any kind, read as numbers.</summary>
    Public Class VariantBuffer
        Private ReadOnly _values As Object()

        Friend Sub New(values As Object())
            _values = values
        End Sub

        Default Public ReadOnly Property Item(Index As Integer) As Object
            Get
                Return _values(Index)
            End Get
        End Property

        Public ReadOnly Property AsDouble(Index As Integer) As Double
            Get
                Return CDbl(_values(Index))
            End Get
        End Property
    End Class

End Namespace
