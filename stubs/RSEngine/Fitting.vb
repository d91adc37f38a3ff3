' Part of the engine stand-in: fitting distributions to a sample (Distribution.InitSample, AutoFitAll,
' FitMetalogDistAll), the collections of fits they give, and the metalog distribution (Keelin's quantile series, in
' its unbounded, log, negative log and logit forms). Classical fits are by maximum likelihood where it has a closed
' form and by moments otherwise; each fit answers its goodness of fit by the measure asked for.
Imports MathNet.Numerics.LinearAlgebra
Imports MD = MathNet.Numerics.Distributions

Namespace RSEngine

    ''' <summary>Fitted distributions, in the order of their goodness of fit once sorted.</summary>
    Public Class DistributionCollection
        Friend ReadOnly Items As New List(Of Distribution)

        Public ReadOnly Property Count As Integer
            Get
                Return Items.Count
            End Get
        End Property

        Public ReadOnly Property Item(Index As Integer) As Object
            Get
                Return Items(Index)
            End Get
        End Property

        Public Sub Merge(col As Object)
            Items.AddRange(CType(col, DistributionCollection).Items)
        End Sub

        ''' <summary>Best first: the least statistic, or the greatest likelihood for ML (7).</summary>
        Public Sub Sort(SortType As Integer)
            For Each d In Items : Fitting.Measure(d, SortType) : Next
            Dim sorted = Items.OrderBy(Function(d) If(Double.IsNaN(d.FitStatistic), Double.PositiveInfinity, If(SortType = 7, -d.FitStatistic, d.FitStatistic))).ToList()
            Items.Clear()
            Items.AddRange(sorted)
        End Sub
    End Class

    Friend Module Fitting
        ''' <summary>Parameters fitted to a sample (all in the distribution's support), Nothing when the distribution
        ''' cannot describe it; by type number.</summary>
        Private Function Estimate(typeId As Integer, x As Double()) As Double()
            Dim n As Integer = x.Length, m As Double = x.Average(), v As Double = x.Sum(Function(a) (a - m) ^ 2) / n
            Dim lo As Double = x.Min(), hi As Double = x.Max(), allInt = x.All(Function(a) a = Math.Floor(a))
            Dim med As Double = MathNet.Numerics.Statistics.Statistics.Median(x)
            Select Case typeId
                Case 36 : Return {m, Math.Sqrt(v)}
                Case 50 : Return {lo, hi}
                Case 48 : Return {lo, Math.Min(hi, Math.Max(lo, 3 * m - lo - hi)), hi}
                Case 41 : Return {lo, Math.Min(hi, Math.Max(lo, (6 * m - lo - hi) / 4)), hi}
                Case 26 : Return {med, x.Average(Function(a) Math.Abs(a - med))}
                Case 7 : Return {med, (MathNet.Numerics.Statistics.Statistics.Quantile(x, 0.75) - MathNet.Numerics.Statistics.Statistics.Quantile(x, 0.25)) / 2}
            End Select
            If lo < 0 OrElse (lo = 0 AndAlso typeId <> 42 AndAlso typeId <> 6 AndAlso typeId <> 35) Then Return Nothing
            Select Case typeId
                Case 30
                    Dim ml As Double = x.Average(Function(a) Math.Log(a)), s2 As Double = x.Average(Function(a) (Math.Log(a) - ml) ^ 2)
                    Dim mean As Double = Math.Exp(ml + s2 / 2)
                    Return {mean, mean * Math.Sqrt(Math.Exp(s2) - 1)}
                Case 17 : Return {m}
                Case 18 : Return {m * m / v, v / m}
                Case 16 : Dim k = Math.Max(1, Math.Round(m * m / v)) : Return {k, m / k}
                Case 52 : Dim w = MD.Weibull.Estimate(x) : Return {w.Shape, w.Scale}
                Case 43 : Return {Math.Sqrt(x.Sum(Function(a) a * a) / (2 * n))}
                Case 37 : Return {n / x.Sum(Function(a) Math.Log(a / lo)), lo}
                Case 2 : If hi >= 1 Then Return Nothing
                    Dim c As Double = m * (1 - m) / v - 1
                    Return {m * c, (1 - m) * c}
                Case 8 : Return {m}
            End Select
            If Not allInt Then Return Nothing
            Select Case typeId
                Case 42 : Return {m}
                Case 6 : If v >= m Then Return Nothing
                    Dim trials = Math.Max(hi, Math.Round(m * m / (m - v)))
                    Return {trials, m / trials}
                Case 1 : If hi > 1 Then Return Nothing
                    Return {m}
                Case 24 : Return {lo, hi}
                Case 20 : If lo < 1 Then Return Nothing
                    Return {1 / m}
                Case 35 : If v <= m Then Return Nothing
                    Return {m * m / (v - m), m / v}
            End Select
            Return Nothing
        End Function

        ''' <summary>Fits every catalogue distribution of the kind (continuous or discrete) that can describe the
        ''' sample; with Shift, those bounded below at 0 are moved to just below the sample's least value.</summary>
        Friend Function AutoFitAll(x As Double(), continuous As Boolean, shift As Boolean, indep As Double) As DistributionCollection
            Dim col As New DistributionCollection()
            Dim lo As Double = x.Min(), hi As Double = x.Max()
            For Each info In DistCatalog.All.Where(Function(i) i.Continuous = continuous)
                Dim s As Double = 0
                If shift AndAlso continuous AndAlso DirectCast(info.Build(info.Defaults), MD.IContinuousDistribution).Minimum = 0 Then s = lo - (hi - lo) / x.Length
                Dim p As Double()
                Try
                    p = Estimate(info.TypeId, x.Select(Function(a) a - s).ToArray())
                Catch ex As Exception
                    p = Nothing
                End Try
                If p Is Nothing OrElse p.Any(Function(a) Double.IsNaN(a) OrElse Double.IsInfinity(a)) Then Continue For
                Dim d As New Distribution With {.State = New DistState(info, p), .Sample = x, .IndepTest = indep}
                d.State.Controls(0) = s
                If d.State.ArgsValid Then col.Items.Add(d)
            Next
            Return col
        End Function

        ''' <summary>Metalogs of 2 to rank terms fitted to the sample by least squares (on the given cumulative
        ''' probabilities, else (i - 0.5) / n of the sorted sample), bounded by lb and ub where they are numbers; those
        ''' whose quantile does not rise everywhere are left out.</summary>
        Friend Function FitMetalogAll(x As Double(), probs As Double(), rank As Integer, lb As Double, ub As Double, indep As Double) As DistributionCollection
            Dim col As New DistributionCollection()
            Dim order = Enumerable.Range(0, x.Length).OrderBy(Function(i) x(i)).ToArray()
            Dim xs = order.Select(Function(i) x(i)).ToArray()
            Dim ys = If(probs Is Nothing, order.Select(Function(i, j) (j + 0.5) / x.Length).ToArray(), order.Select(Function(i) probs(i)).ToArray())
            If Not Double.IsNaN(lb) AndAlso xs(0) <= lb OrElse Not Double.IsNaN(ub) AndAlso xs(xs.Length - 1) >= ub Then Return col
            Dim z = xs.Select(Function(a) Metalog.Transform(a, lb, ub)).ToArray()
            For k = 2 To Math.Min(rank, x.Length - 1)
                Dim basis = Matrix(Of Double).Build.Dense(xs.Length, k, Function(r, c) Metalog.Basis(c + 1, ys(r)))
                Dim a = basis.QR().Solve(Vector(Of Double).Build.DenseOfArray(z)).ToArray()
                Dim mt As New Metalog(a, lb, ub)
                If Not mt.Feasible Then Continue For
                Dim p = {lb, ub}.Concat(a).ToArray()
                col.Items.Add(New Distribution With {.State = New DistState(Metalog.Info, p), .Sample = x, .IndepTest = indep})
            Next
            Return col
        End Function

        ''' <summary>The lag-1 autocorrelation of the sample in its order: near 0 for independent values.</summary>
        Friend Function Autocorrelation(x As Double()) As Double
            Dim m As Double = x.Average(), num As Double = 0, den As Double = 0
            For i = 0 To x.Length - 1
                den += (x(i) - m) ^ 2
                If i > 0 Then num += (x(i) - m) * (x(i - 1) - m)
            Next
            Return If(den > 0, num / den, 0)
        End Function

        ''' <summary>Sets the fit's statistic (and its 95% critical value) for the measure: 0 chi-square on
        ''' equal-probability bins, 1 Kolmogorov-Smirnov, 2 Anderson-Darling, 3 AIC, 4 BIC, 5 AICc, 6 BICc, 7 the
        ''' log-likelihood.</summary>
        Friend Sub Measure(d As Distribution, sortType As Integer)
            Dim x = d.Sample.OrderBy(Function(a) a).ToArray()
            Dim n As Integer = x.Length, k As Integer = d.State.Params.Where(Function(a) Not Double.IsNaN(a)).Count()
            Dim F = x.Select(Function(a) Math.Min(1 - 0.000000000001, Math.Max(0.000000000001, d.State.Cdf(a)))).ToArray()
            Dim ll As Double = x.Sum(Function(a) Math.Log(Math.Max(d.State.Pdf(a), 1.0E-300)))
            Dim corr As Double = If(n - k - 1 > 0, 2.0 * k * (k + 1) / (n - k - 1), Double.NaN)
            d.FitLimit = Double.NaN
            Select Case sortType
                Case 0
                    Dim bins As Integer = Math.Max(2, CInt(Math.Ceiling(Math.Sqrt(n))))
                    Dim counts(bins - 1) As Double
                    For Each p In F : counts(Math.Min(bins - 1, CInt(Math.Floor(p * bins)))) += 1 : Next
                    d.FitStatistic = counts.Sum(Function(c) (c - n / bins) ^ 2 / (n / bins))
                    d.FitLimit = MD.ChiSquared.InvCDF(Math.Max(1, bins - 1 - k), 0.95)
                Case 1
                    d.FitStatistic = Enumerable.Range(0, n).Max(Function(i) Math.Max((i + 1.0) / n - F(i), F(i) - i / n))
                    d.FitLimit = 1.36 / Math.Sqrt(n)
                Case 2
                    d.FitStatistic = -n - Enumerable.Range(0, n).Sum(Function(i) (2 * i + 1) * (Math.Log(F(i)) + Math.Log(1 - F(n - 1 - i)))) / n
                    d.FitLimit = 2.492
                Case 3 : d.FitStatistic = 2 * k - 2 * ll
                Case 4 : d.FitStatistic = k * Math.Log(n) - 2 * ll
                Case 5 : d.FitStatistic = 2 * k - 2 * ll + corr
                Case 6 : d.FitStatistic = k * Math.Log(n) - 2 * ll + corr
                Case Else : d.FitStatistic = ll
            End Select
        End Sub
    End Module

    ''' <summary>The metalog: its quantile is a series in y (the cumulative probability) with the coefficients a;
    ''' a lower bound takes the log form, an upper one the negative log form, both the logit form.</summary>
    Friend Class Metalog
        Implements MD.IContinuousDistribution

        ''' <summary>The catalogue row of the metalog: its parameters are the lower and upper bounds (NaN for none), then the
        ''' coefficients a1 to ak, as PsiMetalog takes them (the coefficients as one array or range). Parameters whose
        ''' quantile does not rise everywhere (bounds in the wrong order, a falling series, one coefficient) are not valid.</summary>
        Friend Shared ReadOnly Info As New DistInfo(59, "Metalog", True, {"lowerBound", "upperBound", "aCoefficients"}, {Double.NaN, Double.NaN, 0, 1},
            {Double.NegativeInfinity, Double.NegativeInfinity, Double.NegativeInfinity}, {Double.PositiveInfinity, Double.PositiveInfinity, Double.PositiveInfinity},
            Function(p)
                Dim m As New Metalog(p.Skip(2).ToArray(), p(0), p(1))
                If Not m.Feasible Then Throw New ArgumentException("The metalog's quantile does not rise everywhere.")
                Return m
            End Function)

        Private ReadOnly _a As Double(), _lb As Double, _ub As Double

        Friend Sub New(a As Double(), lb As Double, ub As Double)
            _a = a : _lb = lb : _ub = ub
        End Sub

        ''' <summary>The j-th basis function (from 1) at y.</summary>
        Friend Shared Function Basis(j As Integer, y As Double) As Double
            Dim l As Double = Math.Log(y / (1 - y)), c As Double = y - 0.5
            Select Case j
                Case 1 : Return 1
                Case 2 : Return l
                Case 3 : Return c * l
                Case 4 : Return c
            End Select
            Return If(j Mod 2 = 1, c ^ ((j - 1) \ 2), c ^ ((j - 2) \ 2) * l)
        End Function

        ''' <summary>The derivative in y of the j-th basis function.</summary>
        Private Shared Function BasisSlope(j As Integer, y As Double) As Double
            Dim l As Double = Math.Log(y / (1 - y)), c As Double = y - 0.5, dl As Double = 1 / (y * (1 - y))
            Select Case j
                Case 1 : Return 0
                Case 2 : Return dl
                Case 3 : Return l + c * dl
                Case 4 : Return 1
            End Select
            If j Mod 2 = 1 Then Dim p = (j - 1) \ 2 : Return p * c ^ (p - 1)
            Dim q = (j - 2) \ 2
            Return q * c ^ (q - 1) * l + c ^ q * dl
        End Function

        ''' <summary>A value of the sample in the series' unbounded scale.</summary>
        Friend Shared Function Transform(x As Double, lb As Double, ub As Double) As Double
            If Double.IsNaN(lb) AndAlso Double.IsNaN(ub) Then Return x
            If Double.IsNaN(ub) Then Return Math.Log(x - lb)
            If Double.IsNaN(lb) Then Return -Math.Log(ub - x)
            Return Math.Log((x - lb) / (ub - x))
        End Function

        Private Function Series(y As Double) As Double
            Return Enumerable.Range(1, _a.Length).Sum(Function(j) _a(j - 1) * Basis(j, y))
        End Function

        Friend Function Quantile(y As Double) As Double
            If y <= 0 Then Return Minimum
            If y >= 1 Then Return Maximum
            Dim m As Double = Series(y)
            If Double.IsNaN(_lb) AndAlso Double.IsNaN(_ub) Then Return m
            If Double.IsNaN(_ub) Then Return _lb + Math.Exp(m)
            If Double.IsNaN(_lb) Then Return _ub - Math.Exp(-m)
            Return Math.Max(_lb, Math.Min(_ub, (_lb + _ub * Math.Exp(m)) / (1 + Math.Exp(m))))
        End Function

        ''' <summary>The slope of the quantile at y: the inverse of the density there.</summary>
        Private Function Slope(y As Double) As Double
            Dim s As Double = Enumerable.Range(1, _a.Length).Sum(Function(j) _a(j - 1) * BasisSlope(j, y))
            Dim m As Double = Series(y)
            If Double.IsNaN(_lb) AndAlso Double.IsNaN(_ub) Then Return s
            If Double.IsNaN(_ub) Then Return s * Math.Exp(m)
            If Double.IsNaN(_lb) Then Return s * Math.Exp(-m)
            Return s * (_ub - _lb) * Math.Exp(m) / (1 + Math.Exp(m)) ^ 2
        End Function

        ''' <summary>Whether the quantile rises everywhere (checked at 999 points).</summary>
        Friend ReadOnly Property Feasible As Boolean
            Get
                Return Enumerable.Range(1, 999).All(Function(i) Slope(i / 1000.0) > 0)
            End Get
        End Property

        Public Function CumulativeDistribution(x As Double) As Double Implements MD.IContinuousDistribution.CumulativeDistribution
            If x <= Minimum Then Return 0
            If x >= Maximum Then Return 1
            Dim a As Double = 0, b As Double = 1
            For i = 1 To 60
                Dim m As Double = (a + b) / 2
                If Quantile(m) < x Then a = m Else b = m
            Next
            Return (a + b) / 2
        End Function

        Public Function Density(x As Double) As Double Implements MD.IContinuousDistribution.Density
            If x <= Minimum OrElse x >= Maximum Then Return 0
            Return 1 / Slope(CumulativeDistribution(x))
        End Function

        Public Function DensityLn(x As Double) As Double Implements MD.IContinuousDistribution.DensityLn
            Return Math.Log(Density(x))
        End Function

        Public ReadOnly Property Minimum As Double Implements MD.IContinuousDistribution.Minimum
            Get
                Return If(Double.IsNaN(_lb), Double.NegativeInfinity, _lb)
            End Get
        End Property

        Public ReadOnly Property Maximum As Double Implements MD.IContinuousDistribution.Maximum
            Get
                Return If(Double.IsNaN(_ub), Double.PositiveInfinity, _ub)
            End Get
        End Property

        ''' <summary>The mean and variance over the quantile (4000 equal probability steps).</summary>
        Public ReadOnly Property Mean As Double Implements MD.IUnivariateDistribution.Mean
            Get
                Return Enumerable.Range(0, 4000).Average(Function(i) Quantile((i + 0.5) / 4000))
            End Get
        End Property

        Public ReadOnly Property Variance As Double Implements MD.IUnivariateDistribution.Variance
            Get
                Dim m As Double = Mean
                Return Enumerable.Range(0, 4000).Average(Function(i) (Quantile((i + 0.5) / 4000) - m) ^ 2)
            End Get
        End Property

        Public ReadOnly Property StdDev As Double Implements MD.IUnivariateDistribution.StdDev
            Get
                Return Math.Sqrt(Variance)
            End Get
        End Property

        Public ReadOnly Property Median As Double Implements MD.IUnivariateDistribution.Median
            Get
                Return Quantile(0.5)
            End Get
        End Property

        ''' <summary>The value of greatest density, over 999 points of the quantile.</summary>
        Public ReadOnly Property Mode As Double Implements MD.IContinuousDistribution.Mode
            Get
                Return Quantile(Enumerable.Range(1, 999).Select(Function(i) i / 1000.0).OrderBy(Function(y) Slope(y)).First())
            End Get
        End Property

        Public ReadOnly Property Entropy As Double Implements MD.IUnivariateDistribution.Entropy
            Get
                Return Double.NaN
            End Get
        End Property

        Public ReadOnly Property Skewness As Double Implements MD.IUnivariateDistribution.Skewness
            Get
                Return Double.NaN
            End Get
        End Property

        Public Property RandomSource As Random = New Random() Implements MD.IDistribution.RandomSource

        Public Function Sample() As Double Implements MD.IContinuousDistribution.Sample
            Return Quantile(RandomSource.NextDouble())
        End Function

        Public Sub Samples(values As Double()) Implements MD.IContinuousDistribution.Samples
            For i = 0 To values.Length - 1 : values(i) = Sample() : Next
        End Sub

        Public Iterator Function Samples() As IEnumerable(Of Double) Implements MD.IContinuousDistribution.Samples
            While True
                Yield Sample()
            End While
        End Function
    End Class

End Namespace
