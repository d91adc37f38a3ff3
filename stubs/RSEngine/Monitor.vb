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

        ''' <summary>The worksheet's names of a kind's cells, one range each.</summary>
        Friend Shared Function Ranges(Worksheet As Object, kind As Integer) As List(Of String)
            Dim name = Function(s As String)
                           Try
                               Return CStr(Worksheet.Names.Item(s).RefersTo).TrimStart("="c).Trim()
                           Catch ex As ArgumentException
                               Return Nothing
                           End Try
                       End Function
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
