' Part of the engine stand-in: the result cube. A workbook's parametric dimensions are its PsiOptParam and PsiSenParam
' cells, active in optimization and in sensitivity analysis, over DimPoints values from lower to upper (none is active
' in simulation: PsiSimParam cells vary from one simulation to the next, not within one). A cube gives a result cell
' over one or two dimensions, recalculated with the parameters at those values. The cube outputs are the cells calling
' PsiCubeOutput.
Imports System.Text.RegularExpressions

Namespace RSEngine

    Public Class SolverDimensionCollection
        Private ReadOnly _engine As Resources
        Private ReadOnly _dims As New List(Of SolverDimension)

        Friend Sub New(engine As Resources)
            _engine = engine
        End Sub

        Public Sub Init(wkb As Object)
            _dims.Clear()
            For Each c In CellsCalling(wkb, {"PsiOptParam", "PsiSenParam"})
                Dim m = Regex.Match(CStr(c.Formula), "(?<![A-Za-z0-9_.])Psi(Opt|Sen)Param\s*\(", RegexOptions.IgnoreCase)
                _dims.Add(New SolverDimension(_engine, c, m.Groups(1).Value.ToLowerInvariant(), _dims.Count))
            Next
        End Sub

        Public ReadOnly Property Count As Integer
            Get
                Return _dims.Count
            End Get
        End Property

        ''' <summary>By position (from 0) or name.</summary>
        Public ReadOnly Property Item(Index As Object) As Object
            Get
                If TypeOf Index Is String Then Return _dims.First(Function(d) String.Compare(d.Name, CStr(Index), True) = 0)
                Return _dims(CInt(Index))
            End Get
        End Property
    End Class

    Public Class SolverDimension
        ''' <summary>The values of an optimization or sensitivity parameter's dimension.</summary>
        Friend Const DimPoints As Integer = 11
        Private ReadOnly _engine As Resources
        Private ReadOnly _kind As String
        Private ReadOnly _values As Double()

        Friend Sub New(engine As Resources, cell As Object, kind As String, position As Integer)
            _engine = engine : _kind = kind : Me.Position = position
            Address = OfCell(cell)
            Formula = CStr(cell.Formula)
            Name = engine.GetRangeName(Address)
            Dim f As Func(Of Integer, Double()) = Nothing
            _values = If(engine.ParamValues.TryGetValue(Key(Address), f), f(DimPoints), New Double() {})
        End Sub

        Public ReadOnly Property Address As String
        Public ReadOnly Property Formula As String
        Public ReadOnly Property Name As String
        Public ReadOnly Property Position As Integer
        Public ReadOnly Property IsParametric As Boolean = True
        Public ReadOnly Property Locked As Boolean = False

        Friend ReadOnly Property ParamKey As String
            Get
                Return Key(Address)
            End Get
        End Property

        Public ReadOnly Property ActiveInSim As Boolean = False
        Public ReadOnly Property ActiveInOpt As Boolean
            Get
                Return _kind = "opt"
            End Get
        End Property
        Public ReadOnly Property ActiveInSen As Boolean
            Get
                Return _kind = "sen"
            End Get
        End Property

        Public ReadOnly Property ValuesCount As Integer
            Get
                Return _values.Length
            End Get
        End Property

        Public ReadOnly Property Values(Index As Integer) As Object
            Get
                Return _values(Index)
            End Get
        End Property

        Public Property SelectedIndex As Integer

        Public ReadOnly Property SelectedValue As Object
            Get
                Return If(ValuesCount = 0, Nothing, _values(SelectedIndex))
            End Get
        End Property
    End Class

    ''' <summary>The cube outputs of a workbook: its cells calling PsiCubeOutput.</summary>
    Public Class CubeCollection
        Private ReadOnly _engine As Resources
        Private ReadOnly _cubes As New List(Of SolverCube)

        Friend Sub New(engine As Resources)
            _engine = engine
        End Sub

        Public Sub Init(wkb As Object)
            _cubes.Clear()
            For Each c In CellsCalling(wkb, {"PsiCubeOutput"})
                _cubes.Add(New SolverCube(_engine) With {.Range = c, .Index = _cubes.Count})
            Next
        End Sub

        Public ReadOnly Property Count As Integer
            Get
                Return _cubes.Count
            End Get
        End Property

        Public ReadOnly Property Item(Index As Object) As Object
            Get
                Return _cubes(CInt(Index))
            End Get
        End Property
    End Class

    ''' <summary>A result cell over one or two dimensions.</summary>
    Public Class SolverCube
        Private ReadOnly _engine As Resources
        Private _dims As SolverDimension()
        Private _values As Double(,)

        Friend Sub New(engine As Resources)
            _engine = engine
        End Sub

        Public Property CubeType As Integer = 2
        Public Property Range As Object
        ''' <summary>The position of a cube output in its workbook's collection.</summary>
        Public Property Index As Integer

        Public Sub InitFromDimensions(Cube As Object, dims As Object, dimFilters As Object)
            Range = _engine.Application.get_Range(CStr(Cube))
            Dim all As New SolverDimensionCollection(_engine)
            all.Init(Range.Worksheet.Parent)
            _dims = CType(dims, String()).Select(Function(n) CType(all.Item(n), SolverDimension)).ToArray()
        End Sub

        ''' <summary>Computes the cube (this engine has no structural dimensions to filter by).</summary>
        Public Sub RefreshWithFilter(dimFilterVals As Object)
            Dim n0 = _dims(0).ValuesCount, n1 = If(_dims.Length > 1, _dims(1).ValuesCount, 1)
            Dim v(n0 - 1, n1 - 1) As Double
            Dim cell = Range.get_Item(1, 1)
            Dim app As Object = _engine.Application
            Try
                For i = 0 To n0 - 1
                    For j = 0 To n1 - 1
                        _engine.OptTicks = New Dictionary(Of String, Integer()) From {{_dims(0).ParamKey, {i, n0}}}
                        If _dims.Length > 1 Then _engine.OptTicks(_dims(1).ParamKey) = {j, n1}
                        app.Calculate()
                        v(i, j) = If(TypeOf cell.Value2 Is Double, CDbl(cell.Value2), Double.NaN)
                    Next
                Next
            Finally
                _engine.OptTicks = Nothing
                app.Calculate()
            End Try
            _values = v
        End Sub

        ''' <summary>The value at the indices of the dimensions' values.</summary>
        Public ReadOnly Property Value(dims As Object) As Object
            Get
                Dim at = CType(dims, Integer())
                Return _values(at(0), If(at.Length > 1, at(1), 0))
            End Get
        End Property
    End Class

End Namespace
