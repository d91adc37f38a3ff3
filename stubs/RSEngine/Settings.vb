' Part of the engine stand-in: the engine's and the model's parameters as the add-in's settings dialog reads and writes
' them (Problem.Engine.Params, Problem.Model.Params), kept by name with the workbook's model; the engine's limits
' (Engine.Limit): this engine sets none; the problem's sizes (CreateProblemLimits); and the certified distributions.
Namespace RSEngine

    ''' <summary>One named parameter of a store: its value, or its default until it is set.</summary>
    Public Class Param
        Private ReadOnly _store As Dictionary(Of String, Double)

        ''' <summary>Defaults other than 0: no specific simulation or optimization to run (-1), one optimization, no
        ''' default bounds, cutoffs or censoring (-1E+30 to 1E+30, as the settings dialog writes "none"), and Big M,
        ''' convergence and CLT settings inside the ranges the dialog accepts.</summary>
        Private Shared ReadOnly Defaults As New Dictionary(Of String, Double)(StringComparer.OrdinalIgnoreCase) From {
            {"RunSpecificSim", -1}, {"RunSpecificOpt", -1}, {"NumOptimizations", 1}, {"CLTThreshold", 100},
            {"ConvStep", 100}, {"ConvTol", 0.05}, {"ConvLevel", 0.95}, {"ConvAtPerc", 0.5}, {"BigM", 1000000.0},
            {"DefaultLowerBound", -1.0E+30}, {"DefaultUpperBound", 1.0E+30}, {"LowerCutoff", -1.0E+30},
            {"UpperCutoff", 1.0E+30}, {"LowerCensor", -1.0E+30}, {"UpperCensor", 1.0E+30}}

        Friend Sub New(store As Dictionary(Of String, Double), name As String)
            _store = store
            Me.Name = name
        End Sub

        Public ReadOnly Property Name As String

        Public Property Value As Double
            Get
                Dim v As Double
                Return If(_store.TryGetValue(Name, v), v, [Default])
            End Get
            Set(value As Double)
                _store(Name) = value
            End Set
        End Property

        Public ReadOnly Property [Default] As Double
            Get
                Dim v As Double
                Return If(Defaults.TryGetValue(Name, v), v, 0)
            End Get
        End Property

        Public ReadOnly Property MinValue As Double = Double.MinValue
        Public ReadOnly Property MaxValue As Double = Double.MaxValue
    End Class

    ''' <summary>The parameters of a store, by name (or by position among those set).</summary>
    Public Class ParamCollection
        Private ReadOnly _store As Dictionary(Of String, Double)

        Friend Sub New(store As Dictionary(Of String, Double))
            _store = store
        End Sub

        Public ReadOnly Property Count As Integer
            Get
                Return _store.Count
            End Get
        End Property

        Public ReadOnly Property Item(Index As Object) As Param
            Get
                If TypeOf Index Is String Then Return New Param(_store, CStr(Index))
                Return New Param(_store, _store.Keys.ElementAt(CInt(Index)))
            End Get
        End Property
    End Class

    ''' <summary>The engine of a problem: its name, its parameters (kept with the workbook's model) and its limits.</summary>
    Public Class Engine
        Private ReadOnly _p As Problem

        Friend Sub New(p As Problem)
            _p = p
        End Sub

        Public ReadOnly Property Name As String = "Monte Carlo Simulation"

        Public ReadOnly Property Params As ParamCollection
            Get
                Return New ParamCollection(_p.WbModel.EngineParams)
            End Get
        End Property

        ''' <summary>The limits for a kind of problem: this engine sets none.</summary>
        Public ReadOnly Property Limit(ProblemType As Integer) As EngineLimit
            Get
                Return New EngineLimit()
            End Get
        End Property
    End Class

    ''' <summary>Limits of an engine; each is Integer.MaxValue, no limit.</summary>
    Public Class EngineLimit
        Public ReadOnly Property VarUncertainLimit As Integer = Integer.MaxValue
        Public ReadOnly Property FcnUncertainLimit As Integer = Integer.MaxValue
        Public ReadOnly Property IterationLimit As Integer = Integer.MaxValue
        Public ReadOnly Property CorrelationLimit As Integer = Integer.MaxValue
        Public ReadOnly Property VarDecisionLimit As Integer = Integer.MaxValue
        Public ReadOnly Property FcnConstraintLimit As Integer = Integer.MaxValue
        Public ReadOnly Property VarBoundLimit As Integer = Integer.MaxValue
        Public ReadOnly Property VarIntegerLimit As Integer = Integer.MaxValue
        Public ReadOnly Property SimulationLimit As Integer = Integer.MaxValue
        Public ReadOnly Property TrialLimit As Integer = Integer.MaxValue
    End Class

    ''' <summary>Sizes of the active workbook's problem: its uncertain variables and functions are all there is (no
    ''' decision variables, bounds or integers: this engine has no optimizer).</summary>
    Public Class ProblemLimits
        Private ReadOnly _vars As Integer
        Private ReadOnly _fcns As Integer

        Friend Sub New(model As WorkbookModel)
            If model IsNot Nothing Then
                model.Scan()
                _vars = model.Inputs.Count
                _fcns = model.Outputs.Count
            End If
        End Sub

        Public ReadOnly Property VarAll As Integer
            Get
                Return _vars
            End Get
        End Property

        Public ReadOnly Property VarUncertain As Integer
            Get
                Return _vars
            End Get
        End Property

        Public ReadOnly Property FcnAll As Integer
            Get
                Return _fcns
            End Get
        End Property

        Public ReadOnly Property FcnUncertain As Integer
            Get
                Return _fcns
            End Get
        End Property

        Public ReadOnly Property VarRecourse As Integer = 0
        Public ReadOnly Property Bounds As Integer = 0
        Public ReadOnly Property Integers As Integer = 0
    End Class

End Namespace

Namespace RSEngine

    ''' <summary>A certified distribution as a PsiCertify cell describes it.</summary>
    Public Class CertifiedDistribution
        Public Property Name As String
        Public Property DefaultVal As Double
        Public Property ShortDesc As String
        Public Property FullDesc As String
        Public Property Version As String
        Public Property Author As String
        Public Property Copyright As String
        Public Property Trademark As String
        Public Property History As String
    End Class

    ''' <summary>The engine's certified distributions, as the add-in fills them.</summary>
    Public Class CertifiedDistCollection
        Private ReadOnly _list As List(Of CertifiedDistribution)

        Friend Sub New(list As List(Of CertifiedDistribution))
            _list = list
        End Sub

        Public ReadOnly Property Count As Integer
            Get
                Return _list.Count
            End Get
        End Property

        ''' <summary>A distribution by its place, or by its name.</summary>
        Public ReadOnly Property Item(Index As Object) As CertifiedDistribution
            Get
                If TypeOf Index Is String Then Return _list.First(Function(d) String.Compare(d.Name, CStr(Index), True) = 0)
                Return _list(CInt(Index))
            End Get
        End Property

        Public Sub Clear()
            _list.Clear()
        End Sub

        Public Sub Add(Name As String, DefaultVal As Double, ShortDesc As String, FullDesc As String, Version As String,
                       Author As String, Copyright As String, Trademark As String, History As String)
            _list.Add(New CertifiedDistribution With {.Name = Name, .DefaultVal = DefaultVal, .ShortDesc = ShortDesc,
                .FullDesc = FullDesc, .Version = Version, .Author = Author, .Copyright = Copyright, .Trademark = Trademark,
                .History = History})
        End Sub
    End Class

End Namespace
