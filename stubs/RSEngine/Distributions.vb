' Stands in for the native engine's distribution objects (Distribution, DistributionProperty): a catalogue of the
' distributions this stand-in knows, their parameters and defaults, and the density, cumulative, inverse, moments and
' bounds of a distribution with its control parameters (shift, truncation, censoring, seed, base case).
' The base distributions are MathNet.Numerics'.
Imports MD = MathNet.Numerics.Distributions

Namespace RSEngine

    ''' <summary>One row of the catalogue: a distribution type number (as the add-in numbers them), its function name,
    ''' parameter names, default parameters and parameter ranges, and how to build the base distribution.</summary>
    Friend Class DistInfo
        Friend ReadOnly TypeId As Integer
        Friend ReadOnly Name As String
        Friend ReadOnly Continuous As Boolean
        Friend ReadOnly ParamNames As String()
        Friend ReadOnly Defaults As Double()
        Friend ReadOnly ParamLower As Double()
        Friend ReadOnly ParamUpper As Double()
        Friend ReadOnly Build As Func(Of Double(), Object)

        Friend Sub New(typeId As Integer, name As String, continuous As Boolean, paramNames As String(), defaults As Double(),
                       lower As Double(), upper As Double(), build As Func(Of Double(), Object))
            Me.TypeId = typeId : Me.Name = name : Me.Continuous = continuous : Me.ParamNames = paramNames
            Me.Defaults = defaults : Me.ParamLower = lower : Me.ParamUpper = upper : Me.Build = build
        End Sub

        Friend ReadOnly Property FcnName As String
            Get
                Return "Psi" & Name
            End Get
        End Property
    End Class

    Friend Module DistCatalog
        Friend Const PINF As Double = 1.0E+30
        Friend Const MINF As Double = -1.0E+30
        Const Inf As Double = Double.PositiveInfinity

        ''' <summary>Names of the control parameters, by position: 0 shift, 1 and 2 truncation, 3 seed, 4 and 5 censoring,
        ''' 6 base case, 8 and 9 the kinds of truncation and censoring bounds.</summary>
        Friend ReadOnly ControlNames As String() = {"Shift", "Lower Cutoff", "Upper Cutoff", "Seed", "Lower Censor",
            "Upper Censor", "BaseCase Value", "Unused", "Cut Type", "Censor Type"}

        Friend Function ControlDefaults() As Double()
            Return New Double() {0, MINF, PINF, 0, MINF, PINF, Double.NaN, 0, 0, 0}
        End Function

        Friend ReadOnly All As DistInfo() = {
            New DistInfo(36, "Normal", True, {"Mean", "Std Dev"}, {0, 1}, {-Inf, 0}, {Inf, Inf},
                Function(p) New MD.Normal(p(0), p(1))),
            New DistInfo(48, "Triangular", True, {"Min", "Likely", "Max"}, {0, 0.5, 1}, {-Inf, -Inf, -Inf}, {Inf, Inf, Inf},
                Function(p) New MD.Triangular(p(0), p(2), p(1))),
            New DistInfo(50, "Uniform", True, {"Min", "Max"}, {0, 1}, {-Inf, -Inf}, {Inf, Inf},
                Function(p) New MD.ContinuousUniform(p(0), p(1))),
            New DistInfo(30, "Lognormal", True, {"Mean", "Std Dev"}, {1, 1}, {0, 0}, {Inf, Inf},
                Function(p)
                    Dim s2 As Double = Math.Log(1 + (p(1) / p(0)) ^ 2)
                    Return New MD.LogNormal(Math.Log(p(0)) - s2 / 2, Math.Sqrt(s2))
                End Function),
            New DistInfo(17, "Exponential", True, {"Mean"}, {1}, {0}, {Inf},
                Function(p) New MD.Exponential(1 / p(0))),
            New DistInfo(18, "Gamma", True, {"Shape", "Scale"}, {2, 1}, {0, 0}, {Inf, Inf},
                Function(p) New MD.Gamma(p(0), 1 / p(1))),
            New DistInfo(2, "Beta", True, {"Alpha1", "Alpha2"}, {2, 3}, {0, 0}, {Inf, Inf},
                Function(p) New MD.Beta(p(0), p(1))),
            New DistInfo(52, "Weibull", True, {"Shape", "Scale"}, {2, 1}, {0, 0}, {Inf, Inf},
                Function(p) New MD.Weibull(p(0), p(1))),
            New DistInfo(47, "Student", True, {"Degrees of Freedom"}, {5}, {0}, {Inf},
                Function(p) New MD.StudentT(0, 1, p(0))),
            New DistInfo(8, "Chisquare", True, {"Degrees of Freedom"}, {5}, {0}, {Inf},
                Function(p) New MD.ChiSquared(p(0))),
            New DistInfo(7, "Cauchy", True, {"Location", "Scale"}, {0, 1}, {-Inf, 0}, {Inf, Inf},
                Function(p) New MD.Cauchy(p(0), p(1))),
            New DistInfo(41, "Pert", True, {"Min", "Likely", "Max"}, {0, 0.5, 1}, {-Inf, -Inf, -Inf}, {Inf, Inf, Inf},
                Function(p) New MD.BetaScaled(1 + 4 * (p(1) - p(0)) / (p(2) - p(0)), 1 + 4 * (p(2) - p(1)) / (p(2) - p(0)), p(0), p(2) - p(0))),
            New DistInfo(37, "Pareto", True, {"Shape", "Scale"}, {3, 1}, {0, 0}, {Inf, Inf},
                Function(p) New MD.Pareto(p(1), p(0))),
            New DistInfo(43, "Rayleigh", True, {"Scale"}, {1}, {0}, {Inf},
                Function(p) New MD.Rayleigh(p(0))),
            New DistInfo(26, "Laplace", True, {"Mean", "Scale"}, {0, 1}, {-Inf, 0}, {Inf, Inf},
                Function(p) New MD.Laplace(p(0), p(1))),
            New DistInfo(16, "Erlang", True, {"Shape", "Scale"}, {2, 1}, {1, 0}, {Inf, Inf},
                Function(p) New MD.Erlang(CInt(p(0)), 1 / p(1))),
            New DistInfo(42, "Poisson", False, {"Mean"}, {1}, {0}, {Inf},
                Function(p) New MD.Poisson(p(0))),
            New DistInfo(6, "Binomial", False, {"Trials", "Probability"}, {10, 0.5}, {0, 0}, {Inf, 1},
                Function(p) New MD.Binomial(p(1), CInt(p(0)))),
            New DistInfo(1, "Bernoulli", False, {"Probability"}, {0.5}, {0}, {1},
                Function(p) New MD.Bernoulli(p(0))),
            New DistInfo(24, "IntegerUniform", False, {"Min", "Max"}, {1, 6}, {-Inf, -Inf}, {Inf, Inf},
                Function(p) New MD.DiscreteUniform(CInt(p(0)), CInt(p(1)))),
            New DistInfo(20, "Geometric", False, {"Probability"}, {0.5}, {0}, {1},
                Function(p) New MD.Geometric(p(0))),
            New DistInfo(35, "NegativeBinomial", False, {"Successes", "Probability"}, {5, 0.5}, {0, 0}, {Inf, 1},
                Function(p) New MD.NegativeBinomial(p(0), p(1)))
        }

        ''' <summary>The distributions a formula may call: the catalogue's, the metalog and those of sample data.</summary>
        Friend Function Callable() As IEnumerable(Of DistInfo)
            Return All.Concat({Metalog.Info}).Concat(SampleValues.Infos)
        End Function

        Friend Function ByType(typeId As Integer) As DistInfo
            For Each d In Callable()
                If d.TypeId = typeId Then Return d
            Next
            Return Nothing
        End Function

        Friend Function ByName(fcnName As String) As DistInfo
            For Each d In Callable()
                If String.Compare(d.FcnName, fcnName, True) = 0 Then Return d
            Next
            Return Nothing
        End Function
    End Module

    ''' <summary>A distribution with its parameters and control parameters: everything else is computed from the base
    ''' distribution. Shift moves the values; truncation (on the shifted values) cuts the distribution to a range and
    ''' renormalises it; censoring moves the mass outside a range onto its ends.</summary>
    Friend Class DistState
        Friend Info As DistInfo
        Friend Params As Double()
        Friend Controls As Double() = ControlDefaults()

        Private _base As Object
        Private _moments As Double()

        Friend Sub New(info As DistInfo, params As Double())
            Me.Info = info
            Me.Params = params
        End Sub

        ''' <summary>Forgets computed values after parameters change.</summary>
        Friend Sub Changed()
            _base = Nothing
            _moments = Nothing
        End Sub

        Friend ReadOnly Property Base As Object
            Get
                If _base Is Nothing Then
                    If Info Is Nothing Then Throw New InvalidOperationException("The distribution has no type.")
                    If Params.Length < Info.ParamNames.Length Then Throw New ArgumentException("The distribution needs " & Info.ParamNames.Length & " parameters.")
                    ' A parameter whose default is NaN (a metalog's bound) may be left out.
                    For i = 0 To Info.ParamNames.Length - 1
                        If Double.IsNaN(Params(i)) AndAlso Not Double.IsNaN(Info.Defaults(i)) OrElse Params(i) < Info.ParamLower(i) OrElse Params(i) > Info.ParamUpper(i) Then
                            Throw New ArgumentException("Parameter " & Info.ParamNames(i) & " is out of range.")
                        End If
                    Next
                    _base = Info.Build(Params)
                End If
                Return _base
            End Get
        End Property

        ''' <summary>The base distribution when it is sample data's, else Nothing.</summary>
        Private ReadOnly Property Data As SampleValues
            Get
                Return TryCast(Base, SampleValues)
            End Get
        End Property

        Friend ReadOnly Property ArgsValid As Boolean
            Get
                Try
                    Dim b = Base
                    Return LowCut < HighCut AndAlso (Not Info.Continuous OrElse BaseCdf(HighCut - Shift) > BaseCdf(LowCut - Shift) OrElse Not HasCut)
                Catch
                    Return False
                End Try
            End Get
        End Property

        Friend ReadOnly Property Shift As Double
            Get
                Return If(Double.IsNaN(Controls(0)), 0, Controls(0))
            End Get
        End Property
        Friend ReadOnly Property LowCut As Double
            Get
                Return If(Controls(1) <= MINF OrElse Double.IsNaN(Controls(1)), Double.NegativeInfinity, Controls(1))
            End Get
        End Property
        Friend ReadOnly Property HighCut As Double
            Get
                Return If(Controls(2) >= PINF OrElse Double.IsNaN(Controls(2)), Double.PositiveInfinity, Controls(2))
            End Get
        End Property
        Friend ReadOnly Property LowCensor As Double
            Get
                Return If(Controls(4) <= MINF OrElse Double.IsNaN(Controls(4)), Double.NegativeInfinity, Controls(4))
            End Get
        End Property
        Friend ReadOnly Property HighCensor As Double
            Get
                Return If(Controls(5) >= PINF OrElse Double.IsNaN(Controls(5)), Double.PositiveInfinity, Controls(5))
            End Get
        End Property
        Friend ReadOnly Property HasCut As Boolean
            Get
                Return Not Double.IsInfinity(LowCut) OrElse Not Double.IsInfinity(HighCut)
            End Get
        End Property
        Friend ReadOnly Property HasCensor As Boolean
            Get
                Return Not Double.IsInfinity(LowCensor) OrElse Not Double.IsInfinity(HighCensor)
            End Get
        End Property

        ' Base distribution (before shift, truncation and censoring).

        ' Outside its support a distribution's cumulative probability is 0 below and 1 above, and its density 0; at the
        ' ends of its support they are their limits there (a discrete distribution keeps its mass at its minimum).
        Private Function BaseCdf(x As Double) As Double
            If Double.IsPositiveInfinity(x) OrElse x >= BaseMax() Then Return 1
            If Double.IsNegativeInfinity(x) OrElse x < BaseMin() OrElse (x = BaseMin() AndAlso Info.Continuous) Then Return 0
            If Data IsNot Nothing Then Return Data.Cdf(x)
            If Info.Continuous Then Return DirectCast(Base, MD.IContinuousDistribution).CumulativeDistribution(x)
            Return DirectCast(Base, MD.IDiscreteDistribution).CumulativeDistribution(x)
        End Function

        Private Function BasePdf(x As Double) As Double
            If x < BaseMin() OrElse x > BaseMax() Then Return 0
            If Data IsNot Nothing Then Return Data.Mass(x)
            If Info.Continuous Then
                Dim d As Double = DirectCast(Base, MD.IContinuousDistribution).Density(x)
                ' Where the density's formula gives 0/0 at an end, its limit from inside.
                If Double.IsNaN(d) AndAlso x = BaseMin() Then Return BasePdf(MathNet.Numerics.Precision.Increment(x))
                If Double.IsNaN(d) AndAlso x = BaseMax() Then Return BasePdf(MathNet.Numerics.Precision.Decrement(x))
                Return d
            End If
            If x <> Math.Floor(x) Then Return 0
            Return DirectCast(Base, MD.IDiscreteDistribution).Probability(CInt(Math.Max(Math.Min(x, Integer.MaxValue), Integer.MinValue)))
        End Function

        Private Function BaseMin() As Double
            If Data IsNot Nothing Then Return Data.Values.First()
            If Info.Continuous Then Return DirectCast(Base, MD.IContinuousDistribution).Minimum
            Return DirectCast(Base, MD.IDiscreteDistribution).Minimum
        End Function

        Private Function BaseMax() As Double
            If Data IsNot Nothing Then Return Data.Values.Last()
            If Info.Continuous Then Return DirectCast(Base, MD.IContinuousDistribution).Maximum
            Dim m As Integer = DirectCast(Base, MD.IDiscreteDistribution).Maximum
            Return If(m = Integer.MaxValue, Double.PositiveInfinity, m)
        End Function

        ''' <summary>Smallest x with BaseCdf(x) >= p: by bisection for continuous distributions, by stepping through
        ''' the integers for discrete ones.</summary>
        Private Function BaseInv(p As Double) As Double
            If TypeOf Base Is Metalog Then Return DirectCast(Base, Metalog).Quantile(p)
            If Data IsNot Nothing Then Return Data.Quantile(p)
            Dim lo As Double = BaseMin(), hi As Double = BaseMax()
            If p <= 0 Then Return lo
            If p >= 1 Then Return hi
            If Info.Continuous Then
                Dim a As Double = If(Double.IsInfinity(lo), -1, lo), b As Double = If(Double.IsInfinity(hi), 1, hi)
                While Double.IsInfinity(lo) AndAlso BaseCdf(a) > p : a *= 2 : End While
                While Double.IsInfinity(hi) AndAlso BaseCdf(b) < p : b *= 2 : End While
                For i = 1 To 200
                    Dim m As Double = (a + b) / 2
                    If m = a OrElse m = b Then Exit For
                    If BaseCdf(m) < p Then a = m Else b = m
                Next
                Return (a + b) / 2
            End If
            Dim k As Double = lo
            If Double.IsInfinity(k) Then k = Math.Floor(Mean0() - 50 * Math.Sqrt(Var0()))
            While BaseCdf(k) < p AndAlso k < 1.0E+9
                k += 1
            End While
            Return k
        End Function

        ' The base distribution's mean and variance; NaN where it has none (Cauchy).
        Private Function Mean0() As Double
            If Data IsNot Nothing Then Return Data.Values.Average()
            Try
                If Info.Continuous Then Return DirectCast(Base, MD.IContinuousDistribution).Mean
                Return DirectCast(Base, MD.IDiscreteDistribution).Mean
            Catch ex As NotSupportedException
                Return Double.NaN
            End Try
        End Function

        Private Function Var0() As Double
            If Data IsNot Nothing Then Dim m As Double = Mean0() : Return Data.Values.Average(Function(v) (v - m) ^ 2)
            Try
                If Info.Continuous Then Return DirectCast(Base, MD.IContinuousDistribution).Variance
                Return DirectCast(Base, MD.IDiscreteDistribution).Variance
            Catch ex As NotSupportedException
                Return Double.NaN
            End Try
        End Function

        ' The distribution with its control parameters.

        Private Function CutLowP() As Double
            Return If(HasCut, BaseCdf(LowCut - Shift - If(Info.Continuous, 0, 0.5)), 0)
        End Function
        Private Function CutHighP() As Double
            Return If(HasCut, BaseCdf(HighCut - Shift), 1)
        End Function

        Friend Function Inverse(p As Double) As Double
            Dim pl As Double = CutLowP(), ph As Double = CutHighP()
            Dim x As Double = BaseInv(pl + p * (ph - pl)) + Shift
            If x < LowCensor Then x = LowCensor
            If x > HighCensor Then x = HighCensor
            Return x
        End Function

        Friend Function Cdf(x As Double) As Double
            If x < LowCensor Then Return 0
            If x >= HighCensor Then Return 1
            If x < LowCut Then Return 0
            If x >= HighCut Then Return 1
            Dim pl As Double = CutLowP(), ph As Double = CutHighP()
            Return (BaseCdf(x - Shift) - pl) / (ph - pl)
        End Function

        Friend Function Pdf(x As Double) As Double
            If x < LowCut OrElse x > HighCut OrElse x < LowCensor OrElse x > HighCensor Then Return 0
            Return BasePdf(x - Shift) / (CutHighP() - CutLowP())
        End Function

        Friend ReadOnly Property LowerBound As Double
            Get
                Return Math.Max(Math.Max(BaseMin() + Shift, LowCut), LowCensor)
            End Get
        End Property

        Friend ReadOnly Property UpperBound As Double
            Get
                Return Math.Min(Math.Min(BaseMax() + Shift, HighCut), HighCensor)
            End Get
        End Property

        ''' <summary>Mean, variance, skewness and kurtosis. Without truncation or censoring the base distribution's
        ''' own mean and variance are used. The rest, and everything when bounds apply, is integrated over the density
        ''' between the bounds with the censored mass at each end; for metalogs and sample data over the quantile
        ''' function (4000 equal probability steps), and for discrete distributions it is summed over the support.</summary>
        Friend Function Moments() As Double()
            If _moments IsNot Nothing Then Return _moments
            Dim xs As New List(Of Double), ws As New List(Of Double)
            Dim lo As Double = LowerBound, hi As Double = UpperBound
            Dim integrate As Boolean = Info.Continuous AndAlso Data Is Nothing AndAlso Not TypeOf Base Is Metalog
            If integrate Then
                Dim wLo As Double = Cdf(lo), wHi As Double = 1 - Cdf(MathNet.Numerics.Precision.Decrement(hi))
                If wLo > 0 Then xs.Add(lo) : ws.Add(wLo)
                If wHi > 0 Then xs.Add(hi) : ws.Add(wHi)
            ElseIf Info.Continuous OrElse Data IsNot Nothing Then
                Const N As Integer = 4000
                For i = 0 To N - 1
                    xs.Add(Inverse((i + 0.5) / N)) : ws.Add(1.0 / N)
                Next
            Else
                Dim k As Double = Inverse(0.0000000001), kmax As Double = Inverse(1 - 0.0000000001)
                While k <= kmax
                    Dim w As Double = Cdf(k) - Cdf(k - 1)
                    If w > 0 Then xs.Add(k) : ws.Add(w)
                    k += 1
                End While
            End If
            ' The k-th moment about c. It does not exist where the density of an open tail falls no faster than |x|^-(k+1).
            Dim moment = Function(k As Integer, c As Double) As Double
                             Dim s As Double = 0
                             For i = 0 To xs.Count - 1 : s += ws(i) * (xs(i) - c) ^ k : Next
                             If Not integrate Then Return s
                             For Each x In {1.0E+20, -1.0E+20}
                                 If Double.IsInfinity(If(x > 0, hi, lo)) AndAlso 1.0E+20 ^ (k + 1) * Pdf(x * 1.0E+20) > Pdf(x) / 2 Then Return Double.NaN
                             Next
                             Return s + MathNet.Numerics.Integrate.GaussKronrod(Function(x) (x - c) ^ k * Pdf(x), lo, hi, 0.0000000001, 15, 15)
                         End Function
            Dim m1 As Double = If(HasCut OrElse HasCensor, moment(1, 0), Mean0() + Shift)
            Dim m2 As Double = If(HasCut OrElse HasCensor, moment(2, m1), Var0())
            _moments = New Double() {m1, m2, moment(3, m1) / Math.Pow(m2, 1.5), moment(4, m1) / (m2 * m2)}
            Return _moments
        End Function

        Friend ReadOnly Property Mode As Double
            Get
                Dim m As Double
                If Data IsNot Nothing Then
                    m = Data.Values.GroupBy(Function(v) v).OrderByDescending(Function(g) g.Count()).First().Key
                ElseIf Info.Continuous Then
                    m = DirectCast(Base, MD.IContinuousDistribution).Mode
                Else
                    m = DirectCast(Base, MD.IDiscreteDistribution).Mode
                End If
                m += Shift
                Return Math.Min(Math.Max(m, LowerBound), UpperBound)
            End Get
        End Property

        ''' <summary>A random value: the inverse at a uniform random probability.</summary>
        Friend Function Sample(rnd As Random) As Double
            Return Inverse(rnd.NextDouble())
        End Function

        ''' <summary>Bounds given as standard deviations from the mean (2) or as percentiles (3) turned into values.</summary>
        Friend Sub ComputeBounds(kind As Integer, lower As Double, upper As Double, ByRef calcLower As Double, ByRef calcUpper As Double)
            Dim saved As Double() = DirectCast(Controls.Clone(), Double())
            Controls(1) = MINF : Controls(2) = PINF : Controls(4) = MINF : Controls(5) = PINF
            _moments = Nothing
            Try
                calcLower = lower : calcUpper = upper
                If kind = 2 Then
                    Dim mo = Moments(), sd As Double = Math.Sqrt(mo(1))
                    If lower > MINF Then calcLower = mo(0) + lower * sd
                    If upper < PINF Then calcUpper = mo(0) + upper * sd
                ElseIf kind = 3 Then
                    If lower > MINF Then calcLower = Inverse(If(lower > 1, lower / 100, lower))
                    If upper < PINF Then calcUpper = Inverse(If(upper > 1, upper / 100, upper))
                End If
            Finally
                Controls = saved
                _moments = Nothing
            End Try
        End Sub
    End Class

    ''' <summary>The distribution of sample data (PsiSip, PsiResample): the data's values, each equally likely.</summary>
    Friend Class SampleValues
        ''' <summary>The catalogue rows of PsiSip and PsiResample: their one parameter takes every value of the data.</summary>
        Friend Shared ReadOnly Infos As DistInfo() = {
            New DistInfo(55, "Sip", False, {"Data"}, {Double.NaN}, {Double.NegativeInfinity}, {Double.PositiveInfinity}, Function(p) New SampleValues(p)),
            New DistInfo(44, "Resample", False, {"Data"}, {Double.NaN}, {Double.NegativeInfinity}, {Double.PositiveInfinity}, Function(p) New SampleValues(p))}

        ''' <summary>The values in ascending order.</summary>
        Friend ReadOnly Values As Double()

        Friend Sub New(values As Double())
            If values.Any(AddressOf Double.IsNaN) Then Throw New ArgumentException("The data are not all numbers.")
            Me.Values = values.OrderBy(Function(v) v).ToArray()
        End Sub

        Friend Function Cdf(x As Double) As Double
            Return Values.Count(Function(v) v <= x) / CDbl(Values.Length)
        End Function

        Friend Function Mass(x As Double) As Double
            Return Values.Count(Function(v) v = x) / CDbl(Values.Length)
        End Function

        ''' <summary>The least value whose cumulative probability reaches p.</summary>
        Friend Function Quantile(p As Double) As Double
            Return Values(Math.Max(0, Math.Min(Values.Length, CInt(Math.Ceiling(p * Values.Length))) - 1))
        End Function
    End Class

End Namespace
