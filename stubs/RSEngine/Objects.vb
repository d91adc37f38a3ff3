' Stands in for the native engine's small objects that the add-in reaches by name: value buffers, matrices,
' distributions and their properties, statistic properties and the engine constants.
Namespace RSEngine

    ''' <summary>Read-write buffer of doubles over an array held elsewhere; writes go to that array.</summary>
    Public Class DoubleBuffer
        Private ReadOnly _get As Func(Of Double())
        Private ReadOnly _changed As Action

        Friend Sub New(getter As Func(Of Double()), changed As Action)
            _get = getter : _changed = changed
        End Sub

        Default Public Property Item(Index As Integer) As Double
            Get
                Return _get()(Index)
            End Get
            Set(value As Double)
                _get()(Index) = value
                If _changed IsNot Nothing Then _changed()
            End Set
        End Property

        Public Property Array As Double()
            Get
                Return DirectCast(_get().Clone(), Double())
            End Get
            Set(value As Double())
                Dim a = _get()
                System.Array.Copy(value, a, Math.Min(a.Length, value.Length))
                If _changed IsNot Nothing Then _changed()
            End Set
        End Property
    End Class

    ''' <summary>Read-only buffer of doubles.</summary>
    Public Class DoubleBufferRO
        Private ReadOnly _values As Double()

        Friend Sub New(values As Double())
            _values = values
        End Sub

        Default Public ReadOnly Property Item(Index As Integer) As Double
            Get
                Return _values(Index)
            End Get
        End Property

        Public ReadOnly Property Array As Double()
            Get
                Return DirectCast(_values.Clone(), Double())
            End Get
        End Property
    End Class

    ''' <summary>Read-only buffer of strings.</summary>
    Public Class StringBufferRO
        Private ReadOnly _values As String()

        Friend Sub New(values As String())
            _values = values
        End Sub

        Default Public ReadOnly Property Item(Index As Integer) As String
            Get
                Return _values(Index)
            End Get
        End Property

        Public ReadOnly Property Array As String()
            Get
                Return DirectCast(_values.Clone(), String())
            End Get
        End Property
    End Class

    ''' <summary>Dense matrix of doubles, stored by row.</summary>
    Public Class DoubleMatrix
        Private _rows As Integer, _cols As Integer
        Private _values As Double() = New Double() {}

        Public Sub New()
        End Sub

        Friend Sub New(rows As Integer, cols As Integer, values As Double())
            _rows = rows : _cols = cols : _values = values
        End Sub

        Public Sub Create(Rows As Integer, Columns As Integer)
            _rows = Rows : _cols = Columns : _values = New Double(Rows * Columns - 1) {}
        End Sub

        Public Sub Clear()
            _rows = 0 : _cols = 0 : _values = New Double() {}
        End Sub

        Public ReadOnly Property IsEmpty As Boolean
            Get
                Return _values.Length = 0
            End Get
        End Property

        Public ReadOnly Property IsSparse As Boolean
            Get
                Return False
            End Get
        End Property

        ''' <summary>1: by row.</summary>
        Public ReadOnly Property ArrayOrder As Integer
            Get
                Return 1
            End Get
        End Property

        Public ReadOnly Property Rows As Integer
            Get
                Return _rows
            End Get
        End Property

        Public ReadOnly Property Columns As Integer
            Get
                Return _cols
            End Get
        End Property

        Public ReadOnly Property NumElements As Integer
            Get
                Return _values.Length
            End Get
        End Property

        Public ReadOnly Property InternalValues As Double()
            Get
                Return _values
            End Get
        End Property

        Public Property Value(Row As Integer, Column As Integer) As Double
            Get
                Return _values(Row * _cols + Column)
            End Get
            Set(v As Double)
                _values(Row * _cols + Column) = v
            End Set
        End Property
    End Class

    ''' <summary>The engine's bounds for "no bound".</summary>
    Public Class Constants
        Public ReadOnly Property PINF As Double
            Get
                Return DistCatalog.PINF
            End Get
        End Property
        Public ReadOnly Property MINF As Double
            Get
                Return DistCatalog.MINF
            End Get
        End Property
    End Class

    ''' <summary>A probability distribution: type, parameters and control parameters in, values out.</summary>
    Public Class Distribution
        Friend State As New DistState(Nothing, New Double() {})

        Public Property DistType As Integer
            Get
                Return If(State.Info Is Nothing, 0, State.Info.TypeId)
            End Get
            Set(value As Integer)
                Dim info As DistInfo = Nothing
                If value <> 0 Then
                    info = ByType(value)
                    If info Is Nothing Then Throw New NotSupportedException("Distribution type " & value & " is not supported.")
                End If
                State = New DistState(info, If(info Is Nothing, New Double() {}, DirectCast(info.Defaults.Clone(), Double())))
            End Set
        End Property

        Public ReadOnly Property Name As String
            Get
                Return If(State.Info Is Nothing, "", State.Info.Name)
            End Get
        End Property

        Public Property NumParams As Integer
            Get
                Return State.Params.Length
            End Get
            Set(value As Integer)
                Dim old = State.Params
                Dim p(value - 1) As Double
                For i = 0 To value - 1
                    p(i) = If(i < old.Length, old(i), Double.NaN)
                Next
                State.Params = p
                State.Changed()
            End Set
        End Property

        Public ReadOnly Property NumControlParams As Integer
            Get
                Return State.Controls.Length
            End Get
        End Property

        Public ReadOnly Property Params As DoubleBuffer
            Get
                Return New DoubleBuffer(Function() State.Params, AddressOf State.Changed)
            End Get
        End Property

        Public ReadOnly Property ControlParams As DoubleBuffer
            Get
                Return New DoubleBuffer(Function() State.Controls, AddressOf State.Changed)
            End Get
        End Property

        Public ReadOnly Property ArgsValid As Boolean
            Get
                Return State.Info IsNot Nothing AndAlso State.ArgsValid
            End Get
        End Property

        Public ReadOnly Property Mean As Double
            Get
                Return State.Moments()(0)
            End Get
        End Property

        Public ReadOnly Property Variance As Double
            Get
                Return State.Moments()(1)
            End Get
        End Property

        Public ReadOnly Property Skewness As Double
            Get
                Return State.Moments()(2)
            End Get
        End Property

        Public ReadOnly Property Kurtosis As Double
            Get
                Return State.Moments()(3)
            End Get
        End Property

        Public ReadOnly Property Mode As Double
            Get
                Return State.Mode
            End Get
        End Property

        Public ReadOnly Property Median As Double
            Get
                Return State.Inverse(0.5)
            End Get
        End Property

        Public ReadOnly Property LowerBound As Double
            Get
                Return State.LowerBound
            End Get
        End Property

        Public ReadOnly Property UpperBound As Double
            Get
                Return State.UpperBound
            End Get
        End Property

        ''' <summary>A fit's density, cumulative and inverse are those before its shift (ControlParams(0)).</summary>
        Public Function PDF(X As Double) As Double
            Return State.Pdf(X + FitShift)
        End Function

        Public Function CDF(X As Double) As Double
            Return State.Cdf(X + FitShift)
        End Function

        Public Function CDFInv(F As Double) As Double
            Return State.Inverse(F) - FitShift
        End Function

        Private ReadOnly Property FitShift As Double
            Get
                Return If(Sample Is Nothing, 0, State.Shift)
            End Get
        End Property

        ' Fitting (see Fitting.vb): the sample, whether it is tested for independence, and a fit's goodness.

        Friend Sample As Double()
        Private _sampleTest As Boolean

        Public Sub InitSample(SampleOrSize As Object, Optional SampleTest As Boolean = False, Optional Occur As Object = Nothing)
            Sample = CType(SampleOrSize, Double())
            _sampleTest = SampleTest
        End Sub

        Public Property FitStatistic As Double = Double.NaN
        Public Property FitLimit As Double = Double.NaN
        ''' <summary>With the sample tested, its lag-1 autocorrelation; else NaN.</summary>
        Public Property IndepTest As Double = Double.NaN

        Public Function AutoFitAll(Continuous As Boolean, SortType As Integer, Shift As Boolean) As Object
            Dim col = Fitting.AutoFitAll(Sample, Continuous, Shift, If(_sampleTest, Fitting.Autocorrelation(Sample), Double.NaN))
            col.Sort(SortType)
            Return col
        End Function

        Public Function FitMetalogDistAll(Sample As Double(), Probs As Double(), Rank As Integer, lb As Double, ub As Double,
                                          Continuous As Boolean, SortType As Integer, Shift As Boolean, IndepTest As Boolean) As Object
            Dim col = Fitting.FitMetalogAll(Sample, Probs, Rank, lb, ub, If(IndepTest, Fitting.Autocorrelation(Sample), Double.NaN))
            col.Sort(SortType)
            Return col
        End Function

        Public Sub ComputeBounds(Type As Integer, Lower As Double, Upper As Double, ByRef CalcLower As Double, ByRef CalcUpper As Double)
            State.ComputeBounds(Type, Lower, Upper, CalcLower, CalcUpper)
        End Sub
    End Class

    ''' <summary>What the engine knows about a distribution type: names, parameters and their ranges.</summary>
    Public Class DistributionProperty
        Private _info As DistInfo

        Public Sub Init(Val As Integer)
            DistType = Val
        End Sub

        ''' <summary>Setting a type this engine does not have throws, as the add-in expects when it lists the types.</summary>
        Public Property DistType As Integer
            Get
                Return If(_info Is Nothing, 0, _info.TypeId)
            End Get
            Set(value As Integer)
                Dim info = ByType(value)
                If info Is Nothing Then Throw New NotSupportedException("Distribution type " & value & " is not supported.")
                _info = info
            End Set
        End Property

        ''' <summary>Setting a name this engine does not know leaves the type None.</summary>
        Public Property FcnName As String
            Get
                Return If(_info Is Nothing, "", _info.FcnName)
            End Get
            Set(value As String)
                _info = ByName(If(value, "").Trim())
            End Set
        End Property

        Public ReadOnly Property AltFcnName As String
            Get
                Return ""
            End Get
        End Property

        Public ReadOnly Property NumAltParams As Integer
            Get
                Return 0
            End Get
        End Property

        Public ReadOnly Property DistName As String
            Get
                Return If(_info Is Nothing, "", _info.Name)
            End Get
        End Property

        Public ReadOnly Property Continuous As Boolean
            Get
                Return _info IsNot Nothing AndAlso _info.Continuous
            End Get
        End Property

        Public ReadOnly Property Custom As Boolean
            Get
                Return False
            End Get
        End Property

        Public ReadOnly Property NumParams As Integer
            Get
                Return If(_info Is Nothing, 0, _info.ParamNames.Length)
            End Get
        End Property

        Public ReadOnly Property ParamNames As StringBufferRO
            Get
                Return New StringBufferRO(If(_info Is Nothing, New String() {}, _info.ParamNames))
            End Get
        End Property

        ''' <summary>The parameters' symbols: this engine writes each parameter by its name.</summary>
        Public ReadOnly Property ParamSymbols As StringBufferRO
            Get
                Return New StringBufferRO(If(_info Is Nothing, New String() {}, _info.ParamNames))
            End Get
        End Property

        Public ReadOnly Property ParamLower As DoubleBufferRO
            Get
                Return New DoubleBufferRO(If(_info Is Nothing, New Double() {}, _info.ParamLower))
            End Get
        End Property

        Public ReadOnly Property ParamUpper As DoubleBufferRO
            Get
                Return New DoubleBufferRO(If(_info Is Nothing, New Double() {}, _info.ParamUpper))
            End Get
        End Property

        Public ReadOnly Property ControlParamNames As StringBufferRO
            Get
                Return New StringBufferRO(ControlNames)
            End Get
        End Property
    End Class

    ''' <summary>What the engine knows about a statistic function: its type number and its worksheet function name.</summary>
    Public Class StatisticsProperty
        Private _type As Integer

        ' Statistic type numbers, as the add-in numbers them, with the function names this engine answers.
        Friend Shared ReadOnly Names As New Dictionary(Of Integer, String) From {
            {1, "PsiKurtosis"}, {2, "PsiMax"}, {3, "PsiMean"}, {4, "PsiMin"}, {5, "PsiMode"}, {6, "PsiPercentile"}, {7, "PsiRange"},
            {8, "PsiSkewness"}, {9, "PsiStdDev"}, {10, "PsiTarget"}, {11, "PsiVariance"}, {12, "PsiAbsDev"},
            {13, "PsiBVar"}, {14, "PsiCVaR"}, {16, "PsiSemiVar"}, {15, "PsiSemiDev"}, {19, "PsiMeanCI"}, {20, "PsiStdDevCI"},
            {27, "PsiMedian"}, {28, "PsiStdErr"}, {31, "PsiCount"}, {32, "PsiExpGain"}, {33, "PsiExpGainRatio"},
            {34, "PsiExpLoss"}, {35, "PsiExpLossRatio"}, {36, "PsiExpValMargin"}}

        Public Sub Init(Val As Integer)
            StatType = Val
        End Sub

        Public Property StatType As Integer
            Get
                Return _type
            End Get
            Set(value As Integer)
                If Not Names.ContainsKey(value) Then Throw New NotSupportedException("Statistic type " & value & " is not supported.")
                _type = value
            End Set
        End Property

        Public ReadOnly Property FcnName As String
            Get
                Return Names(_type)
            End Get
        End Property

        Public ReadOnly Property StatName As String
            Get
                Return Names(_type).Substring(3)
            End Get
        End Property

        Public ReadOnly Property NumParams As Integer
            Get
                Return ParamCount(_type)
            End Get
        End Property

        ''' <summary>The arguments of a statistic of that type after its cell: 1 for a percentile, target or confidence.</summary>
        Friend Shared Function ParamCount(type As Integer) As Integer
            Return If(type = 6 OrElse type = 10 OrElse type = 13 OrElse type = 14 OrElse type = 19 OrElse type = 20, 1, 0)
        End Function
    End Class

End Namespace
